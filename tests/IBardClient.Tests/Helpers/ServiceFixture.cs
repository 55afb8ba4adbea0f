using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Xml.Linq;
using IBardCommon;
using StandInService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IBardClient.Tests.Helpers
{
    /// <summary>
    /// The stand-in service, served on its port from this process as the real one is from its own,
    /// seeded from the data file that ships with it.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public ServiceFixture()
        {
            Host = new ServiceHost(ServiceData.Load(DataFile), Path.Combine(Path.GetTempPath(), "iBard-service-tests"));
            Host.Start();
        }

        public static string DataFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service-data.xml"); }
        }

        /// <summary>The seed data with an element added, read as the service reads its data file.</summary>
        public static ServiceData DataWith(XElement element)
        {
            XDocument seed = XDocument.Load(DataFile);
            seed.Root.Add(element);
            string file = Path.Combine(Path.GetDirectoryName(DataFile), "service-data-" + Guid.NewGuid().ToString("N") + ".xml");
            seed.Save(file);
            try
            {
                return ServiceData.Load(file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        public ServiceHost Host { get; private set; }

        public ServiceAdministrator Administrator
        {
            get { return Host.Administrator; }
        }

        public Account Demo
        {
            get { return Administrator.Data.FindAccount("demo@example.com"); }
        }

        public ServiceFacade DemoFacade
        {
            get { return (ServiceFacade)Administrator.FindLoggedUser(Demo.ProfileHash); }
        }

        /// <summary>The command line unregisters every channel of its process when it ends: serve again.</summary>
        public void Serve()
        {
            if (!ChannelServices.RegisteredChannels.Any())
            {
                ChannelServices.RegisterChannel(IBardChannelConfigurator.GetCurrentConfigurator(ServiceHost.Port).ConfigureServerChannel(), false);
            }
        }

        public void Dispose()
        {
            Host.Stop();
        }
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
