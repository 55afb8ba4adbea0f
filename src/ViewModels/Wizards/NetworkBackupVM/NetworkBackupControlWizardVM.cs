/*
 * Variant of the SMB backup wizard with the zero step turned on; its ZeroStepAction is a plain
 * settable property, null until assigned.
 */
using System;

using iBardWpfClient.ViewModels.Wizards.General;
using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;
using iBardWpfClient.Common.Helpers;

namespace iBardWpfClient.ViewModels.Wizards.NetworkBackupVM
{
    public class NetworkBackupControlWizardVM : NetworkBackupWizardVM
    {
        public NetworkBackupControlWizardVM() : base()
        {
            // Set after the base constructor has run, so it overrides any value set there.
            IsZeroStepAvailable = true;
        }

        public override Action ZeroStepAction { get; set; }
    }
}
