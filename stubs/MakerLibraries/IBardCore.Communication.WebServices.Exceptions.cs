// Stand-in for the maker's exceptions of the web services of the account server.
using System;
using System.Runtime.Serialization;

namespace IBardCore.Communication.WebServices.Exceptions
{
    [Serializable]
    public class EJBException : Exception
    {
        public EJBException(string message) : base(message) { }

        public EJBException(string message, Exception inner) : base(message, inner) { }

        protected EJBException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class WebServiceLogOnFailedException : Exception
    {
        public WebServiceLogOnFailedException(string message) : base(message) { }

        public WebServiceLogOnFailedException(string message, Exception inner) : base(message, inner) { }

        protected WebServiceLogOnFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
