/*
 * Backs the connection step of the database backup wizard: the SQL Server instance, the
 * authentication type, the credentials and the remote destination folder. On first open it starts
 * fetching the server list through VMBridge and sets the destination folder to the profile
 * default. The fetch is guarded by a lock and the ServerListFetched flag. It merges servers into
 * the list without duplicates and chooses a selection, and setting the flag at the end raises
 * notifications for all dependent properties. The indexer validates one property per call,
 * recording or clearing errors in ErrorCollection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Windows;
using IBard.SQLServerDatabaseBackup.Exceptions;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardHighLevel.UserActionsFacadeHelpers;
using Language;
using ServiceClientCommon;

namespace iBardWpfClient.ViewModels.Wizards.DBBackup
{
    public class DBBackupConnectionVM : BaseViewModel
    {
        /// <summary>
        /// Becomes true when a fetch attempt ends, whether or not it succeeded, and stops any later
        /// fetch.
        /// </summary>
        bool _serverListFetched;
        private readonly object _fetchServerListLock = new object();
        /// <summary>
        /// Filled in place during the fetch, so adding items raises no change notification by
        /// itself.
        /// </summary>
        List<string> _serversList = new List<string>();
        string _login;
        string _password;
        string _iBardPath;
        AuthenticationType _authenticationType;
        string _selectedServer;
        ICommand _selectIBardPath;

        /// <summary>
        /// Must be assigned before the first open, because FetchServerList reads the SQL backup
        /// feature through it.
        /// </summary>
        public DBBackupViewModelsBridge VMBridge { private get; set; }

        public virtual ICommand SelectIBardPath
        {
            get
            {
                // Opens the remote browser in folder-only mode; IBardPath changes only when the
                // dialog ends with Ok, and a cancel leaves the current folder.
                return this.LazyInit(ref _selectIBardPath,
                                     () => new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() =>
                                         {
                                             RemoteContentWindowVM remoteContentWindowVM = VMContainer.Resolve<RemoteContentWindowVM>();
                                             remoteContentWindowVM.RemoteAction = RemoteContentAction.FolderSelectionOnly;
                                             remoteContentWindowVM.OpenDialog();

                                             if (remoteContentWindowVM.DialogResult == OkCancelDialogResult.Ok)
                                             {
                                                 IBardPath = remoteContentWindowVM.SelectedPath;
                                             }
                                         }));
            }
        }

        public List<string> ServersList
        {
            get
            {
                return _serversList;
            }
            set
            {
                // Set returns true only when the reference changed, and only then is
                // EmptyServersList re-announced.
                if (Set(() => ServersList, ref _serversList, value))
                {
                    RaisePropertyChanged(() => EmptyServersList);
                }
            }
        }

        /// <summary>
        /// False until the fetch ends, even though the list starts empty, so an empty result is
        /// reported only after a real attempt.
        /// </summary>
        public bool EmptyServersList { get { return ServersList.Count == 0 && ServerListFetched; } }

        public string SelectedServer
        {
            get { return _selectedServer; }
            set
            {
                // Once a server is chosen, assigning null is ignored: the selection can be
                // switched to another server but not cleared.
                if (_selectedServer != null && value == null)
                {
                    return;
                }

                Set(() => SelectedServer, ref _selectedServer, value);
            }

        }
        
        public AuthenticationType AuthenticationType
        {
            get
            {
                return _authenticationType;
            }

            set
            {
                // Login and Password are re-announced because their validation in the indexer
                // depends on the authentication type.
                if (Set(() => AuthenticationType, ref _authenticationType, value))
                {
                    RaisePropertyChanged(() => Login);
                    RaisePropertyChanged(() => Password);
                }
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
                Set(() => Login, ref _login, value);
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                Set(() => Password, ref _password, value);               
            }
        }

        public string IBardPath
        {
            get
            {
                return _iBardPath;
            }
            set
            {
                Set(() => IBardPath, ref _iBardPath, value);
            }
        }

        public bool ServerListFetched
        {
            get {
                return _serverListFetched; 
            }
            set
            {
                // Every property derived from the fetch state is re-raised, including ServersList
                // and SelectedServer, which were filled while the flag was false.
                if (Set(() => ServerListFetched, ref _serverListFetched, value))
                {
                    RaisePropertyChanged(() => ServerListFetchedFailed);
                    RaisePropertyChanged(() => ServerListFetchedSucces);
                    RaisePropertyChanged(() => ServersList);
                    RaisePropertyChanged(() => EmptyServersList);
                    RaisePropertyChanged(() => SelectedServer);
                }
            }
        }

        /// <summary>
        /// Both flags are false before the fetch ends; afterward exactly one is true, depending on
        /// whether any server was found.
        /// </summary>
        public bool ServerListFetchedFailed { get { return _serverListFetched && EmptyServersList; } }
        public bool ServerListFetchedSucces { get { return _serverListFetched && !EmptyServersList; } }
        
        #region BaseViewModel and IDataErrorInfo Members
        protected override void OnFirstOpen()
        {
            base.OnFirstOpen();

            // The fetch is started without waiting for it, so IBardPath below is set straight
            // away.
            FetchServerList();

            IServiceFacade m_serviceFacade = ModelContainer.Resolve<IServiceFacade>();
            // At first open the profile's default backup folder replaces any IBardPath already
            // set.
            IBardPath = m_serviceFacade.ProfileConfiguration.DefaultBackupFolder;
        }

        private void FetchServerList()
        {
            LongOperationWorker fetchServersListLongOperationWorker = new LongOperationWorker();
            // The lock plus the flag check make any later call return without fetching once a
            // fetch has finished.
            fetchServersListLongOperationWorker.DoLongOperation(() =>
            {
                lock (_fetchServerListLock)
                {
                    if (ServerListFetched)
                    {
                        return;
                    }

                    try
                    {
                        // Only servers not already in the list are added, so repeated names appear
                        // once.
                        foreach (string server in VMBridge.SQLBackupFeature.SQLServerInfo.GetServers())
                        {
                            if (!ServersList.Contains(server))
                            {
                                ServersList.Add(server);
                            }
                        }

                        ServersList = ServersList;

                        // An existing selection is kept if it is in the list; otherwise the first
                        // server is chosen. For example, with X selected and a list of [Y, Z], the
                        // selection becomes Y, and with an empty list it stays as it was.
                        if (SelectedServer!=null && ServersList.Contains(SelectedServer))
                        {
                            SelectedServer = SelectedServer;
                        }
                        else if (ServersList.Count > 0)
                        {
                            SelectedServer = ServersList[0];
                        }
                    }
                    catch (SMOLibraryNotInstalledException)
                    {
                        //Nothing to be done TTP#531302
                    }
                    finally
                    {
                        // Runs also when SMOLibraryNotInstalledException is swallowed above; with
                        // an empty list, EmptyServersList and ServerListFetchedFailed then become
                        // true.
                        ServerListFetched = true;
                    }

                }

            });
        }

        public override string this[string columnName]
        {
            get
            {
                // An empty string means the checked column is valid; otherwise it holds the
                // localized message returned to the binding.
                string warningMsg = "";

                // columnName is compared with property names, and each branch records or clears
                // the error for that name in ErrorCollection.
                if (columnName == "IBardPath")
                {
                    if (string.IsNullOrEmpty(IBardPath))
                    {
                        warningMsg = Resource.OBCKP_IBardPathErrorMessage;
                        ErrorCollection.AddError(columnName, warningMsg);
                    }
                    else
                    {
                        ErrorCollection.RemoveError(columnName);
                    }
                }

                if (columnName == "Login")
                {
                    // A login is required only for SQL Server authentication; any other type
                    // clears the Login error.
                    if (AuthenticationType == AuthenticationType.SqlServerAuthentication &&
                        string.IsNullOrEmpty(Login))
                    {
                        warningMsg = Resource.OBCKP_ServerLoginErrorMessage;
                        ErrorCollection.AddError(columnName, warningMsg);
                    }
                    else
                    {
                        ErrorCollection.RemoveError(columnName);
                    }
                }

                if (columnName == "Password")
                {
                    // The same rule as for Login: the password is mandatory only for SQL Server
                    // authentication.
                    if (AuthenticationType == AuthenticationType.SqlServerAuthentication &&
                        string.IsNullOrEmpty(Password))
                    {
                        warningMsg = Resource.OBCKP_ServerPasswordErrorMessage;
                        ErrorCollection.AddError(columnName, warningMsg);
                    }
                    else
                    {
                        ErrorCollection.RemoveError(columnName);
                    }
                }

                if (columnName == "SelectedServer")
                {
                    // A null or empty server name counts as missing.
                    if (string.IsNullOrEmpty(SelectedServer))
                    {
                        warningMsg = Resource.OBCKP_ServerErrorMessage;
                        ErrorCollection.AddError(columnName, warningMsg);
                    }
                    else
                    {
                        ErrorCollection.RemoveError(columnName);
                    }
                }

                // Runs after every check, whatever column was asked for, with a null argument.
                OnValidated(null);
                return warningMsg;
            }
        }
        #endregion          
    }
}
