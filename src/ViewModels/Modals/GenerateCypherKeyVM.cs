/*
 * Backs a window for saving an encryption key to a file. GeneratedKey holds the key bytes and
 * IsKeyReady marks them usable, while the user picks a target file through a save dialog.
 * IsReadyToSave is recomputed whenever KeyPath or IsKeyReady changes and is true only when both a
 * non-empty path and a ready key exist. The save command passes the key bytes, path and
 * RememberKey flag to SettingsService and then closes the window. Closing resets the fields, with
 * RememberKey set to true.
 */
using System.IO;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using Unity;
using Microsoft.Win32;

namespace iBardWpfClient.ViewModels.Modals
{
    class GenerateCypherKeyVM : WindowViewModel
    {
        /// <summary>
        /// Unity calls this when it builds the object up, supplying the SettingsService that
        /// SaveKey needs.
        /// </summary>
        [InjectionMethod]
        public void Inject(SettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        #region Commands
        public ICommand SaveKeyCommand
        {
            get
            {
                return LazyInit(ref _saveKeyCommand, () =>
                    new RelayCommand(() =>
                        {
                            // SaveKey writes only when IsReadyToSave is true, but the window
                            // closes either way, so a click without a path or a ready key closes
                            // without saving.
                            SaveKey();
                            Close();
                        }));
            }
        }

        public ICommand SelectLocalizationCommand
        {
            get
            {
                return LazyInit(ref _selectLocalizationCommand, () =>
                    new RelayCommand(() =>
                        {
                            var dialog = new SaveFileDialog
                                {
                                    FileName = "iBard24.key",
                                    DefaultExt = "key",
                                    AddExtension = true
                                };

                            // ShowDialog returns a nullable bool, and only an explicit true
                            // updates KeyPath, so cancelling keeps any earlier path.
                            if (dialog.ShowDialog() == true)
                                KeyPath = dialog.FileName;
                        }));
            }
        }
        #endregion
        #region Binding

        public string KeyPath
        {
            get { return _keyPath; }
            set 
            { 
                _keyPath = value;
                // For example, choosing a path while IsKeyReady is false leaves IsReadyToSave
                // false, and it turns true once IsKeyReady is set.
                CheckSaveAvailability();
                RaisePropertyChanged(() => KeyPath); 
            }
        }

        public bool RememberKey
        {
            get { return _rememberKey; }
            set { Set(() => RememberKey, ref _rememberKey, value); }
        }

        private MemoryStream _generatedKey = new MemoryStream();
        public MemoryStream GeneratedKey
        {
            get { return _generatedKey; }
            set { Set(() => GeneratedKey, ref _generatedKey, value); }
        }

        public bool IsKeyReady
        {
            get { return _isKeyReady; }
            // Readiness is recomputed as for KeyPath, so a path picked before the key is ready
            // counts once it is.
            set
            {
                Set(() => IsKeyReady, ref _isKeyReady, value);
                CheckSaveAvailability();
            }
        }

        public bool IsReadyToSave
        {
            get { return _isReadyToSave; }
            set { Set(() => IsReadyToSave, ref _isReadyToSave, value); }
        }

        public int ProgressStep
        {
            get { return _progressStep; }
            set { Set(() => ProgressStep, ref _progressStep, value); }
        }

        public double ProgressDegree
        {
            get { return _progressDegree; }
            set { Set(() => ProgressDegree, ref _progressDegree, value); }
        }
        #endregion

        #region Overrides
        protected override void OnClose()
        {
            base.OnClose();
            // Each reset of IsKeyReady and KeyPath reruns CheckSaveAvailability, which leaves
            // IsReadyToSave false. RememberKey ends up true here, while a new instance starts with
            // it false.
            IsKeyReady = false;
            IsReadyToSave = false;
            GeneratedKey = new MemoryStream();
            ProgressStep = 0;
            KeyPath = string.Empty;
            ProgressDegree = 0;
            RememberKey = true;
        }
        #endregion

        #region Privates
        private void CheckSaveAvailability()
        {
            IsReadyToSave = !string.IsNullOrEmpty(KeyPath) && IsKeyReady;
        }

        private void SaveKey()
        {
            if (IsReadyToSave)
            {
                // MemoryStream.ToArray copies the whole buffer contents no matter where the stream
                // position is.
                _settingsService.SaveCryptoKey(KeyPath, GeneratedKey.ToArray(), RememberKey);
            }
        }

        private bool _isKeyReady;
        private int _progressStep;
        private bool _rememberKey;
        private string _keyPath;
        private bool _isReadyToSave;
        private double _progressDegree;
        private ICommand _saveKeyCommand;
        private ICommand _selectLocalizationCommand;
        private SettingsService _settingsService;
        #endregion
    }
}
