// Stand-in for the maker's exceptions of the communication with the account server.
using System;
using System.Runtime.Serialization;

namespace IBardCoreStructure.RemoteCommunication.Exceptions
{
    [Serializable]
    public class ChangePasswordException : Exception
    {
        public ChangePasswordException(string message) : base(message) { }

        protected ChangePasswordException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ConnectionLostException : Exception
    {
    }

    [Serializable]
    public class LinkURLsNotFoundException : Exception
    {
    }

    [Serializable]
    public class RemoteException : Exception
    {
    }
}
