// Stand-in for the maker's exceptions of reaching and starting the service (ServiceClientCommon.Exceptions).
using System;

namespace ServiceClientCommon.Exceptions
{
    [Serializable]
    public class ServiceNotAvaliableException : Exception
    {
        public ServiceNotAvaliableException() : base(Language.Resource.ST_ServiceUnavabileError) { }
    }

    /// <summary>The service could not start the logged user's session.</summary>
    [Serializable]
    public class ServiceStartException : Exception
    {
    }
}
