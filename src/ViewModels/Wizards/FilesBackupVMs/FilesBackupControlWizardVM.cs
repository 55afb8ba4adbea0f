/*
 * A files backup wizard with Prev enabled on its first step, where ZeroStepAction is a plain
 * settable hook.
 */
using System;

namespace iBardWpfClient.ViewModels.Wizards.FilesBackupVMs
{
    public class FilesBackupControlWizardVM : FilesBackupWizardVM
    {
        public FilesBackupControlWizardVM()
        {
            IsZeroStepAvailable = true;
        }

        public override Action ZeroStepAction
        {
            get;
            set;
        }
    }
}
