/*
 * Runs the files backup wizard. Four steps in fixed order share one FilesBackupWizardObject, and
 * finishing starts the backup from it. Each opening starts from a new shared object whose ForceVSS
 * default comes from the profile configuration.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Common.Helpers;
using IBardCommon.Paths;
using GalaSoft.MvvmLight;
using iBardWpfClient.ViewModels.Windows;
using iBardWpfClient.ViewModels.Wizards.General;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.Modals;
using ServiceClientCommon;
using iBardWpfClient.ViewModels.Helpers;
using Utils;

namespace iBardWpfClient.ViewModels.Wizards.FilesBackupVMs
{
    public class FilesBackupWizardVM : WizardVM<FilesBackupWizardObject>
    {
        public string WizardTitle { get { return Language.Resource.FilesBackupWizardTitle; } }

        protected override void InitSteps()
        {
            // The order here is the order in which the user walks through the steps.
            Steps = new List<WizardStepVM<FilesBackupWizardObject>>() { new FilesVM(), new RemoteLocationVM(), new SchedulesVM(), new FiltersVM() };
        }

        protected override void OnOpen()
        {
            // Created before base.OnOpen, so the opening logic works with the fresh object and not
            // the previous run's.
            CommonObject = new FilesBackupWizardObject();
            base.OnOpen();
            var fs = ModelContainer.Resolve<IServiceFacade>();
            CommonObject.ForceVSS = fs.ProfileConfiguration.ForceVSSByDefault;
        }

        protected override void OnFinish()
        {
            FilesBackupWizardObject wizzardContext = CommonObject;
            wizzardContext.RemoteAction = RemoteContentAction.Backup;
            var remoteActionsService = ModelContainer.Resolve<RemoteActionsService>();
            // The backup runs on a pool thread with the settings captured above. A failure is
            // logged and shown as a warning rather than thrown.
            ThreadPool.QueueUserWorkItem(param0 =>
            {
                try
                {
                    remoteActionsService.DoAction(wizzardContext, wizzardContext.Roots, null);
                }
                catch (Exception exc)
                {
                    Logger.WriteException(exc);
                    MessageBoxHelper.ShowWarning(exc.Message);
                }
            });
        }

        public override Action ZeroStepAction { get; set; }
    }
}
