// Stand-in for the maker's core settings (IBardCore): file names of logs and data, folders of the current user.
using System.Diagnostics;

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

        /// <summary>The folder of the current user's data, given by the service at the client's start; nothing here reads it.</summary>
        public static string UserDataDirectory
        {
            set { }
        }

        /// <summary>The service's temporary folder, given as UserDataDirectory is.</summary>
        public static string TempDir
        {
            set { }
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
