/*
 * Abstract WPF viewmodel base for browsing remote folders in a data workspace. On first open it
 * takes facades from the injected service facade, builds the command set, the node helper and the
 * root folder, and starts a background server refresh of the root listing. On each open it opens
 * the root on the GUI thread. Each folder change goes through NodesHelper, whose change handler
 * rebuilds Items from GetCurrentNodeContent and attaches file descriptors. Selection changes queue
 * work on fileDescCreationThread that rebuilds the group descriptor the commands read, and command
 * handlers then update nodes and Items in place or refresh. Inject must run before OnFirstOpen,
 * and OnOpen before Items is first set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem.Exceptions;
using IBardCoreStructure.FunctionalSubsystems.Exceptions;
using IBardCoreStructure.HighLevelLogic;
using iBardWpfClient.Common.Commands;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Models.Avatar;
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items.Tree;
using iBardWpfClient.Views.Items.Parts;
using Unity;
using ServiceClientCommon;
using Themes.ViewModels.Tree;
using Utils;
using Utils.Threading;
using WpfUtil.Helpers;
using WpfUtil.Interactiviti;
using IBardCoreStructure.HighLevelLogic.GUI;

namespace iBardWpfClient.ViewModels.Workspaces.Data
{
    #region DataInIBardVMBase

    /// <summary>
    /// Represents base viewmodel for Data in iBard workspace.
    /// </summary>
    public abstract class DataInIBardBaseVM : BusyViewModel
    {
        /// <summary>
        /// Derived views report which kind of data view they are; nothing in this base reads it.
        /// </summary>
        public abstract DataViewType ViewType { get; }

        /// <summary>
        /// Gets contents of the currently opened node.
        /// </summary>
        protected abstract IList GetCurrentNodeContent();

        /// <summary>
        /// Sets the root folder.
        /// </summary>
        public abstract void SetRootFolder();

        #region remote node info

        /// <summary>
        /// Provides info about remote node.
        /// </summary>
        public class RemoteNodeInfo
        {
            /// <summary>
            /// The descriptor may be null here; CreateDescriptors assigns one later when it finds
            /// the matching file system element in the opened folder.
            /// </summary>
            public RemoteNodeInfo(ITreeNode remoteNode, RemoteFileDescriptor descriptor)
            {
                TreeNode = remoteNode;
                Descriptor = descriptor;
            }

            /// <summary>
            /// Gets or sets a remote node.
            /// </summary>
            public ITreeNode TreeNode { get; set; }

            /// <summary>
            /// Descriptor of remote node.
            /// </summary>
            public RemoteFileDescriptor Descriptor { get; set; }
        }

        /// <summary>
        /// Information about RemoteNode with sharing features.
        /// </summary>
        public class SharedWithMeRemoteNodeInfo : RemoteNodeInfo
        {
            /// <summary>
            /// User avatar - share sender.
            /// </summary>
            public BitmapImage SharedByAvatar { get; set; }

            /// <summary>
            /// Email of user - owner.
            /// </summary>
            public string Email { get; set; }

            /// <summary>
            /// Starts with no descriptor, like every shared variant; CreateDescriptors fills it in
            /// if a matching element exists.
            /// </summary>
            public SharedWithMeRemoteNodeInfo(ITreeNode remoteNode, BitmapImage sharedByAvatar, string email) : base(remoteNode, null)
            {
                SharedByAvatar = sharedByAvatar;
                Email = email;
            }
        }

        /// <summary>
        /// Information about RemoteNode with sharing features
        /// </summary>
        public class SharedByMeRemoteNodeInfo : RemoteNodeInfo
        {
            /// <summary>
            /// Dictionary with Email of share receiver and avatars of particular users.
            /// </summary>
            public Dictionary<string, BitmapImage> SharedToAvatars { get; set; }

            /// <summary>
            /// Also passes a null descriptor to the base, so the group descriptor can only include
            /// it after CreateDescriptors has matched it.
            /// </summary>
            public SharedByMeRemoteNodeInfo(ITreeNode remoteNode,  Dictionary<string, BitmapImage> sharedToAvatars)
                : base(remoteNode, null)
            {
                SharedToAvatars = sharedToAvatars;
            }
        }

        #endregion

        private bool _showSubHeader;
        private bool _showSize;
        private bool _showSync;
        private string _textToSearch;
        private bool _selectAllProp;
        /// <summary>
        /// _sortBySize and _sortByName are kept mutually exclusive by their setters: setting either
        /// one clears the other.
        /// </summary>
        private bool _sortBySize;
        private bool _sortByName;

        private RelayCommand _goToRootFolderCommand;
        private RelayCommand<RemoteNode> _openFolderCommand;
        private RelayCommand _openPreviousFolderCommand;
        private DelegateCommand<object> _refreshCommand;
        private RelayCommand<bool> _selecAllCommand;
        private RelayCommand<string> _searchCommand;
        /// <summary>
        /// Replaced on every folder change; the Items setter moves the selection subscription from
        /// the old view to the new one.
        /// </summary>
        private MultiSelectCollectionView<RemoteNodeInfo> _items;
        /// <summary>
        /// Remote paths of the current selection, rebuilt on the descriptor thread and again after
        /// a rename.
        /// </summary>
        private List<IBardVisualRemotePath> _selectedPaths;

        /// <summary>
        /// Unity calls this after construction because of InjectionMethod; OnFirstOpen reads
        /// serviceFacade, so this must have run first. userQueriesFacade is not set here but in
        /// OnFirstOpen.
        /// </summary>
        [InjectionMethod]
        public void Inject(IServiceFacade facade)
        {
            serviceFacade = facade;
            userActionsFacade = serviceFacade.UserActionsFacade;
        }

        protected IServiceFacade serviceFacade;
        protected IUserActionsFacade userActionsFacade;
        protected IUserQueriesFacade userQueriesFacade;
        protected ITaskManagementFacade tasksFacade;
        /// <summary>
        /// Created in OnFirstOpen and null before then, so Commands and RaiseCanExecuteChanged need
        /// the first open to have happened.
        /// </summary>
        protected RemoteFileCommands cmds;
        /// <summary>
        /// Descriptor of the opened folder itself, passed as the parent to every group descriptor;
        /// rebuilt for the root in OnFirstOpen, after non-delete commands, and at the end of
        /// CreateDescriptors.
        /// </summary>
        private RemoteFileDescriptor _parentDesc;

        /// <summary>
        /// Group descriptor for the current selection, replaced rather than mutated each time the
        /// selection or folder state changes.
        /// </summary>
        protected RemoteFileGroupDescriptor fileDescriptor;
        /// <summary>
        /// Created in OnOpen and disposed in OnClose; SelectedItemsCollectionChanged hands it the
        /// descriptor rebuild work.
        /// </summary>
        protected OneTaskThread fileDescCreationThread;

        /// <summary>
        /// Contains commands concerning remote files.
        /// </summary>
        public RemoteFileCommands Commands { get { return cmds; } }

        /// <summary>
        /// Root folder - top parent of all.
        /// </summary>
        protected RemoteNode rootFolder;

        /// <summary>
        /// Built in OnFirstOpen over an avatars cache tied to the user actions facade; Refresh
        /// refreshes its cache before reloading the folder.
        /// </summary>
        protected AvatarsProvider avatarsProvider;

        #region commands

        /// <summary>
        /// Search relay command.
        /// </summary>
        public RelayCommand<string> SearchCommand
        {
            get
            {
                // Stores the text and adds a predicate to the view's Filter keeping items whose
                // node name contains it. The predicate reads _textToSearch when evaluated, so it
                // always compares against the latest text.
                return LazyInit(ref _searchCommand, () => new RelayCommand<string>(text =>
                                                                                   {
                                                                                       _textToSearch = text;
                                                                                       Items.Filter += item =>
                                                                               {
                                                                                   ITreeNode node = ((RemoteNodeInfo)item).TreeNode;
                                                                                   CultureInfo culture = CultureInfo.CurrentCulture;

                                                                                   // Culture-aware, case-insensitive containment:
                                                                                   // searching "rep" keeps "Report.docx" because
                                                                                   // IndexOf returns 0, not -1. An empty search text
                                                                                   // matches at index 0, so every item is kept.
                                                                                   return !(culture.CompareInfo.IndexOf(node.Name, _textToSearch, CompareOptions.IgnoreCase) == -1);
                                                                               };
                                                                                       // Notifies bindings so they re-read the filtered
                                                                                       // view.
                                                                                       RaisePropertyChanged(() => Items);
                                                                                   }));
            }
        }

        /// <summary>
        /// Go to parent folder command.
        /// </summary>
        public ICommand GoToRootFolderCommand { get { return LazyInit(ref _goToRootFolderCommand, () => new RelayCommand(() =>
                                                                                           {
                                                                                               // OpenFolder ignores a null or non-directory root;
                                                                                               // the sub header is set to shown either way.
                                                                                               OpenFolder(rootFolder);
                                                                                               ShowSubHeader = true;
                                                                                           }));
        }
        }

        /// <summary>
        /// Open folder.
        /// </summary>
        public RelayCommand<RemoteNode> OpenFolderCommand { get { return LazyInit(ref _openFolderCommand, () => new RelayCommand<RemoteNode>(OpenFolder)); } }

        /// <summary>
        /// Gets the command triggering opening previous folder.
        /// </summary>
        public ICommand OpenPreviousFolderCommand 
        {
            get
            {
                // CanExecute needs an opened folder with a parent, so the command is disabled at
                // the top level; the parent is cast to RemoteNode before opening.
                return LazyInit(ref _openPreviousFolderCommand, () => new RelayCommand(() => OpenFolder((RemoteNode)OpenedFolder.Parent),
                    () => OpenedFolder != null && OpenedFolder.Parent != null));
            }        
        }

        /// <summary>
        /// Gets the command to refresh active view
        /// </summary>
        public DelegateCommand<object> RefreshCommand
        {
            get
            {
                // The parameter is ignored; each execution calls Refresh, which returns early when
                // no folder is open.
                return LazyInit(ref _refreshCommand, () => new DelegateCommand<object>(p => Refresh()));
            }
        }
        
        /// <summary>
        /// Gets the command to select all items in view
        /// </summary>
        public RelayCommand<bool> SelecAllCommand
        {
            get
            {
                // Only sets SelectAllProp to the passed flag; no items are selected in this
                // method.
                return LazyInit(ref _selecAllCommand, () => new RelayCommand<bool>((selected =>
                                                                                              SelectAllProp = selected)));
            }
        }

        /// <summary>
        /// Invalidates cached command.
        /// </summary>
        void RaiseCanExecuteChanged()
        {
            // Both raises go through GUICommons.Invoke because this is also reached from the
            // descriptor thread via SelectedItemsCollectionChanged and CreateFileGroupDescriptor.
            GUICommons.Invoke(() =>
            {
                cmds.RaiseCanExecuteChanged();
                RefreshCommand.RaiseCanExecuteChanged();
            });
        }

        /// <summary>
        /// Adds handler to every command executed.
        /// </summary>
        void AddExecutedHandlers()
        {
            // Each per-command handler reacts to one command's outcome, while the CommandExecuted
            // subscription at the end fires for any command. Called once from OnFirstOpen, so each
            // handler is attached once per instance.
            cmds[RemoteFileCommandTag.DisableBackup].Executed += DisableBackupOnExecuted;
            cmds[RemoteFileCommandTag.Delete].Executed += DeleteCommadOnExecuted;
            cmds[RemoteFileCommandTag.Rename].Executed += RenameOnExecuted;
            cmds[RemoteFileCommandTag.AddFolder].Executed += AddFolderOnExecuted;
            cmds[RemoteFileCommandTag.Download].Executed += DownloadOnExecuted;
            cmds[RemoteFileCommandTag.UploadFile].Executed += UploadFileExecuted;
            cmds[RemoteFileCommandTag.RecoverToSpecifiedLocation].Executed += RecoverToSpecifiedLocalizationOnExecuted;
            cmds.CommandExecuted += CmdsOnCommandExecuted;
        }

        void CmdsOnCommandExecuted(object sender, RemoteFileCommands.CommandExecutedEventArgs args)
        {
            // For every command except Delete, the opened folder's descriptor and the group
            // descriptor are rebuilt so later commands see the state after this execution.
            if(args.Command is DeleteCommand)
                return;

            // Uses OpenedFolder, so a folder must be open; its descriptor becomes the parent in
            // the new group descriptor.
            _parentDesc = new RemoteFileDescriptor(userQueriesFacade, OpenedFolder.RemotePath);

            CreateFileGroupDescriptor();
        }

        void UploadFileExecuted(RemoteFileCommand sender, RemoteFileCommand.ExecutedEventArgs args)
        {
            // Outcome converts to a bool for success; a successful upload reloads the whole folder
            // so the new file appears.
            if(args.Outcome)
            {
                Refresh();
            }
        }

        void AddFolderOnExecuted(RemoteFileCommand sender, RemoteFileCommand.ExecutedEventArgs args)
        {
            if(args.Outcome)
            {
                // Outcome.State carries the new folder's name, which is joined onto the opened
                // folder's path.
                IBardVisualRemotePath folderPath = OpenedFolder.RemotePath.Combine((string)args.Outcome.State);
                ITreeNode node = new RemoteNode(NodesHelper, OpenedFolder, folderPath,
                                                true, null);

                // The Contains check, using whatever equality RemoteNode defines, keeps a node the
                // folder already holds from being added twice.
                if(!OpenedFolder.SubNodes.Contains(node))
                {
                    // The sub node list and the bound view are changed through GUICommons.Invoke
                    // so the UI-bound collections are touched on the GUI thread.
                    GUICommons.Invoke(() =>
                                      {
                                          OpenedFolder.SubNodes.Add(node);
                                          // The descriptor is built at once from a fresh file
                                          // system handle for the new path, so the new row takes
                                          // part in group descriptors without waiting for
                                          // CreateDescriptors.
                                          var newItem = new RemoteNodeInfo(node,
                                                                          new RemoteFileDescriptor(userQueriesFacade,
                                                                                                   folderPath,
                                                                                                   userQueriesFacade.
                                                                                                       ObtainFileSystemHandle(
                                                                                                           folderPath).
                                                                                                       GetElement()));
                                          // AddNewItem followed by CommitNew adds the row through
                                          // the editable view in one add transaction.
                                          Items.AddNewItem(newItem);
                                          Items.CommitNew();
                                      });
                }
            }
            else
            {
                // Passes null, so HandleFileNotFound logs nothing for a failed outcome.
                HandleFileNotFound(null);
            }
        }

        void DownloadOnExecuted(RemoteFileCommand sender, RemoteFileCommand.ExecutedEventArgs args)
        {
            // A successful download leaves the listing unchanged, so only failure is handled.
            if(!args.Outcome)
            {
                HandleFileNotFound(null);
                return;
            }
        }

        void RecoverToSpecifiedLocalizationOnExecuted(RemoteFileCommand sender, RemoteFileCommand.ExecutedEventArgs args)
        {
            // As with download, success needs no change to the listing.
            if(!args.Outcome)
            {
                HandleFileNotFound(null);
                return;
            }
        }

        void DisableBackupOnExecuted(RemoteFileCommand sender, RemoteFileCommand.ExecutedEventArgs args)
        {
            if(args.Outcome)
            {
                // EditItem and CommitEdit wrap the change so the view re-evaluates that row; the
                // handler acts on the first selected item only.
                RemoteNodeInfo remoteNode = GetFirstSelectedInfo();
                Items.EditItem(remoteNode);

                // Marks the node unsynchronized so the row reflects the disabled backup without a
                // reload.
                if(remoteNode != null)
                    ((RemoteNode)remoteNode.TreeNode).IsSynchronized = false;

                Items.CommitEdit();
            }
            else
            {
                HandleFileNotFound(null);
            }
        }

        void RenameOnExecuted(RemoteFileCommand sender, RemoteFileCommand.ExecutedEventArgs args)
        {
            if(args.Outcome)
            {
                // Outcome.State holds the new name applied to the first selected node.
                RemoteNodeInfo info = GetFirstSelectedInfo();
                Items.EditItem(info);
                if(info != null)
                    ((RemoteNode)info.TreeNode).Rename((string)args.Outcome.State);
                Items.CommitEdit();

                // Rebuilt because the renamed node's remote path has changed.
                SelectedPaths = Items.SelectedItems.Select(item=> item.TreeNode.RemotePath).ToList();
            }
            else
            {
                HandleFileNotFound(null);
            }
        }

        void DeleteCommadOnExecuted(RemoteFileCommand sender, RemoteFileCommand.ExecutedEventArgs args)
        {
            if(args.Outcome)
            {
                // Iterating from the end keeps the remaining indices valid if removing an item
                // also drops it from this selection list.
                IList<RemoteNodeInfo> items = Items.SelectedItems;
                GUICommons.Invoke(() =>
                                  {
                                      for (int i = items.Count - 1; i >= 0; i--)
                                      {
                                          // The sub node is found by remote path; selected items
                                          // with no matching sub node stay in the view.
                                          ITreeNode itemToRemove =
                                              OpenedFolder.SubNodes.FirstOrDefault(
                                                  a => a.RemotePath == items[i].TreeNode.RemotePath);
                                          if(itemToRemove != null)
                                          {
                                              (itemToRemove as RemoteNode).Remove();
                                              Items.Remove(items[i]);
                                          }
                                      }
                                      // After the local removals, Refresh reloads the folder so
                                      // the view matches the remote side.
                                      Refresh();
                                  });
            }
            else
            {
                HandleFileNotFound(null);
            }
        }

        #endregion

        #region property

        /// <summary>
        /// It contains children of opened folder.
        /// </summary>
        public MultiSelectCollectionView<RemoteNodeInfo> Items
        {
            get { return _items; }
            protected set
            {
                // Unsubscribes from the old view's selection before swapping, so a discarded
                // view's selection changes no longer queue descriptor work.
                if((_items != null) && (_items.SelectedItems != null))
                    _items.SelectedItems.CollectionChanged -= SelectedItemsCollectionChanged;

                _items = value;
                _items.SelectedItems.CollectionChanged += SelectedItemsCollectionChanged;
                // Invoked once with Reset straight away so descriptors and SelectedPaths match the
                // new view's selection; this uses fileDescCreationThread, which exists only after
                // OnOpen.
                SelectedItemsCollectionChanged(_items.SelectedItems, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

                RaisePropertyChanged(() => Items);
            }
        }

        /// <summary>
        /// Gets or sets show sub header(navigation row) on top of grid.
        /// </summary>
        public bool ShowSubHeader
        {
            get { return _showSubHeader; }
            set
            {
                // MvvmLight's Set assigns the field and raises PropertyChanged only when the value
                // actually changes.
                Set(() => ShowSubHeader, ref _showSubHeader, value);
            }
        }

        /// <summary>
        /// Gets or sets show size of remote files/folders.
        /// </summary>
        public bool ShowSize
        {
            get { return _showSize; }
            set
            {
                Set(() => ShowSize, ref _showSize, value);
            }
        }

        /// <summary>
        /// Gets or sets show sync of remote files/folders.
        /// </summary>
        public bool ShowSync
        {
            get { return _showSync; }
            set
            {
                Set(() => ShowSync, ref _showSync, value);
            }
        }

        /// <summary>
        /// Gets or sets sort items by name.
        /// </summary>
        public bool SortByName
        {
            get { return _sortByName; }
            set
            {
                // The size flag is cleared first whatever the value, so at most one sort flag is
                // true. With Items null nothing more happens and _sortByName keeps its old value.
                _sortBySize = false;
                RaisePropertyChanged(() => SortBySize);

                if(Items != null)
                {
                    // true installs a NameSorter; false sets no custom sort.
                    Items.CustomSort = value ? new NameSorter() : null;
                    Set(() => SortByName, ref _sortByName, value);                    
                }
            }
        }

        /// <summary>
        /// Gets or sets sort items by size.
        /// </summary>
        public bool SortBySize
        {
            get { return _sortBySize; }
            set
            {
                // Mirror of SortByName: the name flag is cleared first, and the flag and sorter
                // change only when Items exists.
                _sortByName = false;
                RaisePropertyChanged(() => SortByName);

                if(Items != null)
                {
                    Items.CustomSort = value ? new SizeSorter() : null;
                    Set(() => SortBySize, ref _sortBySize, value);

                }
            }
        }

        /// <summary>
        ///  Raised depending on opened folder sub nodes count.
        /// </summary>
        public bool CanSelectAll { get { return OpenedFolder != null && OpenedFolder.SubNodes.Count>1;; } }


        /// <summary>
        /// Node's helper.
        /// </summary>
        public ITreeIBardTreePathHelper NodesHelper { get; private set; }

        /// <summary>
        /// Selected paths.
        /// </summary>
        public List<IBardVisualRemotePath> SelectedPaths
        {
            get { return _selectedPaths; }
            // Only set internally, by the descriptor thread and the rename handler.
            private set { Set(() => SelectedPaths, ref _selectedPaths, value);}
        }

        /// <summary>
        /// Select all items from contents.
        /// </summary>
        public bool SelectAllProp
        {
            get { return _selectAllProp; }
            set { Set(() => SelectAllProp, ref _selectAllProp, value);}
        }

        #endregion

        #region base methods

        /// <summary>
        /// Runs once before the first open; the order matters. Facades come first because the
        /// avatars provider, commands and nodes helper are built from them. The helper's event is
        /// hooked before any folder opens, and SetRootFolder must set rootFolder because the next
        /// lines and OnOpen use it.
        /// </summary>
        protected override void OnFirstOpen()
        {
            userActionsFacade = serviceFacade.UserActionsFacade;
            userQueriesFacade = serviceFacade.UserQueriesFacade;
            avatarsProvider = new AvatarsProvider(new AvatarsCache(userActionsFacade));

            tasksFacade = serviceFacade.TaskManagementFacade;
            IGuiProvider guiProvider = ModelContainer.Resolve<IGuiProvider>();
            // The last argument returns the fileDescriptor field at each call, so replacing the
            // field changes what the commands act on without re-creating them.
            cmds = new RemoteFileCommands(tasksFacade, serviceFacade.SynchronizationDatabase,
                userActionsFacade, userQueriesFacade,guiProvider, obj => fileDescriptor);

            NodesHelper = new RemoteNodesStandardTreeHelper(serviceFacade.UserQueriesFacade);
            // Subscribed before any folder is opened so the first OpenFolder in OnOpen fills
            // Items.
            NodesHelper.CurrentlyOpendNodeChanged += NodesHelperCurrentlyOpendNodeChanged;

            SetRootFolder();
            // Starts a background server refresh of the root listing and does not wait for it.
            RefreshCFSRootsInfo(rootFolder);

            AddExecutedHandlers();

            // Initial parent descriptor for the root, used until a folder change or a command
            // rebuilds it.
            _parentDesc = new RemoteFileDescriptor(userQueriesFacade, rootFolder.RemotePath);
        }

        /// <summary>
        /// Performs operations before Open() operation.
        /// </summary>
        protected override void OnOpen()
        {
            // A new descriptor thread on each open, since OnClose disposes the previous one.
            fileDescCreationThread = new OneTaskThread("FileDesc Creation Thread");

            // Runs on the GUI thread. SortByName is set after OpenFolder because the folder-change
            // handling in OpenedFolderOnChanged clears both sort flags.
            GUICommons.Invoke(() =>
                              {
                                  ShowSize = true;
                                  OpenFolder(rootFolder);
                                  RaiseCanExecuteChanged();
                                  ShowSubHeader = true;
                                  SortByName = true;
                              });
        }

        /// <summary>
        /// Releases resources used while the view was open.
        /// </summary>
        protected override void OnClose()
        {
            // The null checks cover a close before the corresponding open or first open.
            if(fileDescCreationThread != null)
                fileDescCreationThread.Dispose();

            if(NodesHelper != null)
                NodesHelper.OnClosed();
        }

        #endregion

        /// <summary>
        /// Gets opened folder.
        /// </summary>
        public RemoteNode OpenedFolder
        {
            // Stored in NodesHelper, so reading it before OnFirstOpen creates the helper throws
            // NullReferenceException.
            get { return (RemoteNode)NodesHelper.CurrentlyOpendNode; }
            set
            {
                // The assignment goes through NodesHelper, whose CurrentlyOpendNodeChanged handler
                // below rebuilds Items.
                NodesHelper.CurrentlyOpendNode = value;
            }
        }

        /// <summary>
        /// Opens new remote folder.
        /// </summary>
        /// <param name="node">Remote node.</param>
        public void OpenFolder(RemoteNode node)
        {
            // Null and non-directory nodes are ignored. The sub header is hidden for a folder with
            // a parent and shown for a top-level one: opening rootFolder shows it, opening one of
            // its children hides it.
            if(node != null && node.IsDirectory)
            {
                ShowSubHeader = false;
                OpenedFolder = node;
                if(OpenedFolder.Parent == null)
                {
                    ShowSubHeader = true;
                }
            }
        }

        /// <summary>
        /// Only resets SelectAllProp to false; Items.SelectedItems is not touched here.
        /// </summary>
        public void ClearSelectedItems()
        {
            SelectAllProp = false;
        }

        /// <summary>
        /// Refreshes information about CFS tree nodes.
        /// </summary>
        protected void RefreshCFSRootsInfo(RemoteNode rootNode)
        {
            // The work runs on a BackgroundWorker thread and the method returns immediately;
            // IsPrepared is cleared inside the worker, not before the call returns.
            BackgroundWorker refresher = new BackgroundWorker();
            refresher.DoWork += (param0, param1) =>
                {
                    //not used during refresh and later
                    rootNode.IsPrepared = false;

                    try
                    {
                        //forces cfs to refresh download server listings
                        using (IFileSystemHandle fileSystemHandle = userQueriesFacade.ObtainFileSystemHandle(rootNode.RemotePath))
                        {
                            // Only directories have their contents requested, with
                            // AlwaysRefreshFromServer; the returned contents are discarded and any
                            // exception is only logged.
                            if (fileSystemHandle.GetElement() is IDirectory)
                            {
                                fileSystemHandle.GetContents(RefreshPriority.AlwaysRefreshFromServer);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        //error - nothing to do
                        Logger.WriteException(ex);
                    }
                };

            refresher.RunWorkerAsync();

        }

        void Refresh()
        {
            // Nothing to refresh before a folder is opened.
            if (OpenedFolder == null)
                return;

            // The opened folder is captured at the start of the work, so a folder change during
            // the operation does not redirect this refresh.
            PerformBackgroundBusyOperation(()=> 
                                          {
                                              RemoteNode openedFolder = OpenedFolder;

                                              try
                                              {
                                                  avatarsProvider.RefreshCache();
                                                  openedFolder.Refresh();
                                                  // The refreshed folder is assigned back through
                                                  // OpenedFolder, the same path as opening a folder.
                                                  OpenedFolder = openedFolder;
                                              }
                                              catch(FileSystemElementNotFoundException ex)
                                              {
                                                  // Only a missing element is caught here; it is
                                                  // logged.
                                                  HandleFileNotFound(ex);
                                              }
                                          });
        } 

        void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only queues work on the descriptor thread; sender and e are ignored, and the work
            // reads the selection as it is when it runs.
            fileDescCreationThread.NextTask = () =>
                                              {
                                                  CreateFileGroupDescriptor();
                                                  SelectedPaths =
                                                      Items.SelectedItems.Select(item => item.TreeNode.RemotePath)
                                                          .ToList();
                                                  RaiseCanExecuteChanged();
                                              };
        }

        /// <summary>
        /// Raised upon changing opened folder.
        /// </summary>
        void NodesHelperCurrentlyOpendNodeChanged(object sender, EventArgs e)
        {
            // Raised on the GUI thread for every folder opened: by OpenedFolder and by the breadcrumb.
            OpenedFolderOnChanged();
            // OpenedFolderOnChanged runs first on the calling thread to reset headers and sorting.
            // Items is then assigned before CreateDescriptors because descriptors are attached to
            // the items of that view.
            PerformBackgroundBusyOperation(()=>
            {
                Items = new MultiSelectCollectionView<RemoteNodeInfo>(GetCurrentNodeContent());
                CreateDescriptors();
            });
        }

        void CreateFileGroupDescriptor()
        {
            if (OpenedFolder == null)
                return;
            // Any InvalidOperationException from enumerating a selection that is changing leaves
            // fileDescriptor at its previous value.
            try
            {
                // With no selection, the group holds only the folder descriptor. Otherwise every
                // selected descriptor goes in the list and the first one is passed separately:
                // selecting A and B gives the list [A, B] and A.
                if(!Items.SelectedItems.Any())
                {
                    fileDescriptor = new RemoteFileGroupDescriptor(_parentDesc, null,null);
                }
                else
                {
                    RemoteFileDescriptor parent = Items.SelectedItems.FirstOrDefault().Descriptor;
                    var siblings = Items.SelectedItems.Select(item => item.Descriptor).ToList();

                    fileDescriptor = new RemoteFileGroupDescriptor(_parentDesc, siblings, parent);
                }
            }
            catch(FileSystemElementNotFoundException ex)
            {
                HandleFileNotFound(ex);
            }
            catch(CannotRetrieveFolderDataException ex)
            {
                HandleFileNotFound(ex);
            }
            catch(InvalidOperationException)
            {
                // collection was modified - cancel operation
            }
            // Command states are raised even after a caught failure, so they follow whichever
            // descriptor is current.
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// For each item, looks for its element by DatabaseId among OpenedFolder.Elements, then by
        /// path among the folder's view children. Items with no match keep their current
        /// descriptor.
        /// </summary>
        void CreateDescriptors()
        {
            IEnumerable<IFileSystemElement> elements = Enumerable.Empty<IFileSystemElement>();

            // GetItemsCount is re-evaluated on every pass and retries while the collection is
            // being modified.
            for (int i = 0; i < GetItemsCount(); i++)
            {
                var nodeInfo = (RemoteNodeInfo)Items.GetItemAt(i);

                IFileSystemElement element = OpenedFolder.Elements.FirstOrDefault(
                    item => item.DatabaseId == nodeInfo.TreeNode.DatabaseId);

                if (element == null)
                {
                    // elements stays empty until the first miss, so GetViewChildren runs on that
                    // miss and is run again only if it found nothing.
                    IList<IFileSystemElement> temp = elements as IList<IFileSystemElement> ?? elements.ToList();

                    if (!temp.Any())
                    {
                        List<IDirectory> foldersTemp;
                        List<IFile> filesTemp;
                        NodesHelper.GetViewChildren(OpenedFolder.RemotePath, out foldersTemp, out filesTemp);

                        if (foldersTemp != null)
                            elements = temp.Concat(foldersTemp);

                        if (filesTemp != null)
                            elements = elements.Concat(filesTemp);
                    }

                    // Path match: the opened folder's path combined with the element's name must
                    // equal the node's remote path.
                    element = elements.FirstOrDefault(item => OpenedFolder.RemotePath.Combine(item.Name) == nodeInfo.TreeNode.RemotePath);
                }

                if(element != null)
                    nodeInfo.Descriptor = new RemoteFileDescriptor(userQueriesFacade, nodeInfo.TreeNode.RemotePath, element);  

            }
            // Rebuilt after the loop so the parent descriptor describes the folder now open.
            _parentDesc = new RemoteFileDescriptor(userQueriesFacade, OpenedFolder.RemotePath);
        }

        /// <summary>
        /// Gets count of view items collection.
        /// </summary>
        /// <returns>Count.</returns>
        int GetItemsCount()
        {
            // Up to 5 tries, 500 ms apart, so at most about 2.5 s of waiting; returning 0 ends the
            // CreateDescriptors loop without attaching descriptors.
            const int MAX_COUNT = 5;
            int maxTries = MAX_COUNT;

            while(maxTries > 0)
            {
                try
                {
                    return Items.Count;
                }
                catch(InvalidOperationException)
                {
                    // collection was modified - sleep and try again
                    Thread.Sleep(500);
                    --maxTries;
                }
            }
            // Not managed to obtain 
            return 0;
        }

        /// <summary>
        /// Only logs, and does nothing for the null that the command handlers pass on failure.
        /// </summary>
        void HandleFileNotFound(Exception ex)
        {
            if(ex != null)
                Logger.WriteException(ex);
        }

        /// <summary>
        /// Gets first selected info.
        /// </summary>
        /// <returns>First selected info.</returns>
        RemoteNodeInfo GetFirstSelectedInfo()
        {
            // Returns null when nothing is selected; the disable-backup and rename handlers check
            // for that before touching the node.
            return Items.SelectedItems.FirstOrDefault();
        }

        //OpenedFolder set traps    
        void OpenedFolderOnChanged()
        {
            // Hides the sub header for each folder change; OpenFolder shows it again for a
            // top-level folder.
            ShowSubHeader = false;
            // Assigns SortBySize false, then SortByName false; each setter clears the other flag,
            // so both end false and CustomSort is cleared when Items exists.
            SortByName = SortBySize = false;
            // Both notifications are raised because CanSelectAll depends on the new folder's sub
            // node count.
            RaisePropertyChanged(() => OpenedFolder);
            RaisePropertyChanged(()=>CanSelectAll);
        }     
    }
    #endregion
}
