// Stand-in for the maker's tester of the connection to the file storage server (IBardCoreStructure.FunctionalSubsystems.ConnectivityManagement).
using System;

namespace IBardCoreStructure.FunctionalSubsystems.ConnectivityManagement
{
    public interface ICFSTester
    {
    }

    /// <summary>The tester of the storage server at a host and port.</summary>
    [Serializable]
    public class CFSTesterImpl : ICFSTester
    {
        public CFSTesterImpl(string host, int? port)
        {
            Host = host;
            Port = port;
        }

        public string Host { get; private set; }
        public int? Port { get; private set; }
    }

    /// <summary>The tester of this process, when one has been set up.</summary>
    public class CFSTester
    {
        private readonly string _host;
        private readonly int _port;

        public CFSTester(string host, int port)
        {
            _host = host;
            _port = port;
        }

        public static CFSTester Instance { get; set; }

        public ICFSTester GetTesterImpl()
        {
            return new CFSTesterImpl(_host, _port);
        }
    }
}
