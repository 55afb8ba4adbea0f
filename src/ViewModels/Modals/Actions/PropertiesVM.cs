/*
 * Backs a modal properties window for three kinds of items: a database backup task, one or more
 * file or folder synchronization roots, and a single remote file or folder. Each OpenDialog
 * overload fills the bindable properties from its source and ends by calling the base OpenDialog
 * that shows the window. For a set of roots, every shown value is aggregated: one shared value is
 * shown as is, differing values show a multi-value label, and file details are read through a
 * connection opened per root with its stored credentials. Inject must run before any OpenDialog,
 * since all of them read the service facade. OKCommand writes back only the two editable database
 * backup counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.CommandWpf;
using Language;
using ServiceClientCommon;
using Themes.ViewModels.Tree;
using Utils;
using iBardWpfClient.ViewModels.Items.Tree;
using iBardWpfClient.Common.Collections;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.Views.Helpers;
using IBardCommon;
using IBardCommon.Paths;
using IBardCommon.RemoteActions;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.FunctionalSubsystems.CredentialsStore;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.FunctionalSubsystems.WorkingCopies;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.RemoteCommunication;

namespace iBardWpfClient.ViewModels.Modals.Actions
{
	[MultipleVM]
	public class PropertiesVM : WindowViewModel
	{
		#region Construct

		/// <summary>
		/// True only after the database task overload runs; every other OpenDialog path sets it
		/// false.
		/// </summary>
		private bool _isEditable;

		private string _localPath;

		/// <summary>
		/// Wrapped form of _localPath, rebuilt by the LocalPath setter; the icon lookups read it,
		/// so LocalPath must be assigned before Icon.
		/// </summary>
		private IBardLocalPath _localPathObject;

		private string _remotePath;

		private string _rootLocalPath;

		private string _rootRemotePath;

		private long? _size;

		private string _creationDate;

		private string _modificationDate;

		private bool? _readOnly;

		private bool? _hidden;

		private string _schedule;

		private string _encryption;

		private bool? _hasSynchRoot;

		private string _coment;

		private string _type;

		private string _filter;

		private bool _forceVss;

		private string _userPassword;

		private string _login;

		private bool _useCredentials;

		private string _compressionText;

		private ICommand _okCommand;

		private ICommand _showOnMyComputerCommand;

		private TaskElementKinds _kind;

		private IBackupTask _backupTask;

		private IServiceFacade _serviceFacade;

		private IUserQueriesFacade _userQueriesFacade;

		private string _serverSQL;

		private string _database;

		/// <summary>
		/// Backup limit as loaded from the server details; OKCommand compares BackupLimit against
		/// it to decide whether an update call is needed.
		/// </summary>
		private int _backupLimitBase;

		private bool _isCompressed;

		/// <summary>
		/// Shown in place of a schedule or filter name when looking it up throws.
		/// </summary>
		private readonly string _exceptionDuringReadText = Resource.ExceptionDuringReadText;

		private bool _forceHashsum;

		private bool _showSynchronizationSettings;

		private IEnumerable<IScheduleDescriptor> _filesSchedules;

		private IEnumerable<FilterData> _filtersList;

		private ICollection<IRemoteDatabaseFileData> _sqlBackupFiles;

		private ISynchronizationDatabase _synchDatabase;

		/// <summary>
		/// Drops the task reference so a later OK cannot act on a closed dialog's task.
		/// </summary>
		protected override void OnClose()
		{
			_backupTask = null;
			base.OnClose();
		}

		/// <summary>
		/// Unity calls this after construction; it stores the facade and binds the details getter
		/// that the database overload calls.
		/// </summary>
		[Unity.InjectionMethod]
		public void Inject(IServiceFacade serviceFacade)
		{
			_serviceFacade = serviceFacade;
			_userQueriesFacade = serviceFacade.UserQueriesFacade;
			_synchDatabase = serviceFacade.SynchronizationDatabase;
			DatabaseBackupDetailsGetter = serviceFacade.UserQueriesFacade.GetDatabaseBackupDetails;
		}

		#endregion

		#region Open

		/// <summary>
		/// Only synchronization roots are handled; any other task type returns without opening
		/// anything. It calls the collection overload directly, so the VSS, hashsum and compression
		/// flags come only from the lines here.
		/// </summary>
		public void OpenDialog(IBackupTask task, IEnumerable<IScheduleDescriptor> filesSchedules, FilterDatasList filterDatas, IScheduleDescriptor currentSchedule, FilterData filterData)
		{
			var root = task as ISynchronizationRoot;
			if (root != null)
			{
				IsFileOrFolderBackup = true;
				ForceVSS = root.ForceVSS;
				ForceHashsum = root.ForceHashsum;
				IsCompressed = root.Compression;
				CurrentSchedule = currentSchedule;
				FilesSchedules = filesSchedules;
				CurrentFilter = filterData;
				FiltersList = filterDatas;
				ShowSynchronizationSettings = true;
				OpenDialog(new List<ISynchronizationRoot> {root});
			}
		}

		/// <summary>
		/// Dispatches on the runtime type and returns the same task it was given, so the caller can
		/// read it back after the modal closes. Roots are tested first, then database tasks;
		/// anything else throws.
		/// </summary>
		public IBackupTask OpenDialog(IBackupTask task)
		{
			var root = task as ISynchronizationRoot;
			if (root != null)
			{
				IsFileOrFolderBackup = true;
				OpenDialog(root);
				return root;					
			}
			var dbbTask = task as IDatabaseBackupTask;
			if (dbbTask != null)
			{
				IsDatabaseBackup = true;
				OpenDialog(dbbTask);
				return dbbTask;
			}

			throw new NotImplementedException("Task of this type not supported.");
		}

		/// <summary>
		/// Marks the dialog as a database backup and shows the schedule choices before delegating
		/// to the database overload.
		/// </summary>
		public IBackupTask OpenDialog(IBackupTask task, IEnumerable<IScheduleDescriptor> filesSchedules, IScheduleDescriptor currentSchedule)
		{
			IsDatabaseBackup = true;
			CurrentSchedule = currentSchedule;
			FilesSchedules = filesSchedules;
			var dbbTask = task as IDatabaseBackupTask;
			ShowSynchronizationSettings = true;
			OpenDialog(dbbTask);
			return task;
		}

		/// <summary>
		/// Credentials are assigned through their setters, each of which raises CredentialsChanged,
		/// hence the reset below. IsSMBBackupTask is set before the type check, so it is true even
		/// when this throws.
		/// </summary>
		public IBackupTask OpenDialog(IBackupTask task, string login, string password, bool usePassword, IEnumerable<IScheduleDescriptor> filesSchedules, FilterDatasList filterDatas, IScheduleDescriptor currentSchedule, FilterData filterData)
		{
			var root = task as ISynchronizationRoot;
			IsSMBBackupTask = true;
			if (root != null)
			{
				FilesSchedules = filesSchedules;
				CurrentFilter = filterData;
				FiltersList = filterDatas;
				ShowSynchronizationSettings = true;
				CurrentSchedule = currentSchedule;
				IsFileOrFolderBackup = true;
				Login = login;
				UserPassword = password;
				UseCredentials = usePassword;
				// The task's own credentials are no change of the user's.
				CredentialsChanged = false;
				OpenDialog(root);
				return root;
			}
			
			throw new NotImplementedException("Task of this type not supported.");
		}

		/// <summary>
		/// The one editable mode: DifferentialBackupsCount and BackupLimit can be changed and are
		/// saved by OKCommand. Server details are fetched by the task's server-side id through the
		/// getter bound in Inject.
		/// </summary>
		public void OpenDialog(IDatabaseBackupTask task)
		{
			_isEditable = true;
			IsCompressed = task.Compression;

			var details = DatabaseBackupDetailsGetter(task.BackupInfoIdOnServer.Value);

			// Only an Encrypted value of 1 maps to the Ibard type; any other number shows as not
			// encrypted.
			EncryptedText = CryptUtils.TranslateEncryptionType(task.Encrypted == 1 ? EncryptionType.Ibard : EncryptionType.None);
			CompressionText = TranslateCompressionType(task.Compression);
			_backupTask = task;
			Kind = TaskElementKinds.Database;
			HasSynchRoot = false;
			IsSynchronized = true;
			SqlServerName = task.Server;
			DatabaseName = task.DatabaseName;
			RemotePath = task.TargetRemotePath.FullPath;
			DifferentialBackupsCount = (int)task.MaxIncrementalBackupsAmount;
			BackupLimit = details.MaxBackupsNumber;
			// Snapshot for change detection in OKCommand.
			_backupLimitBase = BackupLimit;
			SQLBackupFiles = details.DatabaseBackupFiles;
			try
			{
				// SqlServerName is already set above, which this fallback needs. A schedule id of
				// 0 means the task has none of its own, so the schedule of the server's task is
				// used. Any failure in either lookup leaves the read-error text as the name.
				var scheduleId = task.ScheduleId;
				if (scheduleId == 0)
					scheduleId = _serviceFacade.SQLServerBackup.BackupConfiguration.GetServerTask(SqlServerName).ScheduleId;
				var scheduleDescriptor = DatabaseSchedules.GetById(scheduleId);
				ScheduleName = scheduleDescriptor.UserFriendlyName;
			}
			catch (Exception)
			{
				ScheduleName = _exceptionDuringReadText;
			}	
			OpenDialog();
		}

		/// <summary>
		/// Copies the per-root flags that the collection overload does not read, then shows the
		/// one-root aggregate.
		/// </summary>
		public void OpenDialog(ISynchronizationRoot synchronizationRoot)
		{
			ForceVSS = synchronizationRoot.ForceVSS;
			ForceHashsum = synchronizationRoot.ForceHashsum;
			IsCompressed = synchronizationRoot.Compression;
			OpenDialog(new List<ISynchronizationRoot> {synchronizationRoot});
		}

		/// <summary>
		/// Every label is built by the aggregation helpers: e.g. two roots with the same filter id
		/// show that filter's name, while different ids show the multi-value label. Database-only
		/// fields are cleared so the window shows no stale values from an earlier open.
		/// </summary>
		public void OpenDialog(ICollection<ISynchronizationRoot> synchronizationRoots)
		{
			_isEditable = false;

			Kind = GetKind(synchronizationRoots);
			Type = GetTypeLabel(synchronizationRoots);
			var encrypted = GetTextLabel(task => task.Encrypted, synchronizationRoots);
			EncryptedText = CryptUtils.TranslateEncryptionType(encrypted);
			CompressionText = GetTextLabel(task => task.Compression, synchronizationRoots, x => TranslateCompressionType((bool)x));
			var localPath = GetTextLabel(task => task.LocalPath, synchronizationRoots);
			LocalPath = localPath;
			// Reads _localPathObject, which the LocalPath assignment just above rebuilt.
			Icon = IconsProvider.Instance.GetFileIcon(_localPathObject, IconSize.Large);
			var remotePath = GetTextLabel(task => task.TargetRemotePath, synchronizationRoots);
			RemotePath = remotePath;

			// Indeterminate is mapped to false, so Hidden is true only when every root with
			// readable info has the attribute.
			Hidden = GetCheckedStatus(info => (info.Attributes & FileAttributes.Hidden) > 0, synchronizationRoots) == CheckState.Checked;

			var readOnly = GetCheckedStatus(info => (info.Attributes & FileAttributes.ReadOnly) > 0, synchronizationRoots);
			ReadOnly = readOnly == CheckState.Checked;

			var modificationTime = GetFileLabel(info => info.LastWriteTime, synchronizationRoots);
			ModificationTime = modificationTime;

			var creationTime = GetFileLabel(info => info.CreationTime, synchronizationRoots);
			CreationTime = creationTime;

			Comment = null;
			DatabaseName = null;
			FileSize = null;
			SqlServerName = null;
			HasSynchRoot = true;
			IsSynchronized = true;

			string scheduleName = GetProfileName(synchronizationRoot => synchronizationRoot.ScheduleID,
				synchronizationRoots, DatabaseSchedules.GetById);
			ScheduleName = scheduleName;

			var filter = GetProfileName(synchronizationRoot => synchronizationRoot.FilterID, synchronizationRoots, Filters.GetById);
			Filter = filter;

			// For roots the root paths are the item's own paths.
			RootLocalPath = LocalPath;
			RootRemotePath = RemotePath;

			PopulateFileBackupFilesCollection(synchronizationRoots);

			OpenDialog();
		}

		/// <summary>
		/// Returns null for an empty collection; otherwise the first element in enumeration order.
		/// </summary>
		private ISynchronizationRoot GetFirstSynchRoot(ICollection<ISynchronizationRoot> synchronizationRoots)
		{
			var enumerator = synchronizationRoots.GetEnumerator();
			if (!enumerator.MoveNext())
				return null;
			return enumerator.Current;
		}

		/// <summary>
		/// A bool has only the two values, so the first two cases decide the result.
		/// </summary>
		private string TranslateCompressionType(bool compression)
		{
			switch (compression)
			{
				case false:
					return Resource.NotCompressed;
				case true:
					return Resource.DuringTransfer;
				default:
					return Resource.NotCompressed;
			}
		}

		/// <summary>
		/// Builds a one-node tree for the first root's local path; the node gets its own
		/// connection, opened with the root's stored credentials when it has any.
		/// </summary>
		private void PopulateFileBackupFilesCollection(ICollection<ISynchronizationRoot> synchronizationRoots)
		{
			var task = GetFirstSynchRoot(synchronizationRoots);
			var localPath = task.LocalPath;
			var context = new TreeContext { UserQueriesFacade = _userQueriesFacade };
			// The root's stored credentials go to the tree's connection, as to the others here.
			Credentials credentials = null;
			if (task.CredentialsId != null)
				credentials = _serviceFacade.CredentialsStore.TryFindCredentials(task.CredentialsId.Value);
			var synchElementVMRoot = new SynchRootTreeNodeVM(null, context, localPath, _serviceFacade.UserQueriesFacade.CreateConnection(localPath, credentials));
			FileBackupFiles = new ObservableCollection<ITreeNode> {synchElementVMRoot};
		}

		/// <summary>
		/// Shows a single remote element. If it is mapped to a local element, the local path and
		/// the enclosing root's schedule, filter, tree and compression are shown; otherwise only
		/// the remote name and an icon from the extension or the folder icon.
		/// </summary>
		public void OpenDialog(IBardVisualRemotePath remotePath, IFileSystemElement file)
		{
			_isEditable = false;
			if (file is IFile)
			{
				Kind = TaskElementKinds.File;
				Type = Resource.ATEF_File;
				// Size and the damaged flag exist only on files, so folders keep whatever FileSize
				// and IsUncompleted held before.
				FileSize = ((IFile)file).Size;
				IsUncompleted = ((IFile)file).IsDamaged;
			}
			else if (file is IDirectory)
			{
				Kind = TaskElementKinds.Folder;
				Type = Resource.ATEF_Directory;
			}
			else
				throw new NotImplementedException("Should provide extra kind.");

			var synchElement = _serviceFacade.UserQueriesFacade.GetSynchronizedElement(remotePath);
			if (synchElement != null)
			{
				LocalPath = synchElement.LocalPath.FullPath;
				Icon = IconsProvider.Instance.GetFileIcon(_localPathObject, IconSize.Large);

				// Search in sync roots
				var synchRoots = _serviceFacade.SynchronizationDatabase.GetRootElements();
				// The first root whose target path equals or contains the element's remote path
				// wins; the loop stops there.
				foreach (var root in synchRoots)
				{
					if (IsSynchronizedElementRootSubnode(root, synchElement))
					{
						//Scheduler
						ScheduleName = root.ScheduleID.HasValue ? _serviceFacade.SynchronizationDatabase.GetScheduleName(root.ScheduleID.Value) : "";

						//Filter
						Filter = _serviceFacade.SynchronizationDatabase.GetAllFilters().GetById(root.FilterID).UserFriendlyName;

						RootLocalPath = root.LocalPath.FullPath;
						RootRemotePath = root.TargetRemotePath.FullPath;

						PopulateFileBackupFilesCollection(new List<ISynchronizationRoot>{root});

						HasSynchRoot = true;
						CompressionText =
							GetTextLabel(task => task.Compression, new List<ISynchronizationRoot> {root}, x => TranslateCompressionType((bool)x));

						break;
					}
				}

				IsSynchronized = true;
			}
			else
			{
				Name = file.Name;
				Icon = file is IDirectory ?
					IconsProvider.Instance.GetDirectoryIcon(IconSize.Large) :
					IconsProvider.Instance.GetIconForExtension(Path.GetExtension(Name), IconSize.Large);
				HasSynchRoot = false;
				IsSynchronized = false;
			}
			// Attributes, times and encryption come from the remote element in both branches.
			Hidden = (file.Attributes & FileAttributes.Hidden) > 0;
			ReadOnly = (file.Attributes & FileAttributes.ReadOnly) > 0;
			RemotePath = remotePath.FullPath;
			ModificationTime = file.LocalModificationDate.ToString();
			CreationTime = file.AdditionDate.Value.ToString();
			EncryptedText = CryptUtils.TranslateEncryptionType(file.Encryption);

			OpenDialog();
		}

		#endregion

		#region Supporting Methos

		/// <summary>
		/// A kind is only determined for exactly one root, by asking a freshly opened connection
		/// for the status of its local path; the connection is disposed before returning. Several
		/// roots, or a status other than file or folder, give FileOrFolder.
		/// </summary>
		private TaskElementKinds GetKind(ICollection<ISynchronizationRoot> SelectedTasks)
		{
			if (SelectedTasks.Count == 1)
			{
				var enumerator = SelectedTasks.GetEnumerator();
				enumerator.MoveNext();
				var firstTask = enumerator.Current;

				Credentials credentials = null;
				if (firstTask.CredentialsId != null)
					credentials = _serviceFacade.CredentialsStore.TryFindCredentials(firstTask.CredentialsId.Value);
				using (var synchronizedElementConnection = _serviceFacade.UserQueriesFacade.CreateConnection(firstTask.LocalPath, credentials))
				{
					var status = synchronizedElementConnection.GetStatus(firstTask.LocalPath);
					switch (status)
					{
						case LocalElementStatus.File:
							return TaskElementKinds.File;
						case LocalElementStatus.Folder:
							return TaskElementKinds.Folder;
					}
				}
			}
			return TaskElementKinds.FileOrFolder;
		}

		/// <summary>
		/// Same single-root status check as GetKind, turned into a label: one root of unknown
		/// status gives an empty string, two or more give the multi-value label, none gives empty.
		/// </summary>
		private string GetTypeLabel(ICollection<ISynchronizationRoot> SelectedTasks)
		{
			if (SelectedTasks.Count == 1)
			{
				var enumerator = SelectedTasks.GetEnumerator();
				enumerator.MoveNext();
				var firstTask = enumerator.Current;

				Credentials credentials = null;
				if (firstTask.CredentialsId != null)
					credentials = _serviceFacade.CredentialsStore.TryFindCredentials(firstTask.CredentialsId.Value);
				using (var synchronizedElementConnection = _serviceFacade.UserQueriesFacade.CreateConnection(firstTask.LocalPath, credentials))
				{
					var status = synchronizedElementConnection.GetStatus(firstTask.LocalPath);
					switch (status)
					{
						case LocalElementStatus.File:
							return Resource.ATEF_File;
						case LocalElementStatus.Folder:
							return Resource.ATEF_Directory;
					}
				}

				return string.Empty;
			}
			return SelectedTasks.Count > 1 ? Resource.ATEF_MultiValues : string.Empty;
		}

		/// <summary>
		/// Reads a file-system property of each root through its own connection, opened and
		/// disposed per root, so several roots mean several connections per label. Equal values are
		/// shown through ToString, e.g. one shared LastWriteTime prints as that date.
		/// </summary>
		private string GetFileLabel(GetProperty<IFSInfo> propertyGetter, ICollection<ISynchronizationRoot> items)
		{
			object result;
			var isEqual = ComparePropertyEquality(root =>
			{
				Credentials credentials = null;
				if (root.CredentialsId != null)
					credentials = _serviceFacade.CredentialsStore.TryFindCredentials(root.CredentialsId.Value);
				using (var synchronizedElementConnection = _serviceFacade.UserQueriesFacade.CreateConnection(root.LocalPath, credentials))
					return propertyGetter(synchronizedElementConnection.GetInfo(root.LocalPath));
			}, items, out result);
			switch (isEqual)
			{
				case EqualityResult.NoItems:
					return "";
				case EqualityResult.EqualItems:
					return result.ToString();
				case EqualityResult.DifferentItems:
					return Resource.ATEF_MultiValues;
				default:
					throw new ArgumentException("result");
			}
		}

		/// <summary>
		/// Maps the aggregated flag to a three-state value: all true gives Checked, all false or no
		/// items gives Unchecked, a mix gives Indeterminate.
		/// </summary>
		private CheckState GetCheckedStatus(GetProperty<IFSInfo> propertyGetter, ICollection<ISynchronizationRoot> items)
		{
			object result;
			var isEqual = ComparePropertyEquality(root =>
			{
				Credentials credentials = null;
				if (root.CredentialsId != null)
					credentials = _serviceFacade.CredentialsStore.TryFindCredentials(root.CredentialsId.Value);
				using (var synchronizedElementConnection = _serviceFacade.UserQueriesFacade.CreateConnection(root.LocalPath,credentials))
					return propertyGetter(synchronizedElementConnection.GetInfo(root.LocalPath));
			}, items, out result);
			switch (isEqual)
			{
				case EqualityResult.NoItems:
					return CheckState.Unchecked;
				case EqualityResult.EqualItems:
					return ((bool)result) ? CheckState.Checked : CheckState.Unchecked;
				case EqualityResult.DifferentItems:
					return CheckState.Indeterminate;
				default:
					throw new ArgumentException("result");
			}
		}

		/// <summary>
		/// The aggregated id is cast to long and resolved through idGetter; a nullable id with a
		/// value boxes as a long, so the cast holds. Any exception, from the cast, the lookup or a
		/// missing profile, yields the read-error text instead of propagating.
		/// </summary>
		private string GetProfileName(GetProperty<ISynchronizationRoot> propertyGetter, ICollection<ISynchronizationRoot> items, GetProfileById idGetter)
		{
			try
			{
				object result;
				var isEqual = ComparePropertyEquality(propertyGetter, items, out result);
				switch (isEqual)
				{
					case EqualityResult.NoItems:
						return string.Empty;
					case EqualityResult.EqualItems:
						return idGetter((long)result).UserFriendlyName;
					case EqualityResult.DifferentItems:
						return Resource.ATEF_MultiValues;
					default:
						throw new ArgumentException("result");
				}
			}
			catch (Exception)
			{
				return _exceptionDuringReadText;
			}
		}

		private string GetTextLabel(GetProperty<ISynchronizationRoot> propertyGetter, ICollection<ISynchronizationRoot> items)
		{
			return GetTextLabel(propertyGetter, items, obj => obj);
		}

		/// <summary>
		/// conversionFunc is applied only when all roots agree, e.g. compression true on every root
		/// becomes the during-transfer label.
		/// </summary>
		private string GetTextLabel(GetProperty<ISynchronizationRoot> propertyGetter, ICollection<ISynchronizationRoot> items, Func<object, object> conversionFunc)
		{
			object result;
			var isEqual = ComparePropertyEquality(propertyGetter, items, out result);
			switch (isEqual)
			{
				case EqualityResult.NoItems:
					return "";
				case EqualityResult.EqualItems:
					return conversionFunc(result).ToString();
				case EqualityResult.DifferentItems:
					return Resource.ATEF_MultiValues;
				default:
					throw new ArgumentException("result");
			}
		}

		/// <summary>
		/// Null values are skipped, not counted as different. Trace for values null, 5, 5: the
		/// first non-null 5 is kept, the next 5 is Equal, result EqualItems with 5. For 5, 6 it
		/// returns DifferentItems at 6 without reading further. All nulls give NoItems. Comparison
		/// uses object.Equals, so boxed values compare by value.
		/// </summary>
		private EqualityResult ComparePropertyEquality<T>(GetProperty<T> propertyGetter, ICollection<T> items, out object propertyValue)
		{
			if (items.Count == 0)
			{
				propertyValue = null;
				return EqualityResult.NoItems;
			}

			propertyValue = null;
			foreach (var task in items)
			{
				object currentPropertyValue = propertyGetter(task);
				if (currentPropertyValue != null)
				{
					if (propertyValue == null)
						propertyValue = currentPropertyValue;
					else if (!propertyValue.Equals(currentPropertyValue))
						return EqualityResult.DifferentItems;
				}
			}

			return propertyValue != null ? EqualityResult.EqualItems : EqualityResult.NoItems;
		}

		/// <summary>
		/// Matches the root itself or any descendant of its target remote path.
		/// </summary>
		private bool IsSynchronizedElementRootSubnode(ISynchronizationRoot root, ISynchronizedElement element)
		{
			return (root.TargetRemotePath == element.RemotePath) || root.TargetRemotePath.IsAncestorOf(element.RemotePath);
		}

		/// <summary>
		/// Three-state result of aggregating a flag over several roots.
		/// </summary>
		private enum CheckState
		{
			Unchecked,
			Checked,
			Indeterminate
		}

		/// <summary>
		/// Resolves a schedule or filter id to the item whose friendly name is shown.
		/// </summary>
		internal delegate IProfiledItem GetProfileById(long item);
		internal delegate object GetProperty<T>(T obj);

		/// <summary>
		/// Outcome of ComparePropertyEquality; NoItems also covers a non-empty set whose values are
		/// all null.
		/// </summary>
		private enum EqualityResult
		{
			NoItems,
			EqualItems,
			DifferentItems
		}

		#endregion

		public ICommand ShowOnMyComputerCommand
		{
			get
			{
				// Opens Explorer with the local path selected; the path is quoted so spaces
				// survive as one argument.
				return LazyInit(ref _showOnMyComputerCommand, () => new RelayCommand(() => System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + LocalPath + "\"")));
			}
		}

		public ICommand OKCommand
		{
			get
			{
				// DialogResult is set before any saving, so it is true even if the update call
				// throws. Saving happens only for a database task while SQL backup is enabled and
				// only when either count differs from what was loaded; the baseline is then moved
				// to the saved limit.
				return LazyInit(ref _okCommand, () => new RelayCommand(
					() =>
					{
						DialogResult = true;
						if (_serviceFacade.SQLServerBackup.Enabled && _backupTask is IDatabaseBackupTask)
						{
							var task = (IDatabaseBackupTask)_backupTask;
							if (task.MaxIncrementalBackupsAmount != DifferentialBackupsCount || BackupLimit != _backupLimitBase)
							{
								task.MaxIncrementalBackupsAmount = (uint)DifferentialBackupsCount;
								_serviceFacade.SQLServerBackup.UpdateDatabaseBackupTask(task, (uint) BackupLimit);
								_backupLimitBase = BackupLimit;
							}
						}
						Close();
					}));
			}
		}

		public bool ShowSynchronizationSettings
		{
			get { return _showSynchronizationSettings; }
			set { Set(() => ShowSynchronizationSettings, ref _showSynchronizationSettings, value); }
		}

		/// <summary>
		/// Builds a new collection from the database on every read, so each access queries it
		/// again.
		/// </summary>
		public ProfiledItemsCollection<IScheduleDescriptor> DatabaseSchedules
		{
			get
			{
				var result = new ProfiledItemsCollection<IScheduleDescriptor>();
				result.AddRange(_synchDatabase.GetSchedulesDescriptors());
				return result;
			}
		}

		public ProfiledItemsCollection<IBardCoreStructure.DataElements.FilterData> Filters
		{
			get { return _synchDatabase.GetAllFilters(); }
		}

		/// <summary>
		/// Returns a new one-item list holding this view model on each read.
		/// </summary>
		public List<PropertiesVM> SingletonList
		{
			get { return new List<PropertiesVM> { this }; }
		}

		public bool IsEditable
		{
			get { return _isEditable; }
		}

		public bool IsUncompleted { get; protected set; }

		public BitmapSource Icon { get; set; }

		public TaskElementKinds Kind
		{
			get { return _kind; }
			set { Set(() => Kind, ref _kind, value); }
		}

		public string Name { get; private set; }

		/// <summary>
		/// Setting the path also rebuilds the wrapped path and Name and raises change events for
		/// Name and Icon, since both derive from it.
		/// </summary>
		public string LocalPath
		{
			get
			{
				return _localPath;
			}
			set
			{
				_localPath = value;
				_localPathObject = IBardLocalPath.Wrap(_localPath);
				Name = _localPathObject.GetFileName();

				RaisePropertyChanged(() => LocalPath);
				RaisePropertyChanged(() => Name);
				RaisePropertyChanged(() => Icon);
			}
		}

		public bool IsSMBBackupTask { get; set; }

		public string RemotePath
		{
			get { return _remotePath; }
			set
			{
				// Set returns true only on a real change; only then is the derived parent path
				// announced.
				if (Set(() => RemotePath, ref _remotePath, value))
					RaisePropertyChanged(() => RemoteLocalization);
			}
		}

		public string RemoteLocalization
		{
			// Parent of RemotePath, recomputed on every read.
			get { return URLHelper.GetParent(RemotePath); }
		}

		public string RootLocalPath
		{
			get { return _rootLocalPath; }
			set { Set(() => RootLocalPath, ref _rootLocalPath, value); }
		}

		public string RootRemotePath
		{
			get { return _rootRemotePath; }
			set { Set(() => RootRemotePath, ref _rootRemotePath, value); }
		}

		public ObservableCollection<ITreeNode> FileBackupFiles { get; private set; }

		public long? FileSize
		{
			get { return _size; }
			set { Set(() => FileSize, ref _size, value); }
		}

		public string CreationTime
		{
			get { return _creationDate; }
			set { Set(() => CreationTime, ref _creationDate, value); }
		}

		public string ModificationTime
		{
			get { return _modificationDate; }
			set { Set(() => ModificationTime, ref _modificationDate, value); }
		}

		public bool? ReadOnly
		{
			get { return _readOnly; }
			set { Set(() => ReadOnly, ref _readOnly, value); }
		}

		public bool? Hidden
		{
			get { return _hidden; }
			set { Set(() => Hidden, ref _hidden, value); }
		}

		public string ScheduleName
		{
			get { return _schedule; }
			set { Set(() => ScheduleName, ref _schedule, value); }
		}

		public string EncryptedText
		{
			get { return _encryption; }
			set { Set(() => EncryptedText, ref _encryption, value); }
		}

		public IEnumerable<IScheduleDescriptor> FilesSchedules
		{
			get
			{
				return _filesSchedules;
			}
			set
			{
				Set(() => FilesSchedules, ref _filesSchedules, value);
			}
		}

		public IEnumerable<FilterData> FiltersList
		{
			get
			{
				return _filtersList;
			}
			set
			{
				Set(() => FiltersList, ref _filtersList, value);
			}
		}
		
		public IScheduleDescriptor CurrentSchedule { get; set; }

		public bool IsFileOrFolderBackup { get; set; }

		public bool IsDatabaseBackup { get; set; }

		public FilterData CurrentFilter { get; set; }

		public string CompressionText
		{
			get { return _compressionText; }
			set { Set(() => CompressionText, ref _compressionText, value); }
		}

		public bool ForceVSS
		{
			get
			{
				return _forceVss;
			}
			set
			{
				Set(() => ForceVSS, ref _forceVss, value);
			}
		}

		public bool IsCompressed
		{
			get
			{
				return _isCompressed;
			}
			set
			{
				Set(() => IsCompressed, ref _isCompressed, value);
			}
		}

		public bool ForceHashsum
		{
			get
			{
				return _forceHashsum;
			}
			set
			{
				Set(() => ForceHashsum, ref _forceHashsum, value);
			}
		}

		public string UserPassword
		{
			get
			{
				return _userPassword;
			}
			// Any assignment, even of the same value, marks the credentials as changed.
			set
			{
				CredentialsChanged = true;
				Set(() => UserPassword, ref _userPassword, value);
			}
		}

		public string Login
		{
			get
			{
				return _login;
			}
			set
			{
				CredentialsChanged = true;
				Set(() => Login, ref _login, value);
			}
		}

		public bool UseCredentials
		{
			get
			{
				return _useCredentials;
			}
			// Turning credentials off clears login and password through their setters; turning
			// them on keeps the current values.
			set
			{
				CredentialsChanged = true;
				if (value != _useCredentials && !value)
				{
					Login = string.Empty;
					UserPassword = string.Empty;
				}
				Set(() => UseCredentials, ref _useCredentials, value);
			}
		}

		public bool CredentialsChanged { get; set; }

		/// <summary>
		/// Computed on read with no change notification, so the flags it reads must be set before
		/// the view binds.
		/// </summary>
		public bool VssAndHashsumEnabled
		{
			get
			{
				return !IsSMBBackupTask && (IsFileOrFolderBackup);
			}
		}

		public bool? HasSynchRoot
		{
			get
			{
				return _hasSynchRoot;
			}
			set
			{
				// The text is derived from HasSynchRoot, so its change is raised only when
				// HasSynchRoot actually changes.
				if (Set(() => HasSynchRoot, ref _hasSynchRoot, value))
					RaisePropertyChanged(() => HasSynchRootText);
			}
		}

		public bool? IsSynchronized { get; set; }

		/// <summary>
		/// Picks one of three fixed literals: one when there is no value, and one each for false
		/// and true.
		/// </summary>
		public string HasSynchRootText
		{
			get
			{
				if (!_hasSynchRoot.HasValue)
					return "*<brak danych>";
				return !_hasSynchRoot.Value ? "*Nie posiada" : "*Posiada";
			}
		}

		public string Comment
		{
			get { return _coment; }
			set { Set(() => Comment, ref _coment, value); }
		}

		public string Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				Set(() => Filter, ref _filter, value);
			}
		}

		public string Type
		{
			get { return _type; }
			set { Set(() => Type, ref _type, value); }
		}

		public string SqlServerName
		{
			get { return _serverSQL; }
			set { Set(() => SqlServerName, ref _serverSQL, value); }
		}

		public string DatabaseName
		{
			get { return _database; }
			set { Set(() => DatabaseName, ref _database, value); }
		}

		public ICollection<IRemoteDatabaseFileData> SQLBackupFiles
		{
			get
			{
				return _sqlBackupFiles;
			}
			set
			{
				Set(() => SQLBackupFiles, ref _sqlBackupFiles, value);
			}
		}

		/// <summary>
		/// Editable in the database mode; OKCommand writes it back to the task as an unsigned
		/// count.
		/// </summary>
		public int DifferentialBackupsCount { get; set; }

		public int BackupLimit { get; set; }

		/// <summary>
		/// Bound in Inject to the facade's database backup details query.
		/// </summary>
		private DetailGetter DatabaseBackupDetailsGetter { get; set; }

		private delegate IRemoteDatabaseBackupDetails DetailGetter(long id);
	}
}
