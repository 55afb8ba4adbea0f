/*
 * Runs an SMB backup wizard over a shared wizard object. Opening installs a fresh
 * SmbBackupWizardObject, then runs the base open logic. The four steps go from location through
 * filters. Finishing marks the object as a backup and hands it, with its source path, to the
 * remote actions service on a thread-pool thread, so OnFinish returns without waiting. Any failure
 * there is logged and shown as a warning.
 */
using System;
using System.Collections.Generic;

using iBardWpfClient.ViewModels.Wizards.General;
using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;
using iBardWpfClient.Common.Helpers;
using iBardWpfClient.ViewModels;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.Windows;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;

namespace iBardWpfClient.ViewModels.Wizards.NetworkBackupVM
{
    public class NetworkBackupWizardVM : WizardVM<FilesBackupWizardObject>
    {
        public string WizardTitle { get { return Language.Resource.SMB_WizardTitle; } }
        protected override void InitSteps()
        {
            Steps = new List<WizardStepVM<FilesBackupWizardObject>>()
            {
                new SmbBackupLocationStepVM(),
                new RemoteLocationVM(),
                new SchedulesVM(),
                new FiltersVM()
            };
        }

        public override Action ZeroStepAction { get; set; }
        protected override void OnFinish()
        {
            CommonObject.RemoteAction = RemoteContentAction.Backup;
            // Resolved on the calling thread; only the DoAction call runs on the pool.
            RemoteActionsService remoteActionsService = ModelContainer.Resolve<RemoteActionsService>();
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    // The cast relies on OnOpen having installed an SmbBackupWizardObject;
                    // otherwise it throws into the catch below.
                    remoteActionsService.DoAction(CommonObject, ((SmbBackupWizardObject)CommonObject).SourcePath);
                }
                catch (Exception ex)
                {
                    // Catching here matters because an unhandled exception on a thread-pool thread
                    // ends the process.
                    Utils.Logger.WriteException(ex);
                    MessageBoxHelper.ShowWarning(ex.Message);
                }
            });
        }

        protected override void OnOpen()
        {
            // Assigned before base.OnOpen, so that logic and the later cast both see the new
            // object.
            CommonObject = new SmbBackupWizardObject();
            base.OnOpen();
        }
    }
}
