/*
 * Backs the task workspace list: one item per file backup task and one group item per SQL Server
 * holding that server's database tasks, plus commands to add, remove and force synchronization.
 * Services arrive through the Unity injection method, which must run before OnOpen because OnOpen
 * uses them to rebuild the list. The list is rebuilt on open and whenever the tasks service
 * reports that running operations dropped to zero, and IsListEnabled stays false while any run.
 * Removal captures the selection on the calling thread, then confirms and removes on a background
 * thread. Force synchronization disables itself for about three seconds using a lock-guarded
 * one-shot timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using Utils;
using iBardWpfClient.Common.Collections;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.Helpers.Collections;
using iBardWpfClient.ViewModels.Items.ListView;
using iBardWpfClient.ViewModels.Items.Tasks;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.ViewModels.Wizards;
using iBardWpfClient.Views.Helpers;
using WpfUtil.Interactiviti;

namespace iBardWpfClient.ViewModels.Workspaces {
	class TasksVM : TaskNode {
		ServiceClientCommon.IServiceFacade _serviceFacade;
		FiltersService _filtersService;
		SchedulesService _schedulesService;
		BackupTasksService _tasksService;
		StatusService _statusService;
		BackupNotificationsService _fileNotificationsService;
		DatabaseBackupNotificationsService _databaseNotificationsService;
		DatabaseBackupNotificationsVM _databaseBackupNotificationsVM;
		FileBackupNotificationsVM _fileBackupNotificationsVM;
		DialogPromptsProvider _dialogPromptsProvider;
		ICommand _removeTaskCommand;
		ICommand _addBackupCommand;
		DelegateCommand<object> _forceSynchronizationCommand;
		/// <summary>
		/// Guards _forceSynchronizationEnabled and _reenablingForceSynchronizationCommand, which
		/// both the command body and the timer callback read and write.
		/// </summary>
		readonly object _forceSynchronizationEnabledLock = new object( );
		bool _forceSynchronizationEnabled = true;
		/// <summary>
		/// Read by the force-synchronization CanExecute; refreshed from StatusService only in
		/// OnOpen.
		/// </summary>
		bool _hasAnyTasks = true;
		Timer _reenablingForceSynchronizationCommand;

		IList<IListItem> _selectedTasks;

		#region ctors

		public TasksVM( )
			: base( string.Empty ) {
			// IsTaskSelected is computed from the items, so each selection change must re-raise
			// it.
			SelectionChanged += (s, e) => RaisePropertyChanged( ( ) => IsTaskSelected );
		}

		#endregion ctors

		#region Dependency injection

		[InjectionMethod]
		public void Inject( SchedulesService schedulesService,
							FiltersService filtersService,
							BackupTasksService tasksService,
							StatusService statusService,
							ServiceClientCommon.IServiceFacade serviceFacade,
							DialogPromptsProvider dialogPromptsProvider,
							FileBackupNotificationsService fileNotificationsService,
							DatabaseBackupNotificationsService databaseNotificationsService,
							DatabaseBackupNotificationsVM databaseBackupNotificationsVM,
							FileBackupNotificationsVM fileBackupNotificationsVM ) {
			_schedulesService = schedulesService;
			_filtersService = filtersService;
			_tasksService = tasksService;
			_statusService = statusService;
			_serviceFacade = serviceFacade;
			_dialogPromptsProvider = dialogPromptsProvider;
			_fileNotificationsService = fileNotificationsService;
			_databaseNotificationsService = databaseNotificationsService;
			_databaseBackupNotificationsVM = databaseBackupNotificationsVM;
			_fileBackupNotificationsVM = fileBackupNotificationsVM;
			// Subscribed at injection rather than in OnOpen, so the running count is tracked even
			// before the view opens; every report updates the count.
			_tasksService.TasksInProgressChanged += ( s, e ) => {
				TasksInProgressCount = e.OperationsCountInProgress;
				if( TasksInProgressCount == 0 ) {
					// change of tasks has been finished
					UpdateTaskList( );
				}
			};
		}

		#endregion Dependency injection

		#region public properties and fields

		/// <summary>
		/// Returns a value indicating whether any tasks are run by the service and are in the RUNNING state. E.g. a backup
		/// task, restore task or a remote operation are in progress.
		/// </summary>
		public bool AreTasksInProgress {
			get {
				return _tasksInProgress > 0;
			}
		}

		public bool IsListEnabled {
			get {
				// Disabled while any task runs; otherwise disabled only when Items holds exactly
				// one entry and that entry is null, while a null, empty or populated list leaves
				// it enabled.
				return !AreTasksInProgress && ( Items == null || Items.Count != 1 || Items[0] != null );
			}
		}

		int _tasksInProgress;

		public int TasksInProgressCount {
			get {
				return _tasksInProgress;
			}
			// Both dependent notifications are raised on every assignment, even when Set finds the
			// value unchanged.
			set {
				Set( ( ) => TasksInProgressCount, ref _tasksInProgress, value );
				RaisePropertyChanged( ( ) => AreTasksInProgress );
				RaisePropertyChanged( ( ) => IsListEnabled );
			}
		}

		public bool IsTaskSelected {
			get {
				return Items.Any( i => i != null && ( ( IListItem )i ).IsSelected );
			}
		}

		public IList<IListItem> SelectedTasks {
			get {
				return _selectedTasks;
			}
			// Each non-null item's IsSelected becomes whether the new list contains it, so
			// assigning null deselects everything.
			set {
				_selectedTasks = value;
				foreach( var taskItem in Items.Cast<IListItem>( ).Where( item => item != null ) ) {
					taskItem.IsSelected = value != null && _selectedTasks.Contains( taskItem );
				}
				RaisePropertyChanged( ( ) => SelectedTasks );
				RaisePropertyChanged( ( ) => IsTaskSelected );
			}
		}

		public FilterDatasList FilesFilters {
			get {
				return _filtersService.FilterDatas;
			}
		}

		#endregion public properties and fields

		#region Actions

		protected override void OnOpen( ) {
			UpdateTaskList( );
			// Read after the rebuild; no notification is raised, so the force-synchronization
			// command picks it up only on its next CanExecute query.
			_hasAnyTasks = _statusService.HasAnyTasks;
		}

		#endregion Actions

		#region Task & group management

		/// <summary>
		/// Rebuilds the displayed list of tasks from the current file and database backup tasks.
		/// </summary>
		void UpdateTaskList( ) {
			// Built separately and assigned to Items once at the end, so the view sees a single
			// replacement rather than incremental changes.
			var newTasksList = new TaskBaseVMsList( );
			foreach( var task in _tasksService.FilesBackupTasks ) {
				// Mounted local paths become TaskFileVM, SMB or FTP paths become TaskSmbVM, and
				// tasks with any other kind of path are not listed.
				if( task.LocalPath is IBardCommon.Paths.LocalPaths.MountedLocalPath ) {
					var taskFile = new TaskFileVM( task, _schedulesService.FilesScheduleDatas, _filtersService.FilterDatas, _fileBackupNotificationsVM, _fileNotificationsService ) { BackupTasksService = _tasksService };
					newTasksList.AddInternal( taskFile );
				}
				else if( task.LocalPath is IBardCommon.Paths.LocalPaths.SmbLocalPath || task.LocalPath is IBardCommon.Paths.LocalPaths.FtpLocalPath ) {
					var taskSmb = new TaskSmbVM( task, _schedulesService.FilesScheduleDatas, _filtersService.FilterDatas, _fileBackupNotificationsVM, _fileNotificationsService ) { BackupTasksService = _tasksService };
					newTasksList.AddInternal( taskSmb );
				}
			}
			if( _tasksService.IsDBBackupEnabled ) {
				var providers = ModelContainer.Resolve<ServiceClientCommon.IServiceFacade>( ).CredentialsStore;
				// Groups database tasks by Server name. The first time a server appears, a
				// server-level task is created and registered if the configuration has none, so
				// GetServerTask below finds one for every group. Three tasks on servers A, A and B
				// give two groups, A with two tasks and B with one, and two TaskSQLServerVM items.
				var groupedDatabaseTasks = new Dictionary<string, List<TaskDbVM>>( );
				var databaseScheduleDatas = _schedulesService.DatabasesScheduleDatas;
				foreach( var databaseBackupTask in _tasksService.DatabaseBackupTasks ) {
					var taskDb = new TaskDbVM( databaseBackupTask, databaseScheduleDatas, _serviceFacade.Credentials.Login, _databaseBackupNotificationsVM, _databaseNotificationsService ) { BackupTasksService = _tasksService };
					if( !groupedDatabaseTasks.ContainsKey( databaseBackupTask.Server ) ) {
						groupedDatabaseTasks.Add( databaseBackupTask.Server, new List<TaskDbVM>( ) );

						if( _tasksService.SQLServerBackup.BackupConfiguration.GetServerTask( databaseBackupTask.Server ) == null ) {
							// The new server task uses Windows authentication, the profile's
							// default backup folder and the synchronization database's default
							// filter.
							var serverTask = IBard.SQLServerDatabaseBackup.BackupConfiguration.ServerBackupTask.CreateNewBackupTask(
								databaseBackupTask.Server,
								IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces.AuthenticationType.WindowsAuthentication,
								null,
								null,
								IBardCommon.Paths.IBardVisualRemotePath.Wrap( _tasksService.SQLServerBackup.ProfileConfiguration.DefaultBackupFolder ),
								0,
								false,
								false,
								false,
								1,
								null,
								_serviceFacade.SynchronizationDatabase.GetDefaultFilter( ).Id
							);
							_tasksService.SQLServerBackup.BackupConfiguration.AddServerBackup( serverTask );
						}
					}
					groupedDatabaseTasks[databaseBackupTask.Server].Add( taskDb );
				}
				foreach( var serverName in groupedDatabaseTasks.Keys ) {
					var serverTask = _tasksService.SQLServerBackup.BackupConfiguration.GetServerTask( serverName );
					var taskSql = new TaskSQLServerVM( serverTask, _filtersService, _schedulesService, groupedDatabaseTasks[serverName], databaseScheduleDatas, this, providers ) { BackupTasksService = _tasksService };
					newTasksList.AddInternal( taskSql );
					foreach( TaskDbVM taskDb in groupedDatabaseTasks[serverName] ) {
						// Each database item records its server group's friendly index, which
						// exists only after the group item has been added to the list.
						taskDb.ServerItemFriendlyIndex = taskSql.UserFriendlyItemIndex;
					}
				}
			}
			Items = newTasksList;
			RaisePropertyChanged( ( ) => IsListEnabled );
		}

		void RemoveTasks( ) {
			// The selection is captured here, before the thread starts, so selection changes made
			// while the confirmation is pending do not alter what is removed.
			var selectedTasks = Items.Where( i => i != null && ( ( IListItem )i ).IsSelected ).ToList( );
			var thread = new Thread( ( ) => {
				try {
					var folders = new List<TaskBaseVM>( );
					foreach( var taskVM in selectedTasks ) {
						if( taskVM is IListView ) {
							// For a group item, only its selected children are removed if any are
							// selected, otherwise all of them; a server with three databases and
							// one selected removes one, with none selected removes three. The
							// group item itself is never added.
							folders.AddRange( ( ( IListView )taskVM ).Items.Any( i => ( ( IListItem )i ).IsSelected ) ? (( IListView )taskVM).Items.Cast<IListItem>( ).Where( i => i.IsSelected ).Cast<TaskBaseVM>( ) : ( ( IListView )taskVM ).Items );
						}
						else {
							folders.Add( taskVM );
						}
					}
					DoRemoveTasks( folders );
				}
				catch( Exception e ) {
					// Exceptions are logged and not rethrown, because an unhandled exception on a
					// plain thread would end the process.
					Logger.WriteException( e );
				}
			} );
			thread.Start( );
		}

		/// <summary>
		/// An empty list returns without prompting. One task is confirmed by its name; several are
		/// confirmed by the server name of the first task, which is empty when that task is not a
		/// SQL Server database task. Nothing is removed unless the dialog returns true.
		/// </summary>
		void DoRemoveTasks( List<TaskBaseVM> tasks ) {
			if( tasks == null || tasks.Count == 0 ) {
				return;
			}
			bool confirm;
			if( tasks.Count == 1 ) {
				var taskName = tasks.First( ).Name;
				confirm = _dialogPromptsProvider.ShowDeleteTaskConfirmationDialog( taskName );

			}
			else {
				var firstTask = tasks.First( ) as TaskDbVM;
				var serverName = GetServerName( firstTask );
				confirm = _dialogPromptsProvider.ShowDeleteTasksConfirmationDialog( serverName );
			}

			if( confirm ) {
				_tasksService.RemoveTasks( tasks );
			}
		}

		/// <summary>
		/// The `is` checks also make a null task fall through to the empty string.
		/// </summary>
		string GetServerName( TaskBaseVM task ) {
			if( task is TaskDbVM ) {
				if( ( ( TaskDbVM )task ).BackupTask is IBard.SQLServerDatabaseBackup.BackupConfiguration.DatabaseBackupTask ) {
					return ( ( IBard.SQLServerDatabaseBackup.BackupConfiguration.DatabaseBackupTask )( ( TaskDbVM )task ).BackupTask ).Server;
				}
			}
			return string.Empty;
		}

		#endregion Task & group management

		#region Commands

		public ICommand ForceSynchronizationCommand {
			get {
				return this.LazyInit( ref _forceSynchronizationCommand, ( ) => {
					// ReSharper disable once HeapView.ObjectAllocation
					return new DelegateCommand<object>( _ => {
						// Starts synchronization, then disables the command. If a timer is already
						// pending, a second press does not restart it, so re-enabling happens 3000
						// ms after the first press.
						_statusService.ForceSynchronization( );
						lock( _forceSynchronizationEnabledLock ) {
							_forceSynchronizationEnabled = false;
							if( _reenablingForceSynchronizationCommand == null ) {
								// Period 0 makes the timer fire once after 3000 ms; the callback
								// runs through DispatcherExt.Invoke, resets the flag and disposes
								// and clears the timer under the lock so the next press creates a
								// fresh one, then raises CanExecuteChanged outside the lock.
								_reenablingForceSynchronizationCommand = new Timer( state => DispatcherExt.Invoke( new Action( ( ) => {
									lock( _forceSynchronizationEnabledLock ) {
										_forceSynchronizationEnabled = true;
										_reenablingForceSynchronizationCommand.Dispose( );
										_reenablingForceSynchronizationCommand = null;
									}
									_forceSynchronizationCommand.RaiseCanExecuteChanged( );
								} ) ), null, 3000, 0 );
							}
						}
						_forceSynchronizationCommand.RaiseCanExecuteChanged( );
					}, _ => {
						// Executable only when tasks exist and no cool-down is pending.
						lock( _forceSynchronizationEnabledLock ) {
							return _hasAnyTasks && _forceSynchronizationEnabled;
						}
					} );
				} );
			}
		}

		public ICommand AddBackupCommand {
			get {
				return this.LazyInit( ref _addBackupCommand, ( ) => {
					return new RelayCommand( ( ) => {
						// The wizard is resolved from VMContainer on every execution rather than
						// held in a field.
						var backupWizardVM = VMContainer.Resolve<BackupWizardVM>( );
						backupWizardVM.OpenDialog( );
					} );
				} );
			}
		}

		public ICommand RemoveTaskCommand {
			get {
				return this.LazyInit( ref _removeTaskCommand, ( ) => {
					return new RelayCommand( RemoveTasks );
				} );
			}
		}

		#endregion Commands
	}
}
