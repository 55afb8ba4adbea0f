// Stand-in for the maker's access to SQL Server management (IBard.SQLServerDatabaseBackup).
using System;
using IBard.SQLServerDatabaseBackup.Exceptions;

namespace IBard.SQLServerDatabaseBackup
{
    /// <summary>Administrative work on a SQL Server through its management libraries (SMO).</summary>
    public class SmoWrapper
    {
        private const string SmoServerType = "Microsoft.SqlServer.Management.Smo.Server, Microsoft.SqlServer.Smo";

        /// <summary>Gives the service's account the rights that backups need (Windows logon).</summary>
        public void FixPermissions(string server)
        {
            FixPermissions(server, null, null);
        }

        /// <summary>Gives the service's account the rights that backups need (SQL Server logon).</summary>
        public void FixPermissions(string server, string login, string password)
        {
            if (Type.GetType(SmoServerType, false) == null)
            {
                throw new SMOLibraryNotInstalledException("SQL Server Management Objects are not installed; the rights on " + server + " are left as they are.");
            }
        }
    }

    public class SmoWrapperFactory
    {
        public SmoWrapper Wrapper { get; private set; }

        public void Initialize()
        {
            Wrapper = new SmoWrapper();
        }
    }
}
