/*
 * Holds the view-model state for one database-server backup task and its child database tasks. It
 * reads and writes the wrapped task through an IDatabaseServerTask cast. The constructor picks the
 * backup schedule, update schedule and update filter whose ProfileId matches the task's ids.
 * Selection and expansion events are linked between the parent and its children. Save copies the
 * chosen ids back to the task, keeps the credential store in step with the authentication type,
 * and hands the view model to BackupTasksService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IBardCoreStructure.DataElements;
using System.Linq.Expressions;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using iBardWpfClient.ViewModels.Items.ListView;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.Services;
using iBardWpfClient.Common.Collections;
using iBardWpfClient.ViewModels.Helpers.Collections;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using IBardCoreStructure.FunctionalSubsystems.CredentialsStore;

namespace iBardWpfClient.ViewModels.Items.Tasks {
	internal class TaskSQLServerVM : TaskNode {
		private FilterData _filterData;
		private ICommand _forceServerBackupCommand;
		private ICommand _editTaskCommand;
		private readonly FiltersService _filtersService;
		private IList<IListItem> _selectedTasks;
		private readonly ICredentialsStore _credentialsStore;
		private readonly IList<IScheduleDescriptor> _dbSchedules;
		private bool _showContent;
		private bool _showOptions;

		public TaskSQLServerVM(IBackupTask task, FiltersService filtersService, SchedulesService schedulesService, List<TaskDbVM> tasks, IList<IScheduleDescriptor> dbSchedules, IListView list, ICredentialsStore credentialsStore)
			: base(task){

			_filtersService = filtersService;
			_dbSchedules = dbSchedules;
			// First throws InvalidOperationException when no schedule or filter has the task's id.
			// A task that is not an IDatabaseServerTask ends in a NullReferenceException.
			CurrentSchedule = _dbSchedules.First(x => x.ProfileId == (task as IDatabaseServerTask).ScheduleId);
			CurrentUpdateSchedule = _dbSchedules.First(x => x.ProfileId == (task as IDatabaseServerTask).UpdateScheduleId);
			_filterData = _filtersService.FilterDatas.First(x => x.ProfileId == (task as IDatabaseServerTask).UpdateFilterId);

			TaskBaseVMsList items = new TaskBaseVMsList();
			// The parent subscribes to its own selection changes so that deselecting it also
			// deselects its children.
			SelectionChanged += TaskSQLServerVM_SelectionChanged;
			foreach(TaskDbVM item in tasks) {
				item.Expanded += innerTask_Expanded;
				item.SelectionChanged += innerTask_SelectionChanged;
				items.Add(item);
				Items.Add(item);
			}
			Items = items;

			Type = Language.Resource.DatabaseServer;
			_credentialsStore = credentialsStore;
		}

		#region Commands 

		/// <summary>
		/// The commands are created on first access and reused after that.
		/// </summary>
		public ICommand EditTaskCommand {
			get{
				return LazyInit(ref _editTaskCommand,
						() => new RelayCommand(EditTask));
			}
		}

		public ICommand ForceServerBackupCommand {
			get {
				return LazyInit(ref _forceServerBackupCommand,
						() => new RelayCommand(BackupNow));
			}
		}
		#endregion
			  
		public IList<IListItem> SelectedTasks {
			get{ return _selectedTasks; }
			// Every child's IsSelected becomes true only if it is in the new list; assigning null
			// deselects all children.
			set {
				_selectedTasks = value;
				foreach (IListItem task in Items) task.IsSelected = value != null && _selectedTasks.Contains(task);
				RaisePropertyChanged(() => SelectedTasks);
			}
		}

		#region Public Properties

		public override IScheduleDescriptor CurrentSchedule {
			get { return scheduleDescriptor; }
			set { scheduleDescriptor = value; }
		}

		public FilterDatasList FilesFilters{ get{ return _filtersService.FilterDatas; } }

		public FilterData CurrentFilter {
			get { return _filterData; }
			set { _filterData = value; }
		}

		public IScheduleDescriptor CurrentUpdateSchedule { get; set; }

		public bool AutoAddDatabases {
			get { return (BackupTask as IDatabaseServerTask).AutoAddDBs; }
			set { (BackupTask as IDatabaseServerTask).AutoAddDBs = value; }
		}

		public string IBardPath {
			get { return (BackupTask as IDatabaseServerTask).TargetRemotePath.ToString(); }
			// The entered text is wrapped into the remote path type before it is stored on the
			// task.
			set { (BackupTask as IDatabaseServerTask).TargetRemotePath = IBardCommon.Paths.IBardVisualRemotePath.Wrap(value); }
		}

		public AuthenticationType AuthenticationType {
			get { return (BackupTask as IDatabaseServerTask).AuthenticationType; }
			set { (BackupTask as IDatabaseServerTask).AuthenticationType = value; }
		}

		public string Login {
			get { return (BackupTask as IDatabaseServerTask).Login; }
			set { (BackupTask as IDatabaseServerTask).Login = value; }
		}

		/// <summary>
		/// Login and Password are kept on the task here and only reach the credential store when
		/// Save runs.
		/// </summary>
		public string Password {
			get { return (BackupTask as IDatabaseServerTask).Password; }
			set { (BackupTask as IDatabaseServerTask).Password = value; }
		}

		public uint MaxIncrementalBackupsAmount {
			get { return (BackupTask as IDatabaseServerTask).MaxIncrementalBackupsAmount; }
			set {
				(BackupTask as IDatabaseServerTask).MaxIncrementalBackupsAmount = value;
				RaisePropertyChanged(() => MaxIncrementalBackupsAmount);
			}
		}

		public bool Compression {
			get { return (BackupTask as IDatabaseServerTask).Compression; }
			set {
				(BackupTask as IDatabaseServerTask).Compression = value;
				RaisePropertyChanged(() => Compression);
			}
		}

		public uint MaxBackupsOnServer {
			get { return (BackupTask as IDatabaseServerTask).MaxBackupsOnServer; }
			set {
				(BackupTask as IDatabaseServerTask).MaxBackupsOnServer = value;
				RaisePropertyChanged(() => MaxBackupsOnServer);
			}
		}

		public IBardCoreStructure.FunctionalSubsystems.Crypt.EncryptionType EncryptionType {
			// A stored Encrypted value of 0 reads as None and any other value reads as Aes256.
			// Setting any type other than Aes256 stores 0.
			get { return (BackupTask as IDatabaseServerTask).Encrypted == 0 ?
					IBardCoreStructure.FunctionalSubsystems.Crypt.EncryptionType.None : IBardCoreStructure.FunctionalSubsystems.Crypt.EncryptionType.Aes256; }
			set { (BackupTask as IDatabaseServerTask).Encrypted =
				value == IBardCoreStructure.FunctionalSubsystems.Crypt.EncryptionType.Aes256 ? 1 : 0; }
		}

		public bool ShowOptions {
			get { return _showOptions; }
			set {
				_showOptions = value;
				// Turning the section on calls the base OnExpanded first, then notifies the view.
				if (value)
					OnExpanded();
				RaisePropertyChanged(() => ShowOptions);
			}
		}

		public bool ShowContent {
			get { return _showContent; }
			set {
				_showContent = value;
				if (value)
					OnExpanded();
				RaisePropertyChanged(() => ShowContent);
			}
		}
		#endregion

		public override void DeselectContent() {
			foreach (TaskDbVM task in Items.Where(task => task.IsSelected)) {
				task.IsSelected = false;
				task.IsExpanded = false;
			}
		}

		/// <summary>
		/// Expanding toggles the content section; collapsing hides both the content and options
		/// sections.
		/// </summary>
		protected override void Expand() { ShowContent = !ShowContent; }

		protected override void Collapse() {
			ShowOptions = false;
			ShowContent = false;
		}

		/// <summary>
		/// The configuration dialog edits this instance directly and offers the same schedule list
		/// this view model was built with.
		/// </summary>
		private void EditTask() {
			var configureVM = VMContainer.Resolve<ConfigureSQLServerVM>();
			configureVM.SQLServerVM = this;
			configureVM.Schedules = _dbSchedules;
			configureVM.Open();
		}

		/// <summary>
		/// Copies the chosen schedule's ProfileId into the task and then lets the base class update
		/// the scheduled job.
		/// </summary>
		private void UpdateSchedule() {
			if (BackupTask != null && scheduleDescriptor != null) {
				(BackupTask as IDatabaseServerTask).ScheduleId = scheduleDescriptor.ProfileId;
				UpdateScheduleTask();
			}
		}

		private void innerTask_SelectionChanged(Object sender, EventArgs e) {
			// Selecting any child also selects the parent.
			if ((sender as TaskDbVM).IsSelected) IsSelected = true;
		}

		private void TaskSQLServerVM_SelectionChanged(Object sender, EventArgs e) {
			if (!IsSelected) DeselectContent();
		}

		/// <summary>
		/// When one child expands, every other child is deselected.
		/// </summary>
		private void innerTask_Expanded(Object sender, EventArgs e) {
			foreach (TaskDbVM task in Items) {
				if (task != sender)
					task.IsSelected = false;
			}
		}

		#region Save related

		internal void Save() {
			// UpdateSchedule calls UpdateScheduleTask only when both the task and the schedule are
			// set. The second call runs it in every case.
			UpdateSchedule();
			UpdateScheduleTask();
			var task = BackupTask as IDatabaseServerTask;
			task.UpdateFilterId = _filterData.ProfileId;
			task.UpdateScheduleId = CurrentUpdateSchedule.ProfileId;

			// SQL Server authentication updates the stored credential if the task has one, or
			// saves a new credential and keeps the id it returns. For any other authentication
			// type, an existing credential is deleted and the id is cleared.
			if (AuthenticationType == AuthenticationType.SqlServer) {
				if (task.CredentialsId != null) {
					var credentials = (OrdinaryCredentials)_credentialsStore.TryFindCredentials((int)task.CredentialsId);
					credentials.User = Login;
					credentials.Password = Password;
					_credentialsStore.SaveCredential(credentials, (int)task.CredentialsId);
				}
				else{
					var credentials = new OrdinaryCredentials(Login, Password);
					task.CredentialsId = _credentialsStore.SaveCredential(credentials);
				}
			} else if (task.CredentialsId != null) {
				_credentialsStore.DeleteCredentials((int)task.CredentialsId);
				task.CredentialsId = null;
			}

			BackupTasksService.UpdateTask(this);
		}
		#endregion
	}
}
