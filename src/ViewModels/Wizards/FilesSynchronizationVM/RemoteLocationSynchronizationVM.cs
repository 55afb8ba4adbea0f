/*
 * Remote-location step specialised for two-way synchronization. It shows the synchronization panel
 * and switches the panel's action to TwoWaySynchronization. On each tree selection it decides
 * whether content-only synchronization is forced on, forced off, or left to the user. It keeps a
 * preview of the effective remote path, which has the first root folder's last path element
 * appended unless content is synchronized directly. The content flag is copied into the shared
 * object before the base step stores the panel's choices.
 */
using System.Linq;

using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;
using iBardWpfClient.ViewModels.Wizards.General;
using Language;
using IBardCommon.Paths;
using Hardcodet.Wpf.GenericTreeView;
using Themes.ViewModels.Tree;
using iBardWpfClient.Common.Helpers;

namespace iBardWpfClient.ViewModels.Wizards.FilesSynchronizationVM
{
    public class RemoteLocationSynchronizationVM : RemoteLocationVM
    {
        private string _synchronizationPath;

        public override string Title
        {
            get { return Resource.ChooseRemoteLocationSynchronization; }
        }

        public string SynchronizationPath
        {
            get { return _synchronizationPath; }
            set { Set(() => SynchronizationPath, ref _synchronizationPath, value); }
        }

        private bool _isSynchronizeContent;
        public bool IsSynchronizeContent
        {
            get { return _isSynchronizeContent; }
            set
            {
                // The field is stored before the path is recomputed, because GetRemotePath reads
                // IsSynchronizeContent.
                _isSynchronizeContent = value;
                SynchronizationPath = GetRemotePath((Panel).SelectedPath);
                RaisePropertyChanged(() => IsSynchronizeContent);
            }
        }

        private bool _isCheckBoxEnabled;
        public bool IsCheckBoxEnabled
        {
            get { return _isCheckBoxEnabled; }
            set
            {
                Set(() => IsCheckBoxEnabled, ref _isCheckBoxEnabled, value);
            }
        }

        /// <summary>
        /// When the tree reports two-way synchronization, content mode is forced on and locked.
        /// When the user root is selected, it is forced off and locked. For any other node it
        /// defaults to off and the user may change it. The path preview is refreshed in every case.
        /// </summary>
        public override void AfterSelectionChanged(object sender, RoutedTreeItemEventArgs<ITreeNode> e)
        {
            if (Panel != null)
            {
                if (Panel.RemoteTreeVM.IsTwoWaySynchronization)
                {
                    IsSynchronizeContent = true;
                    IsCheckBoxEnabled = false;
                }
                else if (Panel.RemoteTreeVM.TreePathHelper.SelectedNode.Equals(Panel.RemoteTreeVM.UserRootNode))
                {
                    IsSynchronizeContent = false;
                    IsCheckBoxEnabled = false;
                }
                else
                {
                    IsSynchronizeContent = false;
                    IsCheckBoxEnabled = true;
                }

                SynchronizationPath = GetRemotePath((Panel).SelectedPath);
            }
        }

        public override NextStepEffect OnLeaveStep()
        {
                // Stored before base.OnLeaveStep so both calls update the same shared object in
                // one pass.
                CommonObject.SynchronizeContent = IsSynchronizeContent;
                return base.OnLeaveStep();
        }
        
        protected override void OnFirstOpen()
        {
            // The base creates and opens the panel with the Backup action. The action is then
            // switched here, after the panel has already opened.
            base.OnFirstOpen();
            IsSynchronizationPanelVisible = true;
            Panel.RemoteAction = iBardWpfClient.ViewModels.Windows.RemoteContentAction.TwoWaySynchronization;
        }

        /// <summary>
        /// Appends the last path element of the first root unless content mode is on. For example,
        /// if that element is Docs, the path /Backups becomes /Backups/Docs. The path is returned
        /// unchanged when Roots is null or content mode is on.
        /// </summary>
        private string GetRemotePath(string path)
        {
            if (CommonObject.Roots != null)
            {
                var firstRemoteLocationPath = IBardLocalPath.Wrap(CommonObject.Roots.FirstOrDefault());
                if (!IsSynchronizeContent)
                {
                    path = path + "/" + firstRemoteLocationPath.PathElements.LastOrDefault();
                }
            }
            return path;
        }
    }
}
