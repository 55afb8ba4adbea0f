/*
 * File-selection step of the file backup wizard. It builds a file-tree view model, exposes its
 * tree and, on leaving, writes the selected roots into the shared wizard object. If any selected
 * root lies on a network drive, it shows an info message and queues the network backup wizard to
 * open on the dispatcher from a thread-pool work item. It then fails this wizard instead of
 * proceeding. Validation requires at least one selected root.
 */
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.Wizards.General;
using iBardWpfClient.ViewModels.Wizards.NetworkBackupVM;
using iBardWpfClient.Views.Helpers;
using Language;
using Unity;
using ServiceClientCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IBardCommon.Paths;
using System.IO;

namespace iBardWpfClient.ViewModels.Wizards.FilesBackupVMs
{
    public class FilesVM : WizardStepVM<FilesBackupWizardObject>
    {
        public override string Title
        {
            get { return Resource.SelectFilesToBackup; }
        }

        /// <summary>
        /// Created in OnFirstOpen; TreeItems, OnLeaveStep, OnClose and the validation rule all read
        /// it, so they rely on the step having been opened once.
        /// </summary>
        protected FilesBackupVM FilesBackupVM { get; set; }

        protected override void OnFirstOpen()
        {
            ErrorVisibility = false;
            FilesBackupVM = (FilesBackupVM) InstantiateAndBuildVMByType(typeof(FilesBackupVM), true);
            FilesBackupVM.Open();
        }

        public override NextStepEffect OnLeaveStep()
        {
            if(CheckNetworkPaths(FilesBackupVM.GetRoots()))
            {
                MessageBoxHelper.ShowInfo(Resource.NetworkBackupHasDedicatedWizard);
                // open at least one working wizard, regardless of what is already opened
                ThreadPool.QueueUserWorkItem((param) => DispatcherExt.Invoke(new Action(() =>
                {
                    var wizardVM = VMContainer.Resolve<NetworkBackupWizardVM>();
                    wizardVM.OpenDialog();
                })));
                // The network wizard is opened from the queued work item, not within this call, so
                // this result is returned without waiting for it.
                return NextStepEffect.FailWizard;
            }
            CommonObject.Roots = FilesBackupVM.GetRoots();
            return NextStepEffect.Proceed;
        }

        public System.Collections.ObjectModel.ObservableCollection<Themes.ViewModels.Tree.ITreeNode> TreeItems
        {
            get { return FilesBackupVM.TreeItems; }
            set { FilesBackupVM.TreeItems = value; }
        }

        protected override void OnClose()
        {
            FilesBackupVM.Close();
        }

        protected override void InitValidation()
        {
            // Returns null when at least one root is selected, otherwise the error text.
            AddValidationRule("IBardTree", () =>
            {
                var roots = FilesBackupVM.GetRoots();
                if (roots.Length > 0)
                    return null;
                return Resource.NoBackupFilesSelected;
            });
        }

        /// <summary>
        /// Each root is wrapped as a local path and reduced to its root, and a DriveInfo is built
        /// from that. One root on C: and one on a mapped network drive gives true; an empty list
        /// gives false.
        /// </summary>
        private static bool CheckNetworkPaths(IEnumerable<string> roots)
        {
            return roots.Select(IBardLocalPath.Wrap).Select(
                lp => new DriveInfo(((IBardPath) lp.GetRoot()).FullPath)).Any(
                    di => di.DriveType == DriveType.Network);
        }
    }
}
