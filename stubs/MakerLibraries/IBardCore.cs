// Stand-in for the maker's core settings (IBardCore): file names of logs and data, folders of the current user.
using System.Diagnostics;
using System.IO;

namespace IBardCore
{
    public static class CoreSettings
    {
        public const string LogAgentFileName = "agent.log";
        public const string LogServiceFileName = "service.log";
        public const string LogSQLRecoveryToolFileName = "sqlrecovery.log";
        public const string LogAutoUpdateFileName = "autoupdate.log";
        public const string ProfileConfigFileName = "profile.config";
        public const string SynchDatFileName = "synch.dat";

        private static string _userDataDirectory;
        private static string _tempDir;

        /// <summary>The folder of the current user's data (given by the service).</summary>
        public static string UserDataDirectory
        {
            get { return _userDataDirectory ?? Path.Combine(Path.GetTempPath(), "iBard", "user"); }
            set { _userDataDirectory = value; }
        }

        public static string TempDir
        {
            get { return _tempDir ?? Path.Combine(Path.GetTempPath(), "iBard", "temp"); }
            set { _tempDir = value; }
        }

        /// <summary>Asks the windows of the other client processes of this user to close.</summary>
        public static void KillIBardWindows()
        {
            Process current = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                using (process)
                {
                    if (process.Id != current.Id)
                    {
                        process.CloseMainWindow();
                    }
                }
            }
        }
    }
}
