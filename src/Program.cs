using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services.Lifecycle;

namespace iBardWpfClient
{
    /// <summary>
    /// The start of the client. Any command-line option goes to the command line; without one the
    /// GUI starts.
    /// </summary>
    public static class Program
    {
        private const string AutostartArgument = "/autostart";
        private const string ShutdownArgument = "/shutdown";

        /// <summary>
        /// Set when the system starts the client at logon: no splash window is shown.
        /// </summary>
        public static bool Autostart { get; private set; }

        [STAThread]
        public static void Main(string[] args)
        {
            Autostart = args.Contains(AutostartArgument, StringComparer.OrdinalIgnoreCase);
            bool shutdown = args.Contains(ShutdownArgument, StringComparer.OrdinalIgnoreCase);
            string[] options = args.Where(arg => !IsGuiArgument(arg)).ToArray();

            if (options.Length > 0)
            {
                CommandLine.CommandLine.ProcessArgs(options);
                return;
            }
            RunGui(shutdown);
        }

        private static bool IsGuiArgument(string arg)
        {
            return string.Equals(arg, AutostartArgument, StringComparison.OrdinalIgnoreCase)
                || string.Equals(arg, ShutdownArgument, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Kept apart from Main so that the command-line path never loads a WPF type. The updater's
        /// restart events are joined once Init has registered the updater; a restart that is still
        /// requested when the application ends starts the client again.
        /// </summary>
        private static void RunGui(bool shutdown)
        {
            PreInitService.ShutdownIfPossible = shutdown;

            bool restartRequested = false;
            AppInitializer appInitializer = new AppInitializer();
            appInitializer.Init();
            appInitializer.RestartRequest += (sender, args) => restartRequested = true;
            appInitializer.CancelRestart += (sender, args) => restartRequested = false;
            appInitializer.SetupAppEvents();
            appInitializer.Run();

            if (restartRequested)
            {
                Process.Start(Assembly.GetEntryAssembly().Location);
            }
        }
    }
}
