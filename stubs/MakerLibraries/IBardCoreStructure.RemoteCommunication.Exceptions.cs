// Stand-in for the maker's exceptions of the communication with the account server.
using System;
using System.Runtime.Serialization;

namespace IBardCoreStructure.RemoteCommunication.Exceptions
{
    [Serializable]
    public class ChangePasswordException : Exception
    {
        public ChangePasswordException(string message) : base(message) { }

        public ChangePasswordException(string message, Exception inner) : base(message, inner) { }

        protected ChangePasswordException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ConnectionLostException : Exception
    {
        public ConnectionLostException(string message) : base(message) { }

        public ConnectionLostException(string message, Exception inner) : base(message, inner) { }

        protected ConnectionLostException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LinkURLsNotFoundException : Exception
    {
        public LinkURLsNotFoundException(string message) : base(message) { }

        public LinkURLsNotFoundException(string message, Exception inner) : base(message, inner) { }

        protected LinkURLsNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class RemoteException : Exception
    {
        public RemoteException(string message) : base(message) { }

        public RemoteException(string message, Exception inner) : base(message, inner) { }

        protected RemoteException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
