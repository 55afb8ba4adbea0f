/*
 * Extends the backup wizard object with a network source path and optional login credentials,
 * which the network location step fills in as the user edits.
 */
using IBardCommon.Paths;
using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;

namespace iBardWpfClient.ViewModels.Wizards.NetworkBackupVM
{
    public class SmbBackupWizardObject : FilesBackupWizardObject
    {
        public IBardLocalPath SourcePath { get; set; }

        /// <summary>
        /// When false, the connection test sends empty credentials instead of these values.
        /// </summary>
        public bool UseCredentials { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
