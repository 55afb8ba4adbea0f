/*
 * Panel view model for choosing a remote folder, optionally creating a new one, and setting
 * encryption, compression and VSS options for a remote action. The folder tree is built lazily
 * through LongBindingSet the first time RemoteTreeVM is read. Building it selects the user root,
 * forces its children to load and applies the initial selection. Inject must run before OnOpen,
 * and OnOpen before the tree is first read, because OnOpen creates the path helper and the
 * directory-creation worker. RemoteAction decides which options are shown and whether encryption
 * can be offered. It must be set before the tree is built for the two-way selection setting to
 * reach the tree.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using IBardCommon.Paths;
using IBardHighLevel.UserActionsFacadeHelpers;
using Unity;
using ServiceClientCommon;
using Themes.ViewModels.Tree;
using iBardWpfClient.Common.Remoting;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.Items.Tree;

using iBardWpfClient.ViewModels.Windows;
using Ookii.Dialogs.Wpf;
using WpfUtil.LongBindingCache;
using WpfUtil.Helpers;

namespace iBardWpfClient.ViewModels.Items
{
    [Guid("D59C559D-5301-4F77-ADFB-ABDEF50B5C3F")]
    public class RemoteContentPanelVM : BaseViewModel
    {
        #region Fields

        private string _newFolderName = string.Empty;
        /// <summary>
        /// Path the caller wants selected first. SetInitPath uses it once and then sets it back to
        /// null.
        /// </summary>
        private string _initSelectedPath;
        private bool _isEncryptionVisible = true;
        private bool _isCompressOptionVisible = true;
        private bool _compressPackages;
        private bool _forceVSS;
        private bool _isCreatingDirectory;
        private bool _isEncryptionAvailable = true;
        /// <summary>
        /// Stays true from OnOpen until AllDataLoaded fires.
        /// </summary>
        private bool _loadingWorkspaceVisible = true;
        private Visibility _addFolderVisible = Visibility.Collapsed;

        private ICommand _addFolderCommand;
        private ICommand _showAddFolderCommand;
        private EncryptionType _encryptionType;
        private RemoteTreeVM _remoteTreeVM;
        /// <summary>
        /// Runs CreateDirectory and sets IsCreatingDirectory to true at the start and false at the
        /// end. It is created in OnOpen.
        /// </summary>
        private LongOperationWorker _creatingDirectoryoperationWorker;
        private RemoteContentAction _remoteAction;
        private ITreeIBardTreePathHelper _treePathHelper;
        private IServiceFacade _serviceFacade;

        #endregion

        #region Constructors

        public RemoteContentPanelVM()
        {
            // The tree is built only once, and later reads return the same instance. The loader
            // reads _treePathHelper when it runs, and that field is null until OnOpen has assigned
            // it.
            LongBindingSet.RegisterPropertyToLoad("RemoteTreeVM", () =>
                                                                      {
                                                                          if (_remoteTreeVM == null)
                                                                          {
                                                                              _remoteTreeVM =
                                                                                  new RemoteTreeVM(_treePathHelper)
                                                                                      {
                                                                                          AllowTwoWaySynchronizedSelection
                                                                                              =
                                                                                              AllowTwoWaySynchronizedSelection,
                                                                                          UserRootNode =
                                                                                              new UserRootNode(
                                                                                              _treePathHelper)
                                                                                      };
                                                                              _remoteTreeVM.UserRootNode.Select();
                                                                              _ = _remoteTreeVM.UserRootNode.SubNodes; // force loading of children
                                                                              // Runs after the root has been selected, so an
                                                                              // initial path or a default backup folder replaces
                                                                              // the root selection.
                                                                              SetInitPath();
                                                                          }
                                                                          return _remoteTreeVM;
                                                                      },
                                                  isItemNotifyEnabled: true);

        }

        [InjectionMethod]
        public void Inject(IServiceFacade serviceFacade)
        {
            _serviceFacade = serviceFacade;
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Copied into the tree only when the tree is first built. RemoteAction sets it to true for
        /// Copy and TwoWaySynchronization.
        /// </summary>
        private bool AllowTwoWaySynchronizedSelection
        {
            get;
            set;
        }

        #endregion

        #region Base ViewModel startup

        protected override void OnOpen()
        {
            // The loading indicator stays visible until the AllDataLoaded handler hides it.
            // OnClose removes that handler.
            LoadingWorkspaceVisible = true;
            AllDataLoaded += RemoteContentPanelVM_AllDataLoaded;
            // A new path helper is created on each open. It is used by SelectedPath, the selection
            // methods and folder creation, and it is passed to a tree built after this point.
            _treePathHelper = new RemoteNodesFoldersTreeHelper(_serviceFacade.UserQueriesFacade);
            _creatingDirectoryoperationWorker = new LongOperationWorker();
            _creatingDirectoryoperationWorker.LongTaskStart +=
                (param0, param1) => IsCreatingDirectory = true;
            _creatingDirectoryoperationWorker.LongTaskEnded +=
                (param0, param1) => IsCreatingDirectory = false;

            // Compression defaults to on when the compression feature is enabled, and VSS follows
            // the profile's ForceVSSByDefault.
            CompressPackages = GetDefaultCompressionValue();
            ForceVSS = _serviceFacade.ProfileConfiguration.ForceVSSByDefault;
        }

        protected override void OnClose()
        {
            AllDataLoaded -= RemoteContentPanelVM_AllDataLoaded;
        }

        #endregion

        #region Properties

        public ICommand AddFolderCommand
        {
            get
            {
                return this.LazyInit(ref _addFolderCommand,
                                     () =>
                                     new RelayCommand(
                                         () => _creatingDirectoryoperationWorker.DoLongOperation(CreateDirectory)));
            }
        }

        public ICommand ShowAddFolderCommand
        {
            get
            {
                return this.LazyInit(ref _showAddFolderCommand,
                                     () => new RelayCommand(() =>
                                         AddFolderVisible = AddFolderVisible == Visibility.Visible
                                            ? Visibility.Collapsed
                                            : Visibility.Visible));
            }
        }

        public RemoteTreeVM RemoteTreeVM
        {
            get { return (RemoteTreeVM)LongBindingSet.Value("RemoteTreeVM", true); }
        }

        public bool IsCreatingDirectory
        {
            get { return _isCreatingDirectory; }
            set { Set(() => IsCreatingDirectory, ref _isCreatingDirectory, value); }
        }

        public string NewFolderName
        {
            get { return _newFolderName; }
            set { Set(() => NewFolderName, ref _newFolderName, value); }
        }

        public Visibility AddFolderVisible
        {
            get { return _addFolderVisible; }
            set { Set(() => AddFolderVisible, ref _addFolderVisible, value); }
        }

        public String SelectedPath
        {
            get
            {
                // When nothing is selected, the user root's path is returned instead.
                return (_treePathHelper.SelectedPath == null) ?
                    _treePathHelper.GetUserRootPath().FullPath :
                    _treePathHelper.SelectedPath.FullPath;
            }
        }

        public string InitSelectedPath
        {
            get
            {
                return _initSelectedPath;
            }
            set
            {
                Set(() => InitSelectedPath, ref _initSelectedPath, value);
            }
        }

        public bool IsCompressOptionVisible
        {
            get { return _isCompressOptionVisible; }
            set { Set(() => IsCompressOptionVisible, ref _isCompressOptionVisible, value); }
        }

        public bool IsEncryptionOptionVisible
        {
            get { return _isEncryptionVisible; }
            set { Set(() => IsEncryptionOptionVisible, ref _isEncryptionVisible, value); }
        }

        public EncryptionType EncryptionType
        {
            get { return _encryptionType; }
            set { Set(() => EncryptionType, ref _encryptionType, value); }
        }

        public bool CompressPackages
        {
            get { return _compressPackages; }
            set { Set(() => CompressPackages, ref _compressPackages, value); }
        }

        public bool ForceVSS
        {
            get { return _forceVSS; }
            set { Set(() => ForceVSS, ref _forceVSS, value); }
        }

        public bool IsEncryptionAvaliable
        {
            get { return _isEncryptionAvailable; }
            set { Set(() => IsEncryptionAvaliable, ref _isEncryptionAvailable, value); }
        }

        public bool IsCompressionAvaliable
        {
            get { return _serviceFacade.PackageCompressionFeature.IsEnabled; }
        }

        public bool LoadingWorkspaceVisible
        {
            get { return _loadingWorkspaceVisible; }
            set { Set(() => LoadingWorkspaceVisible, ref _loadingWorkspaceVisible, value); }
        }
        #endregion

        #region Public methods

        public RemoteContentAction RemoteAction
        {
            get { return _remoteAction; }
            set
            {
                _remoteAction = value;
                // For Copy, both options are shown, encryption is offered only when the feature is
                // available and a key is set, and two-way selection is allowed.
                // FolderSelectionOnly hides both options. Backup and TwoWaySynchronization get
                // their option settings after the switch, and TwoWaySynchronization also allows
                // two-way selection here.
                switch (_remoteAction)
                {
                    case RemoteContentAction.TwoWaySynchronization:
                        AllowTwoWaySynchronizedSelection = true;
                        break;
                    case RemoteContentAction.Backup:
                        break;
                    case RemoteContentAction.Copy:
                        IsEncryptionOptionVisible = true;
                        IsEncryptionAvaliable = _serviceFacade.AvailableFeatures.EncryptionAvailable &&
                                                _serviceFacade.CryptingProperties.IsKeySet;
                        IsCompressOptionVisible = true;
                        AllowTwoWaySynchronizedSelection = true;
                        break;
                    case RemoteContentAction.FolderSelectionOnly:
                        IsEncryptionOptionVisible = false;
                        IsCompressOptionVisible = false;
                        break;
                }

                // Settings shared by Backup and TwoWaySynchronization. For example, if encryption
                // is available but no key is set, the encryption option is visible while
                // IsEncryptionAvaliable is false.
                if (_remoteAction == RemoteContentAction.Backup ||
                    _remoteAction == RemoteContentAction.TwoWaySynchronization)
                {
                    IsEncryptionOptionVisible = true;
                    IsCompressOptionVisible = true;
                    var features = _serviceFacade.AvailableFeatures;
                    IsEncryptionAvaliable = features.EncryptionAvailable &&
                                                _serviceFacade.CryptingProperties.IsKeySet;
                }
            }
        }

        #endregion

        #region Private methods

        private bool GetDefaultCompressionValue()
        {
            return _serviceFacade.PackageCompressionFeature.IsEnabled;
        }

        /// <summary>
        /// Called while the tree is built. A caller-supplied path takes priority and is cleared
        /// after use; otherwise a Backup action starts from the stored default backup folder. An
        /// invalid caller path is ignored, because the string overload swallows ArgumentException
        /// when isDefault is false.
        /// </summary>
        private void SetInitPath()
        {
            if (InitSelectedPath != null)
            {
                SetSelectedFolderInternal(InitSelectedPath);
                InitSelectedPath = null;
            }
            else
            {
                if (RemoteAction == RemoteContentAction.Backup)
                {
                    SetDefaultBackupFolder();
                }
            }


            // If the selection still resolves to the user root, which includes the case where
            // nothing is selected and SelectedPath fell back to it, the root is selected
            // explicitly. This sets the helper's SelectedPath and SelectedNode.
            if (SelectedPath == _treePathHelper.GetUserRootPath().FullPath)
            {
                SetSelectedFolderInternal(SelectedPath);
            }
        }

        private void RemoteContentPanelVM_AllDataLoaded(object sender, EventArgs e)
        {
            LoadingWorkspaceVisible = false;
        }



        private void SetDefaultBackupFolder()
        {
            var settingsService = ModelContainer.Resolve<SettingsService>();
            try
            {
                // Passing isDefault as true makes an invalid stored folder rethrow, and the catch
                // below then clears the setting.
                SetSelectedFolderInternal(settingsService.DefaultBackupFolder, true);
            }
            catch (ArgumentException)
            {
                settingsService.DefaultBackupFolder = null;
            }

        }

        private void SetSelectedFolderInternal(String path)
        {
            SetSelectedFolderInternal(path, false);
        }

        /// <summary>
        /// An ArgumentException from wrapping the string or from validation is swallowed for caller
        /// paths. It is rethrown for the default backup folder, whose caller then clears the
        /// setting.
        /// </summary>
        private void SetSelectedFolderInternal(String path, bool isDefault)
        {
            try
            {
                var remotePath = IBardVisualRemotePath.Wrap(path);
                SetSelectedFolderInternal(remotePath);
            }
            catch (ArgumentException)
            {
                if (isDefault)
                    throw;
            }

        }

        private void SetSelectedFolderInternal(IBardVisualRemotePath path)
        {
            try
            {
                // A file system handle is opened only to check the path and is released by using.
                // The helper's path and node change only when a handle comes back, so an invalid
                // path leaves the current selection as it was.
                using (var handle = ModelContainer.Resolve<IServiceFacade>().UserQueriesFacade.GetFileSystemHandle(path))
                {
                    if (handle != null)
                    {
                        _treePathHelper.SelectedPath = path;
                        _treePathHelper.SelectedNode = _treePathHelper.FindNode(path);
                    }
                    else
                        throw new ArgumentException("Invalid iBardPath");
                }
            }
            catch (NotSupportedException)
            {
                // NotSupportedException is turned into ArgumentException, so callers have only one
                // exception type to handle.
                throw new ArgumentException("Invalid iBardPath");
            }
        }

        private void CreateDirectory()
        {
            // The new folder goes under the selected node, or under the user root when nothing is
            // selected.
            RemoteNode selectedRemoteNode = _treePathHelper.SelectedNode == null ?
                (RemoteNode)_treePathHelper.UserRoot :
                (RemoteNode)_treePathHelper.SelectedNode;
            // The node is built before the server call so that it can be checked against the
            // existing children afterwards.
            var newNode = new RemoteNode(
                _treePathHelper,
                selectedRemoteNode,
                selectedRemoteNode.RemotePath.Combine(NewFolderName),
                true);

            try
            {
                _serviceFacade.UserActionsFacade.CreateFolder(selectedRemoteNode.RemotePath,
                                                              NewFolderName,
                                                              default(EncryptionType),
                                                              WpfGuiProvider.CurrentContext);

                // The node is added only when it is not already listed, so a refresh that has
                // already picked up the folder does not produce a duplicate. The tree is bound to
                // the collection, so it is changed on the GUI thread.
                if (!selectedRemoteNode.SubNodes.Contains(newNode))
                    GUICommons.Invoke(() => selectedRemoteNode.SubNodes.Add(newNode));

                // The input is cleared and the add-folder area hidden only after success. On
                // FileSystemElementException the error is shown and the typed name stays, so the
                // user can try again.
                NewFolderName = string.Empty;
                AddFolderVisible = Visibility.Collapsed;
            }
            catch (FileSystemElementException ex)
            {
                MessageBoxHelper.ShowError(ex);
            }
        }
        #endregion
    }
}
