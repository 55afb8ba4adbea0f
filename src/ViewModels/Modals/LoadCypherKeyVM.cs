namespace iBardWpfClient.ViewModels.Modals
{
    using System.Windows.Input;

    using GalaSoft.MvvmLight.CommandWpf;
    using global::Language;
    using iBardWpfClient.ViewModels.General;
    using iBardWpfClient.ViewModels.Helpers;
    using iBardWpfClient.Services;

    using Unity;
    using Microsoft.Win32;

    internal class LoadCypherKeyVM : WindowViewModel
    {
        #region Fields

        private bool _rememberKey;

        private string _keyPath;

        private bool _isReadyToLoad;

        private ICommand _loadKeyCommand;

        private ICommand _selectLocalizationCommand;

        private SettingsService _settingsService;
        #endregion

        #region Bindings

        /// <summary>
        /// Binding for load key command.
        /// </summary>
        public ICommand LoadKeyCommand
        {
            get
            {
                // The command is built on first access and reused afterwards.
                return this.LazyInit(ref _loadKeyCommand, () => new RelayCommand(() =>
                {
                    try
                    {
                        // Close runs only if loading did not throw; a CryptoFileException leaves
                        // the dialog open with its message, and any other exception is not caught
                        // here.
                        LoadKey();
                        Close();
                    }
                    catch (IBardCoreStructure.RemoteCommunication.Exceptions.CryptoExceptions.CryptoFileException e)
                    {
                        MessageBoxHelper.ShowError(e.Message);
                    }
                }));
            }
        }

        /// <summary>
        /// Binding for select localization command.
        /// </summary>
        public ICommand SelectLocalizationCommand
        {
            get
            {
                return this.LazyInit(ref _selectLocalizationCommand, () => new RelayCommand(() =>
                {
                    // DefaultExt with AddExtension appends "key" when the user types a name
                    // without an extension.
                    var fileDialog = new OpenFileDialog
                                         {
                                             DefaultExt = "key",
                                             AddExtension = true
                                         };

                    var response = fileDialog.ShowDialog();
                    // ShowDialog returns a nullable bool, so cancel (false) and no result (null)
                    // both leave KeyPath as it was.
                    if (response == true)
                    {
                        KeyPath = fileDialog.FileName;
                    }
                }));
            }
        }

        /// <summary>
        /// Gets or sets path of localization file.
        /// </summary>
        public string KeyPath
        {
            get
            {
                return _keyPath;

            }

            set
            {
                _keyPath = value;
                // Readiness is recomputed on every path change, so IsReadyToLoad always follows
                // whether KeyPath is empty.
                CheckSaveAvailability();
                RaisePropertyChanged(() => KeyPath);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [remember localization].
        /// </summary>
        /// <value>
        /// <c>true</c> if [remember localization] otherwise, <c>false</c>.
        /// </value>
        public bool RememberKey
        {
            get { return _rememberKey; }
            set { Set(() => RememberKey, ref _rememberKey, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is ready to make some changes.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is ready to load localization otherwise, <c>false</c>.
        /// </value>
        public bool IsReadyToLoad
        {
            get { return _isReadyToLoad;  }
            set { Set(() => IsReadyToLoad, ref _isReadyToLoad, value); }
        }
        #endregion

        #region Overriden methods

        /// <summary>
        /// Raises the <see cref="E:Open" /> event.
        /// </summary>
        protected override void OnOpen()
        {
            base.OnOpen();
            // Each open resets the dialog, so a path or choice from a previous open is not reused;
            // setting KeyPath to empty also keeps IsReadyToLoad false.
            IsReadyToLoad = false;
            RememberKey = true;
            KeyPath = string.Empty;
        }

        #endregion

        #region Additional methods

        [InjectionMethod]
        public void Inject(SettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        private void CheckSaveAvailability()
        {
            IsReadyToLoad = !string.IsNullOrEmpty(KeyPath);
        }

        private void LoadKey()
        {
            // With an empty path nothing is loaded, yet the load command still goes on to close
            // the dialog.
            if (IsReadyToLoad)
            {
                _settingsService.LoadCryptoKey(KeyPath, RememberKey);
            }
        }
        #endregion
    }
}
