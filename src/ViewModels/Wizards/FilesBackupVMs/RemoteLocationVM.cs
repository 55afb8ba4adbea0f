/*
 * Wizard step that embeds a remote content panel so the user can pick a destination folder. The
 * step copies the panel's compression, encryption and path choices into the shared wizard object
 * when it is left, and pushes them back into the panel when it is opened. Validation requires a
 * selected path the remote tree accepts. The step validates once, after the panel reports that all
 * of its data has loaded. Subclasses react to tree selection changes by overriding an empty hook.
 */
using System;
using Hardcodet.Wpf.GenericTreeView;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.Items;
using iBardWpfClient.ViewModels.Wizards.General;
using iBardWpfClient.ViewModels.Wizards.FilesSynchronizationVM;
using Language;
using ServiceClientCommon;
using Utils;
using iBardWpfClient.Services;
using iBardWpfClient.Infrastructure;
using WpfUtil.Interactiviti;
using iBardWpfClient.Common.Helpers;
using Themes.ViewModels.Tree;

namespace iBardWpfClient.ViewModels.Wizards.FilesBackupVMs
{
    public class RemoteLocationVM : WizardStepVM<FilesBackupWizardObject>
    {
        public override string Title
        {
            get { return Resource.ChooseRemoteLocation; }
        }

        public bool IsSynchronizationPanelVisible { get; set; }

        public RemoteContentPanelVM Panel { get; set; }
       
        /// <summary>
        /// Copies the panel's current choices into the shared object. It never blocks navigation,
        /// since path checks are done by the validation rule.
        /// </summary>
        public override NextStepEffect OnLeaveStep()
        {
            CommonObject.CompressPackages = Panel.CompressPackages;
            CommonObject.EncryptionType = Panel.EncryptionType;
            CommonObject.ResultSelectedPath = Panel.SelectedPath;
            return NextStepEffect.Proceed;
        }

        protected override void OnFirstOpen()
        {   
            // The panel is created once per step instance. The other members dereference Panel
            // without checks, so they rely on this having run.
            Panel = VMContainer.BuildUpNew<RemoteContentPanelVM>();
            Panel.RemoteAction = iBardWpfClient.ViewModels.Windows.RemoteContentAction.Backup;
            Panel.Open();

            // Seeds the shared object with the panel's initial compression and encryption values.
            // The path it copies is then replaced with the panel's initial path.
            OnLeaveStep();
            CommonObject.ResultSelectedPath = Panel.InitSelectedPath;
            // The handler unsubscribes itself, so validation runs only after the first full load.
            Panel.AllDataLoaded += OnRemoteContentPanelVMAllDataLoaded;
        }

        protected override void OnOpen()
        {
            // Every opening resets the result path to the configured default backup folder before
            // the panel is seeded. Because of this, a path chosen on an earlier visit is not
            // restored.
            CommonObject.ResultSelectedPath = ModelContainer.Resolve<SettingsService>().DefaultBackupFolder;
            Panel.CompressPackages = CommonObject.CompressPackages;
            Panel.EncryptionType = CommonObject.EncryptionType;
            Panel.InitSelectedPath = CommonObject.ResultSelectedPath;
        }

        protected override void OnClose()
        {
            Panel.Close();
        }

        protected override void InitValidation()
        {
            // Returns an error message, or null when the destination is acceptable. A RemoteTreeVM
            // that has not been built yet is not treated as an error.
            AddValidationRule("IBardTree", () =>
            {
                if (Panel.SelectedPath == null) return Resource.NoDestinationFolderSelected;
                if (Panel.RemoteTreeVM != null && !Panel.RemoteTreeVM.IsPathAcceptable) return Resource.NotAcceptablePath;
                return null;
            });
        }

        /// <summary>
        /// Empty hook that derived steps override to react to tree selection.
        /// </summary>
        public virtual void AfterSelectionChanged(object sender, RoutedTreeItemEventArgs<ITreeNode> e)
        {
            
        }

        /// <summary>
        /// Runs Validate only once the remote tree data exists, because the rule above depends on
        /// it.
        /// </summary>
        void OnRemoteContentPanelVMAllDataLoaded(object sender, EventArgs e)
        {
            Validate();
            Panel.AllDataLoaded -= OnRemoteContentPanelVMAllDataLoaded;
        }
    }
}
