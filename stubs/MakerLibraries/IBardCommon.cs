// Stand-in for the maker's IBardCommon: which remoting channels the processes of this machine use.
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using IBard.Remote.Common;

namespace IBardCommon
{
    public static class IBardChannelConfigurator
    {
        /// <summary>The environment variable that names the remoting host; 127.0.0.1 when unset.</summary>
        public const string HostVariable = "IBARD_REMOTING_HOST";

        public static string Host
        {
            get
            {
                string host = Environment.GetEnvironmentVariable(HostVariable);
                return string.IsNullOrEmpty(host) ? IPAddress.Loopback.ToString() : host;
            }
        }

        public static IChannelConfigurator GetCurrentConfigurator()
        {
            return GetCurrentConfigurator(0);
        }

        public static IChannelConfigurator GetCurrentConfigurator(int port)
        {
            return new TcpChannelConfigurator(Host, port);
        }

        /// <summary>A TCP port that is free on the remoting host now.</summary>
        public static int GenerateGuiPort()
        {
            IPAddress address;
            var listener = new TcpListener(IPAddress.TryParse(Host, out address) ? address : IPAddress.Any, 0);
            listener.Start();
            try
            {
                return ((IPEndPoint)listener.LocalEndpoint).Port;
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>Long leases, so that objects handed between the GUI and the service (providers,
        /// event handlers) stay reachable while both run. Takes effect only before the first lease.</summary>
        public static void ConfigureLifetimeServices()
        {
            try
            {
                LifetimeServices.LeaseTime = TimeSpan.FromDays(365);
                LifetimeServices.RenewOnCallTime = TimeSpan.FromDays(365);
                LifetimeServices.SponsorshipTimeout = TimeSpan.FromMinutes(2);
            }
            catch (RemotingException)
            {
                // Leases were already in use in this process; they keep their times.
            }
        }
    }
}
