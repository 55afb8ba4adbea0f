// Stand-in for the maker's exceptions that end a logon (account state, credentials, session limit).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IBardCoreStructure.RemoteCommunication.Exceptions.CriticalExceptions
{
    [Serializable]
    public class AccountExpiredException : Exception
    {
    }

    [Serializable]
    public class AccountTemporaryBlockedException : Exception
    {
    }

    [Serializable]
    public class ClientExpiredDetailedException : Exception
    {
        public ClientExpiredDetailedException(string message) : base(message) { }

        protected ClientExpiredDetailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class InvalidCredentialsException : Exception
    {
        public InvalidCredentialsException(string message) : base(message) { }

        protected InvalidCredentialsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The account is logged on at too many computers; one of them has to be logged out.</summary>
    [Serializable]
    public class SessionLimitExceededException : Exception
    {
        public SessionLimitExceededException(string message, IDictionary<string, string> computersToLogout)
            : base(message)
        {
            ComputersToLogout = new Dictionary<string, string>(computersToLogout);
        }

        protected SessionLimitExceededException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ComputersToLogout = (Dictionary<string, string>)info.GetValue("ComputersToLogout", typeof(Dictionary<string, string>));
        }

        /// <summary>The computer id (CID) and name of each computer that could be logged out.</summary>
        public IDictionary<string, string> ComputersToLogout { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ComputersToLogout", new Dictionary<string, string>(ComputersToLogout));
        }
    }
}
