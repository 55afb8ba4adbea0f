// Stand-in for the maker's request data of a database backup task (IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data).
using System;
using System.Collections.Generic;
using IBardCommon.Paths;

namespace IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data
{
    /// <summary>What the command line asks for: a server, its logon, databases and a remote folder.</summary>
    [Serializable]
    public class DBBackupData
    {
        public DBBackupData()
        {
            Database = new List<string>();
        }

        public string ServerName { get; set; }

        /// <summary>True for SQL Server logon with User and Password, false for Windows logon.</summary>
        public bool? UserLoginAuthorization { get; set; }

        public string User { get; set; }
        public string Password { get; set; }
        public List<string> Database { get; set; }
        public IBardLocalPath LocalPath { get; set; }

        /// <summary>The remote folder; "~" stands for the user's root.</summary>
        public string RemotePath { get; set; }
    }
}
