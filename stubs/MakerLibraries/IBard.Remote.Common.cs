// Stand-in for the maker's remoting channel setup (IBard.Remote.Common): TCP channels on this machine.
using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

namespace IBard.Remote.Common
{
    public interface IChannelConfigurator
    {
        /// <summary>A channel for calls out of this process; it also listens on a free port so that
        /// objects handed to the other side (callbacks, event handlers) can be called back.</summary>
        IChannel ConfigureClientChannel();

        /// <summary>A channel that serves this configurator's port.</summary>
        IChannel ConfigureServerChannel();

        IChannel ConfigureServerChannel(string name);

        /// <summary>The URI of a port on the configured host, without the object name.</summary>
        string GetChannelUri(int port);
    }

    /// <summary>TCP channels bound to one host, with the binary formatter at full type filter level.</summary>
    public class TcpChannelConfigurator : IChannelConfigurator
    {
        private readonly string _host;
        private readonly int _port;

        public TcpChannelConfigurator(string host, int port)
        {
            _host = host;
            _port = port;
        }

        public IChannel ConfigureClientChannel()
        {
            return CreateChannel("tcp-client-" + Guid.NewGuid().ToString("N"), 0);
        }

        public IChannel ConfigureServerChannel()
        {
            return ConfigureServerChannel("tcp-server-" + _port);
        }

        public IChannel ConfigureServerChannel(string name)
        {
            // The name is made unique so that a process may register several channels.
            return CreateChannel(name + "-" + Guid.NewGuid().ToString("N"), _port);
        }

        public string GetChannelUri(int port)
        {
            return string.Format("tcp://{0}:{1}", _host, port);
        }

        private IChannel CreateChannel(string name, int port)
        {
            IDictionary properties = new Hashtable();
            properties["name"] = name;
            properties["port"] = port;
            properties["bindTo"] = _host;
            properties["machineName"] = _host;
            var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            var clientProvider = new BinaryClientFormatterSinkProvider();
            return new TcpChannel(properties, clientProvider, serverProvider);
        }
    }
}
