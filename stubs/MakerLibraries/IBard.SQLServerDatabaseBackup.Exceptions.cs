// Stand-in for the maker's SQL Server backup exceptions (IBard.SQLServerDatabaseBackup.Exceptions).
using System;
using System.Runtime.Serialization;

namespace IBard.SQLServerDatabaseBackup.Exceptions
{
    [Serializable]
    public class ServerConectionFailedException : Exception
    {
        public ServerConectionFailedException(string message) : base(message) { }

        protected ServerConectionFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>The SQL Server management libraries (SMO) are not installed on this machine.</summary>
    [Serializable]
    public class SMOLibraryNotInstalledException : Exception
    {
        public SMOLibraryNotInstalledException(string message) : base(message) { }
    }
}
