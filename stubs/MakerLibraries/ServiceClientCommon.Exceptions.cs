// Stand-in for the maker's exceptions of reaching and starting the service (ServiceClientCommon.Exceptions).
using System;
using System.Runtime.Serialization;

namespace ServiceClientCommon.Exceptions
{
    [Serializable]
    public class ServiceNotAvaliableException : Exception
    {
        public ServiceNotAvaliableException() : base(Language.Resource.ST_ServiceUnavabileError) { }

        protected ServiceNotAvaliableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The service could not start the logged user's session.</summary>
    [Serializable]
    public class ServiceStartException : Exception
    {
        public ServiceStartException(string message) : base(message) { }

        public ServiceStartException(string message, Exception inner) : base(message, inner) { }

        protected ServiceStartException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
