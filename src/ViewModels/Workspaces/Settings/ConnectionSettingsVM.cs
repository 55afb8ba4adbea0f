using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using Unity;

namespace iBardWpfClient.ViewModels.Workspaces.Settings
{
    /// <summary>
    /// Settings page for the transfer limits. The values are edited here and written to the
    /// profile only on save; a limit that is switched off is saved as 0, which means no limit.
    /// </summary>
    internal class ConnectionSettingsVM : BaseViewModel
    {
        private bool _isUploadLimited;
        private bool _isDownloadLimited;
        private int _uploadLimit;
        private int _downloadLimit;
        private ICommand _saveCommand;
        private SettingsService _settingsService;

        [InjectionMethod]
        public void Inject(SettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public bool IsUploadLimited
        {
            get { return _isUploadLimited; }
            set { Set(() => IsUploadLimited, ref _isUploadLimited, value); }
        }

        public bool IsDownloadLimited
        {
            get { return _isDownloadLimited; }
            set { Set(() => IsDownloadLimited, ref _isDownloadLimited, value); }
        }

        /// <summary>
        /// Kilobytes per second.
        /// </summary>
        public int UploadLimit
        {
            get { return _uploadLimit; }
            set { Set(() => UploadLimit, ref _uploadLimit, value); }
        }

        /// <summary>
        /// Kilobytes per second.
        /// </summary>
        public int DownloadLimit
        {
            get { return _downloadLimit; }
            set { Set(() => DownloadLimit, ref _downloadLimit, value); }
        }

        public ICommand SaveCommand
        {
            get { return LazyInit(ref _saveCommand, () => new RelayCommand(SaveSettings)); }
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            UploadLimit = _settingsService.UploadLimit;
            DownloadLimit = _settingsService.DownloadLimit;
            IsUploadLimited = UploadLimit > 0;
            IsDownloadLimited = DownloadLimit > 0;
        }

        private void SaveSettings()
        {
            _settingsService.UploadLimit = IsUploadLimited ? UploadLimit : 0;
            _settingsService.DownloadLimit = IsDownloadLimited ? DownloadLimit : 0;
        }
    }
}
