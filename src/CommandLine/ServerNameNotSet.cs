/*
 * Exception thrown by ParametersHandler when a server-scoped option comes before any server; the
 * parameterless constructor takes its message from the localized resources.
 */
using System;
using System.Runtime.Serialization;
using Language;

namespace iBardWpfClient.CommandLine
{
    [Serializable]
    public class ServerNameNotSet : Exception
    {
        public ServerNameNotSet () : this (Resource.CLI_NoDBAdded) {}

        public ServerNameNotSet(string message) : base(message){}

        protected ServerNameNotSet(SerializationInfo info, StreamingContext context) : base(info, context){}

        public ServerNameNotSet(string message, Exception innerException) : base(message, innerException){}
    }
}
