/*
 * Wizard for two-way folder synchronization. It reuses the backup wizard's shared object and runs
 * three steps: choose local folders, choose the remote location, then choose filters. On finish it
 * marks the action as two-way synchronization. It then hands the object to the remote actions
 * service on a thread-pool thread, so the UI is not blocked and failures are reported
 * asynchronously.
 */
using System.Threading;
using iBardWpfClient.Common.Helpers;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;
using System;
using iBardWpfClient.ViewModels.Helpers;
using Language;
using ServiceClientCommon;
using Utils;

namespace iBardWpfClient.ViewModels.Wizards.FilesSynchronizationVM
{
    public class FilesSynchronizationWizardVM : General.WizardVM<FilesBackupWizardObject>
    {
        public string WizardTitle
        {
            get
            {
                return Resource.FilesSynchronizationWizardTitle;
            }
        }

        protected override void InitSteps()
        {
            // The order of this list is the order of the pages. The base wizard wires each step to
            // CommonObject after this runs.
            Steps = new System.Collections.Generic.List<General.WizardStepVM<FilesBackupWizardObject>>
                {
                    new FilesSynchronizationVM(),
                    new RemoteLocationSynchronizationVM(),
                    new FiltersVM()
                };
        }

        protected override void OnOpen()
        {
            // The object must exist before base.OnOpen, which gives CommonObject to every step and
            // opens them. A fresh object per opening means values from a previous run are not
            // reused.
            CommonObject = new FilesBackupWizardObject();
            base.OnOpen();
            var facade = ModelContainer.Resolve<IServiceFacade>();
            // Set after the steps have opened, so this default overrides anything the steps' open
            // logic wrote to ForceVSS.
            CommonObject.ForceVSS = facade.ProfileConfiguration.ForceVSSByDefault;
        }

        public override System.Action ZeroStepAction { get; set; }

        protected override void OnFinish()
        {
            // The local copy pins the object that the background work uses, even if CommonObject
            // is replaced later.
            var commonObject = CommonObject;
            commonObject.RemoteAction = Windows.RemoteContentAction.TwoWaySynchronization;
            var service = ModelContainer.Resolve<RemoteActionsService>();
            ThreadPool.QueueUserWorkItem(param =>
                {
                    try
                    {
                        // Runs off the UI thread. Exceptions cannot reach the caller, so they are
                        // logged here and shown as a warning.
                        service.DoAction(commonObject, commonObject.Roots, null, commonObject.SynchronizeContent);
                    }
                    catch (Exception e)
                    {
                        Logger.WriteException(e);
                        MessageBoxHelper.ShowWarning(e.Message);
                    }
                });
        }
    }
}
