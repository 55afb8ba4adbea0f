// Stand-in for the background service: the console program that hosts it.
using System;
using System.IO;
using System.Threading;

namespace StandInService
{
    public static class Program
    {
        /// <summary>Serves until Ctrl+C; the first argument names the data file (service-data.xml beside the program by default).</summary>
        public static void Main(string[] args)
        {
            string dataFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service-data.xml");
            var host = new ServiceHost(ServiceData.Load(dataFile), Path.Combine(Path.GetTempPath(), "iBard-service"));
            host.Administrator.Activity += line => Console.WriteLine("{0:HH:mm:ss} {1}", DateTime.Now, line);
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            host.Start();
            Console.WriteLine("Service ready on port {0}", ServiceHost.Port);
            while (!stop.WaitOne(0))
            {
                host.RunQueuedTasks(TimeSpan.FromSeconds(1));
            }
            host.Stop();
        }
    }
}
