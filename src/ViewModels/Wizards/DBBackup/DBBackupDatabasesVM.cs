/*
 * Lets the user choose which databases reported by a SQL Server go into new backup tasks, by
 * moving entries between two observable lists. Fetching runs FetchDatabasesList through a
 * LongOperationWorker, whose start and end events turn the buttons off and then recompute them.
 * The server name, credentials and backup feature come from the shared VMBridge, which must be set
 * before the page opens. Databases that already have a backup task on the server stay in the
 * available list but are marked unavailable and cannot be moved. Every move raises change
 * notifications and recomputes the four button flags, and the validation indexer keeps the page
 * invalid until a fetch has succeeded and at least one database is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBard.SQLServerDatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using IBard.SQLServerDatabaseBackup.Exceptions;
using IBardHighLevel.UserActionsFacadeHelpers;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.Views.Helpers;
using Language;
using Utils;

namespace iBardWpfClient.ViewModels.Wizards.DBBackup
{
    public class DBBackupDatabasesVM : BaseViewModel
    {
        private ICommand _loadDatabasesFromServer;
        private ICommand _addSelected;
        private ICommand _addAll;
        private ICommand _remSelected;
        private ICommand _remAll;
        private bool _addSelectedEnabled;
        private bool _addAllEnabled;
        private bool _remSelectedEnabled;
        private bool _remAllEnabled;

        private readonly SmoWrapperFactory _smoWrapperFactory = new SmoWrapperFactory();

        /// <summary>
        /// Set true while a fetch runs, by the worker's start and end handlers wired in
        /// OnFirstOpen.
        /// </summary>
        private bool _isFetching;
        /// <summary>
        /// Becomes true after a fetch completes, and a connection failure leaves it unchanged. Only
        /// the SelectedDB validation reads it.
        /// </summary>
        private bool _wasFetched;
    
        public bool IsBusy
        {
            // Read straight from the worker; no change notification is raised for IsBusy.
            get { return _getDatabasesOperationWorker.LongOperationInProgress; }
        }
    
        public bool IsFetching
        {
            get {  return _isFetching; }
            set { Set(() => IsFetching, ref _isFetching, value); }
        }

        #region VM Bridge

        /// <summary>
        /// ViewModel bridge which connective together other ViewModels and using operational services
        /// </summary>
        public DBBackupViewModelsBridge VMBridge { private get; set; }

        #endregion

        #region Database lists

        //List of available to select databases
        private ObservableCollection<DatabaseEntry> _availableDB = new ObservableCollection<DatabaseEntry>();

        /// <summary>
        /// Collection of available to select databases
        /// </summary>
        public ObservableCollection<DatabaseEntry> AvailableDB
        {
            get { return _availableDB; }
            set { Set(() => AvailableDB, ref _availableDB, value); }
        }

        //List of databases selected to include in backup list

        private ObservableCollection<DatabaseEntry> _selectedDB = new ObservableCollection<DatabaseEntry>();

        /// <summary>
        /// Collection of databases selected to include in backup tasks
        /// </summary>
        public ObservableCollection<DatabaseEntry> SelectedDB
        {
            get { return _selectedDB; }
            set { Set(() => SelectedDB, ref _selectedDB, value); }
        }
        #endregion

        #region Databases selection

        /// <summary>
        /// Id of selected in UI database to add
        /// </summary>
        private int _selectedToAdd = -1;

        /// <summary>
        /// A pointer to selected in UI to add collection element
        /// </summary>
        public int SelectedToAdd
        {
            get { return _selectedToAdd; }
            // -1 means no row is picked. The setter recomputes the button flags but raises no
            // change notification for SelectedToAdd itself.
            set
            {
                _selectedToAdd = value;
                UpdateButtonsAvailability();
            }
        }

        /// <summary>
        /// Id of selected in UI database to remove
        /// </summary>
        private int _selectedToRemove = -1;

        /// <summary>
        /// A pointer to selected in UI to remove collection element
        /// </summary>
        public int SelectedToRemove
        {
            get { return _selectedToRemove; }
            // Same rule as SelectedToAdd: -1 means no row, and only the button flags are
            // recomputed.
            set
            {
                _selectedToRemove = value;
                UpdateButtonsAvailability();
            }
        }
        #endregion

        #region ButtonsActivity
        public bool AddSelectedEnabled
        {
            get { return _addSelectedEnabled; }
            set { Set(() => AddSelectedEnabled, ref _addSelectedEnabled, value); }
        }

        public bool AddAllEnabled
        {
            get { return _addAllEnabled; }
            set { Set(() => AddAllEnabled, ref _addAllEnabled, value); }
        }

        public bool RemSelectedEnabled
        {
            get { return _remSelectedEnabled; }
            set { Set(() => RemSelectedEnabled, ref _remSelectedEnabled, value); }
        }

        public bool RemAllEnabled
        {
            get { return _remAllEnabled; }
            set { Set(() => RemAllEnabled, ref _remAllEnabled, value); }
        }
        #endregion
    
        #region Commands
        /// <summary>
        /// Command for loading databases from server 
        /// </summary>
        public virtual ICommand LoadDatabasesFromServer
        {
            get
            {
                return LazyInit(ref _loadDatabasesFromServer,
                    () => new RelayCommand(RefreshDatabasesList)
                );
            }
        }

        /// <summary>
        /// Command for adding selected database to list
        /// </summary>
        public virtual ICommand AddSelected
        {
            get
            {
                return LazyInit(ref _addSelected,
                    () => new RelayCommand(AddSelectedDB)
                );
            }
        }

        /// <summary>
        /// Command for adding all databases to list
        /// </summary>
        public virtual ICommand AddAll
        {
            get
            {
                return LazyInit(ref _addAll,
                    () => new RelayCommand(AddAllDB)
                );
            }
        }

        /// <summary>
        /// Command for removing selected database from list
        /// </summary>
        public virtual ICommand RemSelected
        {
            get
            {
                return LazyInit(ref _remSelected,
                    () => new RelayCommand(RemSelectedDB)
                );
            }
        }

        /// <summary>
        /// Command for removing all databases from list
        /// </summary>
        public virtual ICommand RemAll
        {
            get
            {
                return LazyInit(ref _remAll,
                    () => new RelayCommand(RemAllDB)
                );
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Error's validation for grid in Server Config tab
        /// </summary>
        /// <param name="columnName">Current error's column name</param>
        /// <returns></returns>
        public override string this[string columnName]
        {
            get
            {
                // An empty result means no error. Only the SelectedDB column is checked, and
                // OnValidated runs for every column asked.
                string result = "";
                switch (columnName)
                {
                    case "SelectedDB":
                        //Validation for databases selections
                        if (SelectedDB.Count == 0 || !_wasFetched)
                        {
                            // Stays invalid while the list is empty or no fetch has succeeded, for
                            // example right after a connection failure.
                            result = Resource.OBCKP_SelectedDatabasesErrorMessage;
                            ErrorCollection.AddError(columnName, result);
                        }
                        else
                        {
                            ErrorCollection.RemoveError(columnName);
                        }
                        break;
                }

                OnValidated(null);
                return result;
            }
        }

        #endregion

        protected override void OnFirstOpen()
        {
            // Replaces the worker created by the field initializer with one whose start and end
            // events set IsFetching and the button flags. The handlers are attached before the
            // first RefreshDatabasesList, so that fetch also turns the buttons off.
            _getDatabasesOperationWorker = new LongOperationWorker();
            _getDatabasesOperationWorker.LongTaskStart += (_, __) =>
                                                              {
                                                                  IsFetching = true;
                                                                  DisableButtons();
                                                              };
            _getDatabasesOperationWorker.LongTaskEnded += (_, __) =>
                                                              {
                                                                  IsFetching = false;
                                                                  UpdateButtonsAvailability();
                                                              };

            // Initialized before the first fetch, which uses the factory's Wrapper in
            // FixPermissions.
            _smoWrapperFactory.Initialize();
            RefreshDatabasesList();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            // Fetches again on every visit, so the current server and credentials from the bridge
            // are used.
            RefreshDatabasesList();
        }

        /// <summary>
        /// Fetches server credentials and databases list to fill view
        /// </summary>
        private void FetchDatabasesList()
        {
            // The lock stops two fetches from building and assigning the lists at the same time.
            lock (_refreshLocker)
            {
                ICollection<DatabaseEntry> dbList = new List<DatabaseEntry>();
                try
                {
                    // SQL Server authentication passes the bridge's login and password. Any other
                    // type calls the overload that takes only the server name.
                    if (VMBridge.AuthenticationType == AuthenticationType.SqlServerAuthentication)
                    {
                        dbList = VMBridge.SQLBackupFeature.SQLServerInfo.GetDatabases(VMBridge.SelectedSQLServer, VMBridge.ServerLogin, VMBridge.ServerPassword);
                    }
                    else
                    {
                        dbList = VMBridge.SQLBackupFeature.SQLServerInfo.GetDatabases(VMBridge.SelectedSQLServer);
                    }

                    // Runs only after the list was fetched. Its own failures are logged and do not
                    // stop the fetch.
                    FixPermissions();
                }
                catch (ServerConectionFailedException ex)
                {
                    // On a connection failure the error is shown, both lists are emptied and
                    // _wasFetched is not set, so validation keeps failing until a later fetch
                    // succeeds.
                    Logger.WriteException(ex);
                    MessageBoxHelper.ShowError(Resource.SQL_DBConnectionExceptionMessage);
                    ClearAllDatabases();
                    return;
                }

                // These are the backup tasks already configured for this server. They are used
                // both to prune selections and to mark entries.
                ICollection<IDatabaseBackupTask> tasks = VMBridge.SQLBackupFeature.BackupConfiguration.GetAllTasksFromServer(VMBridge.SelectedSQLServer);

                ObservableCollection<DatabaseEntry> observableDBList = new ObservableCollection<DatabaseEntry> ();

                // Selections that this server does not list, or already backs up, are dropped.
                SelectedDB = new ObservableCollection<DatabaseEntry>(SelectedDB.Where(selected =>
                    dbList.Any(db => db.DatabaseName == selected.DatabaseName) && !tasks.Any(db => db.DatabaseName == selected.DatabaseName)));

                // Example: the server lists A, B and C, a task exists for B, and SelectedDB held A
                // and D. SelectedDB becomes [A], and the available list becomes B (marked as
                // already backed up) and C.
                foreach (var item in dbList)
                {
                    // Databases kept in SelectedDB are left out, so no name appears in both lists.
                    if (!SelectedDB.Any(db => db.DatabaseName == item.DatabaseName))
                    {
                        if (tasks.Any(db => db.DatabaseName == item.DatabaseName))
                        {
                            // The entry stays visible, but SelectDB and UpdateButtonsAvailability
                            // check IsBackupAvailable, so it cannot be selected.
                            item.Message = Resource.AlreadyWithBackupStatus;
                            item.IsBackupAvailable = false;
                            
                            observableDBList.Add(item);
                        }
                        else
                        {
                            observableDBList.Add(item);
                        }
                    }
                }

                AvailableDB = observableDBList;
                _wasFetched = true;
                // Raised once _wasFetched is true, so a re-read of the SelectedDB validation sees
                // the completed fetch. The setter's notification above fired before that flag was
                // set.
                RaisePropertyChanged(() => SelectedDB);
            }
        }

        /// <summary>
        /// Clears data when server doesn't respond
        /// </summary>
        private void ClearAllDatabases()
        {
            // Empties both existing collections in place through DispatcherExt.Invoke instead of
            // assigning new ones.
            DispatcherExt.Invoke(() =>
            {
                SelectedDB.Clear();
                AvailableDB.Clear();
            });
        }

        private void DisableButtons()
        {
            // All four flags go off when a fetch starts, and UpdateButtonsAvailability turns them
            // back on when it ends.
            AddAllEnabled = false;
            AddSelectedEnabled = false;
            RemSelectedEnabled = false;
            RemAllEnabled = false;
        }

        /// <summary>
        /// Refreshes databses list
        /// </summary>
        private readonly object _refreshLocker = new object();
        /// <summary>
        /// Created here so IsBusy and RefreshDatabasesList have a worker before OnFirstOpen
        /// replaces it.
        /// </summary>
        private LongOperationWorker _getDatabasesOperationWorker = new LongOperationWorker();
        
        private void RefreshDatabasesList()
        {
            // FetchDatabasesList runs as the worker's long operation, between its LongTaskStart
            // and LongTaskEnded events.
            _getDatabasesOperationWorker.DoLongOperation(FetchDatabasesList);
        }

        private bool SelectDB(int? id)
        {
            // Moves the entry at id from the available list to the selected list and returns true.
            // It returns false for null, -1 or an entry marked unavailable, and then leaves both
            // lists unchanged.
            if (id != null && id != -1 && _availableDB[(int)id].IsBackupAvailable)
            {
                _selectedDB.Add(_availableDB[(int)id]);
                _availableDB.RemoveAt((int)id);
                return true;
            }
            return false;
        }

        private void FixPermissions()
        {
            try
            {
                // Uses the same credentials choice as the fetch. Every exception is logged and
                // swallowed, so a permission failure never aborts the fetch.
                if (VMBridge.AuthenticationType == AuthenticationType.SqlServerAuthentication)
                {
                    _smoWrapperFactory.Wrapper.FixPermissions(
                        VMBridge.SelectedSQLServer, VMBridge.ServerLogin, VMBridge.ServerPassword
                        );
                }
                else
                {
                    _smoWrapperFactory.Wrapper.FixPermissions(VMBridge.SelectedSQLServer);
                }

            }
            catch (Exception exp)
            {
                Logger.WriteException(exp);
            }
        }

        private void DeselectDB(int? id)
        {
            // Moves the entry at id back to the end of the available list. Unlike SelectDB, it
            // checks no availability flag and returns nothing.
            if (id != null && id != -1)
            {
                _availableDB.Add(_selectedDB[(int)id]);
                _selectedDB.RemoveAt((int)id);
            }
        }

        private void AddAllDB()
        {
            for (var i = 0; i < AvailableDB.Count; i++)
            {
                // When an entry moves, the next one shifts into index i, so i steps back to check
                // it again. Example: available [A, B (unavailable), C] moves A and C and leaves
                // [B].
                if (SelectDB(i))
                    i--;
            }
            UpdateViewLists();
        }

        private void RemAllDB()
        {
            while (SelectedDB.Count > 0)
            {
                // Always takes index 0 until the list is empty. Each entry goes to the end of the
                // available list, so their selected order is kept.
                DeselectDB(0);
            }
            UpdateViewLists();
        }
        #region Commands Handlers

        /// <summary>
        /// Adds selected database to backup tasks for selected servers
        /// </summary>
        public void AddSelectedDB()
        {
            SelectDB(SelectedToAdd);

            if (_availableDB.Count == 0)
            {
                // Writes the field rather than the property, resetting to -1 once nothing is left,
                // so UpdateButtonsAvailability, called from UpdateViewLists, does not index an
                // empty list.
                _selectedToAdd = -1;
            }

            UpdateViewLists();
        }

        /// <summary>
        /// Removes selected database from backup tasks 
        /// </summary>
        public void RemSelectedDB()
        {
            DeselectDB(SelectedToRemove);
            UpdateViewLists();
        }

        /// <summary>
        /// Updates lists of available databases
        /// </summary>
        private void UpdateViewLists()
        {
            // Raising the properties makes bindings read them again, and that includes the
            // SelectedDB validation in the indexer.
            RaisePropertyChanged(() => AvailableDB);
            RaisePropertyChanged(() => SelectedDB);

            UpdateButtonsAvailability();
        }

        private void UpdateButtonsAvailability()
        {
            // AddAllEnabled ends true only if at least one available entry is not marked
            // unavailable. An empty or null list turns it off.
            if (AvailableDB != null && AvailableDB.Count > 0)
            {
                foreach (var item in AvailableDB)
                {
                    if (item.IsBackupAvailable)
                    {
                        AddAllEnabled = true;
                        break;
                    }
                    AddAllEnabled = false;
                }
            }
            else
            {
                AddAllEnabled = false;
            }
            RemAllEnabled = SelectedDB != null && SelectedDB.Count > 0;

            RemSelectedEnabled = SelectedToRemove != -1;
            // The -1 test comes first, so the list is never indexed with -1.
            AddSelectedEnabled = ((SelectedToAdd != -1) && AvailableDB[SelectedToAdd].IsBackupAvailable);
        }

        #endregion
    }
}
