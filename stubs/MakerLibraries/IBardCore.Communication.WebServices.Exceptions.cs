// Stand-in for the maker's exceptions of the web services of the account server.
using System;
using System.Runtime.Serialization;

namespace IBardCore.Communication.WebServices.Exceptions
{
    [Serializable]
    public class EJBException : Exception
    {
    }

    [Serializable]
    public class WebServiceLogOnFailedException : Exception
    {
        public WebServiceLogOnFailedException(string message, Exception inner) : base(message, inner) { }

        protected WebServiceLogOnFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
