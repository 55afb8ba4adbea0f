/*
 * Backs the files-backup view: OnOpen builds a tree of Desktop, Documents and a My Computer node
 * with one child per ready drive, adds synchronization roots as black roots and preloads their
 * ancestor folders. The user's selected roots in the shared TreeModel then drive the commands:
 * backup or copy opens a remote content window, or redirects to the network backup wizard when any
 * root lies on a network drive. When that window ends with OK, the main window is shown and the
 * chosen action runs on a pool thread. OnClose disposes the nodes and replaces _treeContext, so
 * Inject must run before both OnOpen and OnClose.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCommon.Paths;
using IBardCommon.Paths.LocalPaths;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardRemoteActions.SourceAccess.MountedDriveConnections;
using iBardWpfClient.Common.Helpers;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.Models.Tree;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.Items.Tree;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.Windows;
using iBardWpfClient.ViewModels.Wizards.NetworkBackupVM;
using iBardWpfClient.Views.Helpers;
using Unity;
using ServiceClientCommon;
using Themes.ViewModels.Tree;
using IBardCoreStructure.FunctionalSubsystems.WorkingCopies;
using Utils;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;

namespace iBardWpfClient.ViewModels.Wizards.FilesBackupVMs
{
	public class FilesBackupVM : BaseViewModel
	{
		/// <summary>
		/// Hands the user-queries facade to the current tree context; ClearCashedData repeats this
		/// for each replacement context.
		/// </summary>
		[InjectionMethod]
		public void Inject(IServiceFacade serviceFacade, RemoteActionsService remoteActionsService)
		{
			_serviceFacade = serviceFacade;
			_remoteActionsService = remoteActionsService;
			_treeContext.UserQueriesFacade = _serviceFacade.UserQueriesFacade;
		}

		#region Info bindings
		public ObservableCollection<ITreeNode> TreeItems { get; set; }
		#endregion

		#region OpenWizardCommand
		public ICommand OpenWizardCommand
		{
			get
			{
				return LazyInit(ref _openWizardCommand, () => new RelayCommand(() =>
				{
					var vm = VMContainer.Resolve<FilesBackupWizardVM>();
					vm.OpenDialog();
				}));
			}
		}
		private ICommand _openWizardCommand;
		#endregion

		#region BackupToIBardCommand
		public ICommand BackupToIBardCommand
		{
			get
			{
				return LazyInit(ref _backupToIBardCommand, () =>
					CreateOpenRemoteContentCommand(RemoteContentAction.Backup));
			}
		}
		private ICommand _backupToIBardCommand;
		#endregion

		#region CopyToIBardCommand
		public ICommand CopyToIBardCommand
		{
			get
			{
				return LazyInit(ref _copyToIBardCommand, () =>
					CreateOpenRemoteContentCommand(RemoteContentAction.Copy));
			}
		}
		private ICommand _copyToIBardCommand;
		#endregion

		#region CancelCommand
		public ICommand CancelCommand
		{
			get
			{
				return LazyInit(ref _cancelCommand, () => new RelayCommand(
					 () =>
					 {
						 // Removes only green roots, so black synchronization roots added on open
						 // stay in the model.
						 var roots = _treeContext.TreeModel.GetRootFoldres(NodeColor.Green);
						 foreach (string root in roots)
						 {
							 _treeContext.TreeModel.RemoveGreenRoot(root);
						 }
					 }));
			}
		}
		#endregion
		private ICommand _cancelCommand;
		private IServiceFacade _serviceFacade;
		private RemoteActionsService _remoteActionsService;
		/// <summary>
		/// Replaced by ClearCashedData on close; nodes built on open hold the instance current at
		/// that time.
		/// </summary>
		private TreeContext _treeContext = new TreeContext() { TreeModel = new TreeModel() };

		#region IsFilesBackupEnabled etc.
		/// <summary>
		/// Reads the injected facade, so it needs Inject to have run.
		/// </summary>
		public bool IsFilesBackupEnabled { get { return _serviceFacade.AvailableFeatures.BackupAvailable; } }
		#endregion
		#region IsTwoWaySynchronizationEnabled
		public bool IsTwoWaySynchronizationEnabled { get; private set; }
		#endregion
		#region GetRoots
		public string[] GetRoots()
		{
			return _treeContext.TreeModel.GetRootFoldres();
		}
		#endregion
		#region SelectionChanged
		public void SelectionChanged()
		{
			var shouldBecomeSynchronized = GetRoots();
			// Enabled only for exactly one root that is an existing directory; one file root, or
			// two folders, gives false.
			IsTwoWaySynchronizationEnabled = shouldBecomeSynchronized.Length == 1 && Directory.Exists(shouldBecomeSynchronized[0]);
			RaisePropertyChanged(() => IsTwoWaySynchronizationEnabled);
		}
		#endregion
		#region OnOpen
		protected override void OnOpen()
		{
			// Nodes must exist before the black roots are added and their parents are filled, all
			// against the same context.
			BuildRootCollection();
			AddSynchronizationRootsToTree();
			FillRootNodeParentsIfNecessary();
		}
		#endregion
		#region OnClose
		protected override void OnClose()
		{
			ClearCashedData();
		}
		#endregion
		#region private methods
		private RelayCommand CreateOpenRemoteContentCommand(RemoteContentAction action)
		{
			return new RelayCommand(() =>
			{
				if (_treeContext.TreeModel.GetRootFoldres().Length == 0)
					return;
				foreach (string root in _treeContext.TreeModel.GetRootFoldres())
				{
					var rootPath = IBardLocalPath.Wrap(root);
					// The first root on a network drive aborts the whole command: no remote
					// content window opens, and the network wizard is opened later through the
					// dispatcher from a pool thread.
					if (new DriveInfo(rootPath.GetRoot().FullPath).DriveType == DriveType.Network)
					{
						MessageBoxHelper.ShowInfo(Language.Resource.NetworkBackupHasDedicatedWizard);
						ThreadPool.QueueUserWorkItem(_ => DispatcherExt.Invoke(new Action(() =>
						{
							var networkWizardVM = VMContainer.Resolve<NetworkBackupWizardVM>();
							networkWizardVM.OpenDialog();
						})));
						return;
					}
				}
				var rmVM = VMContainer.Resolve<RemoteContentWindowVM>();
				DisplayRemoteContentWindow(rmVM, action);
			});
		}



		/// <summary>
		/// For each black root, walks up its ancestors; each is wrapped in a temporary node,
		/// attached, loaded if needed, then detached. The walk stops at the first ancestor that
		/// needed no loading, e.g. for C:\Data\Sync it tries C:\Data, then C:.
		/// </summary>
		private void FillRootNodeParentsIfNecessary()
		{
			var treeModel = _treeContext.TreeModel;
			var rootsMissingChildren = treeModel.GetRootFoldres(NodeColor.Black);
			foreach (string root in rootsMissingChildren)
			{
				ISourceConnection sourceConnection = new MountedDriveConnection();
				foreach (string subpath in IteratePathUp(root))
				{
					// A bare drive element such as "C:" gets a separator appended so it wraps as
					// "C:\".
					var path = subpath.EndsWith(":") ? IBardLocalPath.Wrap(subpath + System.IO.Path.DirectorySeparatorChar) : IBardLocalPath.Wrap(subpath);
					var node = new BackupTreeNodeVM(null, _treeContext, path, sourceConnection);
					treeModel.Attach(node);
					bool proceedToParent = FillNodeIfNecessary(node);
					treeModel.Detach(node);
					if (!proceedToParent)
						break;
				}
			}
		}

		private static bool FillNodeIfNecessary(BackupTreeNodeVM node)
		{
			// Reading SubNodes is done only for its loading side effect; roots and content nodes
			// are skipped and end the upward walk.
			if (node.State == NodeState.NeedsChildren && !node.IsRoot && !node.IsContent)
			{
				_ = node.SubNodes;
				return true;
			}
			return false;
		}

		/// <summary>
		/// This method reads synchronization database for synchronization roots
		/// and adds them to black roots collection.
		/// </summary>
		private void AddSynchronizationRootsToTree()
		{
			ICollection<ISynchronizationRoot> syncRoots = _serviceFacade.SynchronizationDatabase.GetRootElements();
			foreach (ISynchronizationRoot syncRoot in syncRoots)
			{
				// Only mounted local paths are added; other kinds of synchronization roots are
				// ignored.
				if (syncRoot.LocalPath is MountedLocalPath)
				{
					var path = syncRoot.LocalPath.FullPath;
					_treeContext.TreeModel.AddRoot(path, NodeColor.Black);
				}
			}
		}

		/// <summary>
		/// Expects OnOpen to have set TreeItems; every node is cast to IDisposable, so a node
		/// without it throws InvalidCastException.
		/// </summary>
		private void ClearCashedData()
		{
			_treeContext.TreeModel.RemoveAllRoots();
			foreach (ITreeNode node in TreeItems)
			{
				((IDisposable)node).Dispose();
			}
			TreeItems.Clear();
			_treeContext = new TreeContext();
			_treeContext.TreeModel = new TreeModel();
			_treeContext.UserQueriesFacade = _serviceFacade.UserQueriesFacade;
		}

		/// <summary>
		/// Desktop and Documents are added only when the system returns a path; My Computer always
		/// comes last, and TreeItems is replaced with the new collection.
		/// </summary>
		private void BuildRootCollection()
		{
			var treeItmesList = new ObservableCollection<ITreeNode>();
			CreateAddToList(treeItmesList, Environment.SpecialFolder.Desktop);
			CreateAddToList(treeItmesList, Environment.SpecialFolder.Personal);
			var myComputerCollection = new ObservableCollection<SynchRootTreeNodeVM>();
			var myComputer = new BackupTreeNodeVM(null, _treeContext, null, new MountedDriveConnection(), Environment.SpecialFolder.MyComputer, myComputerCollection, Language.Resource.MyComputer);
			AddDriveNodes(myComputer, myComputerCollection);
			treeItmesList.Add(myComputer);
			TreeItems = treeItmesList;
		}

		private void AddDriveNodes(BackupTreeNodeVM myComputer, ObservableCollection<SynchRootTreeNodeVM> myComputerCollection)
		{
			DriveInfo[] drives = DriveInfo.GetDrives();
			// Not-ready drives are skipped; each drive node is built on the calling thread, but
			// always added to the collection through the dispatcher.
			ParameterizedThreadStart addVolumeAction = new ParameterizedThreadStart(di =>
			{
				var driveInfo = (DriveInfo)di;
				if (!driveInfo.IsReady)
					return;
				var name = $"{Language.Resource.Drive} {driveInfo.Name} ({driveInfo.VolumeLabel})";
				var rootNode = new BackupTreeNodeVM(myComputer, _treeContext, IBardLocalPath.Wrap(driveInfo.Name), new MountedDriveConnection(), name);
				// The drives found on pool threads are added on the UI thread, one at a time.
				DispatcherExt.Invoke(() =>
				{
					myComputerCollection.Add(rootNode);
					myComputer.RequestChangeState();
				});
			});
			foreach (var drive in drives)
			{
				switch (drive.DriveType)
				{
					// These drive types are handled on pool threads, so their nodes can arrive in
					// any order after the fixed ones, which are processed synchronously.
					case DriveType.Unknown:
					case DriveType.Removable:
					case DriveType.Network:
					case DriveType.CDRom:
						var closedDriveInfo = drive;
						ThreadPool.QueueUserWorkItem(_ => addVolumeAction(closedDriveInfo)); break;
					default:
						addVolumeAction(drive);
						break;
				}
			}
		}

		private void CreateAddToList(ObservableCollection<ITreeNode> nodesCollection, Environment.SpecialFolder specialFolderType)
		{
			string specialFolderPath = Environment.GetFolderPath(specialFolderType);
			if (string.IsNullOrEmpty(specialFolderPath))
				return;
			var dirInfo = new DirectoryInfo(specialFolderPath);
			var path = IBardLocalPath.Wrap(dirInfo.FullName);
			var treeNode =
				new BackupTreeNodeVM(null, _treeContext, path, new MountedDriveConnection(), specialFolderType);
			nodesCollection.Add(treeNode);
		}

		private void DisplayRemoteContentWindow(RemoteContentWindowVM rmVM, RemoteContentAction action)
		{
			rmVM.RemoteAction = action;
			rmVM.LocalPaths = _treeContext.TreeModel.GetRootFoldres();
			rmVM.OpenDialog();
			// Only an OK result continues; any other result leaves the selection untouched.
			if (rmVM.DialogResult == OkCancelDialogResult.OK)
			{
				HandleRemoteContentWindowOk(rmVM);
			}
		}

		private void HandleRemoteContentWindowOk(RemoteContentWindowVM remoteContentWndVM)
		{
			if (remoteContentWndVM == null)
				throw new ArgumentException("remoteContentWndVM");
			// Roots are captured before the main window opens, so the pool-thread work uses the
			// selection as it was at confirmation.
			string[] roots = _treeContext.TreeModel.GetRootFoldres();
			string selectedContentPath = remoteContentWndVM.SelectedPath;
			// An empty selected remote path ends silently without opening the main window.
			if (string.IsNullOrEmpty(selectedContentPath))
				return;
			var main = VMContainer.Resolve<MainWindowVM>();
			main.Open();
			main.SwitchToDefaultTab();
			ThreadPool.QueueUserWorkItem(_ =>
				{
					// Failures are logged and reported with a generic error message, and not
					// rethrown, since nothing on the pool thread would catch them.
					try
					{
						DoSelectedActionOnRoots(remoteContentWndVM, roots);
					}
					catch (Exception e)
					{
						Logger.WriteException(e);
						MessageBoxHelper.ShowUnknownError();
					}
				});
		}

		private void DoSelectedActionOnRoots(IRemoteActionInfo info, string[] roots)
		{
			bool isSynchronized = false;
			// Only a RemoteContentWindowVM carries a synchronize choice; any other
			// IRemoteActionInfo runs unsynchronized.
			if (info is RemoteContentWindowVM content)
			{
				isSynchronized = content.IsSynchronizeContent;
			}
			_remoteActionsService.DoAction(info, roots, _treeContext, isSynchronized);
		}

		private static IEnumerable<string> IteratePathUp(string path)
		{
			// Yields each ancestor prefix, nearest first, excluding the full path; "C:\Data\Sync"
			// yields "C:\Data" then "C:". A path with no separator yields nothing, and a trailing
			// separator makes the first item the path itself.
			var pathElements = path.Split(System.IO.Path.DirectorySeparatorChar);
			string joinString = System.IO.Path.DirectorySeparatorChar.ToString();
			for (int i = pathElements.Length - 2; i >= 0; i--)
			{
				yield return string.Join(joinString, pathElements, 0, i + 1);
			}
		}
		#endregion
	}
}
