/*
 * Panel view model that shows the auto-updater's state and offers download, restart and upgrade
 * actions. On open it subscribes to the updater's StateChanged event, and it starts a check when
 * none has run or the last one found nothing newer. On close it unsubscribes. Each command clears
 * its own enabled flag when run, and every StateChanged event sets all three flags again and
 * raises notifications for version, progress and state. The newest version is read lazily through
 * LongBindingSet, which is registered at injection time.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using ServiceClientCommon;
using Utils;
using iBardWpfClient.Helpers;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using WpfUtil.LongBindingCache;

namespace iBardWpfClient.ViewModels.Items
{
    internal class NewVersionPanelVM : BaseViewModel
    {
        /// <summary>
        /// These enabled flags start true and also serve as the CanExecute results of the matching
        /// commands.
        /// </summary>
        private bool _isRestartEnabled = true;
        private bool _isUpgradeNowEnabled = true;
        private bool _isDownloadNewVersionEnabled = true;
        /// <summary>
        /// Counts Register calls against UnRegister calls, so that the event handler is attached
        /// once however many users share this instance.
        /// </summary>
        private int _registerCounter;
        private ICommand _restartCommand;
        private ICommand _downloadNewVersionCommand;
        private ICommand _upgradeNowCommand;
        private AutoUpdaterService _autoupdaterService;

        #region Constructor

        [InjectionMethod]
        public void Inject(AutoUpdaterService autoupdaterService)
        {
            _autoupdaterService = autoupdaterService;
            // The loader reads NewestVersion on demand. When a value arrives,
            // IsNewerVersionAvailable is raised so that bindings depending on it refresh.
            LongBindingSet.RegisterPropertyToLoad("AvailableVersion", () => _autoupdaterService.NewestVersion,
                                                  () =>
                                                  this.RaisePropertyChanged(() => IsNewerVersionAvailable), true);
        }

        #endregion

        #region BaseViewModel startup

        protected override void OnOpen()
        {
            base.OnOpen();
            Register();
            // Only these two states start a new check. Any other state, such as
            // NewVersionDownloaded, leaves the updater as it is.
            if (_autoupdaterService.DownloaderState == DownloaderState.NeverChecked ||
                _autoupdaterService.DownloaderState == DownloaderState.NoNewerVersionAvailable)
            {
                _autoupdaterService.CheckAndDownloadNow();
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
            UnRegister();
        }

        #endregion

        #region Register and unregister

        /// <summary>
        /// We want to listen to the events from AutoupdaterService only if we are showing this panel!
        /// </summary>
        public void Register()
        {
            // any code might signal this VM, however, we are interested only in signals when the VM is present on GUI
            if (_registerCounter++ == 0)
            {
                // Only the call that finds the counter at zero attaches the handler. For example,
                // two calls move the counter from 0 to 1 to 2, but only the first one subscribes.
                _autoupdaterService.StateChanged += OnAutoupdaterServiceStateChanged;
            }
        }

        public void UnRegister()
        {
            // any code which uses this VM might signal its need for disposal in a case when the VM is still on GUI
            if (--_registerCounter == 0)
            {
                // Detaches only when the count returns to zero. After two Register calls, the
                // first UnRegister (2 to 1) keeps listening and the second (1 to 0) stops, so
                // calls must stay balanced with Register.
                _autoupdaterService.StateChanged -= OnAutoupdaterServiceStateChanged;
            }
        }

        #endregion

        #region Eventhandlers

        /// <summary>
        /// Any state change ends the wait for whichever command was run. All three actions become
        /// enabled again, and the displayed values are re-read from the service.
        /// </summary>
        private void OnAutoupdaterServiceStateChanged(object sender, EventArgs e)
        {
            IsRestartEnabled = true;
            IsDownloadNewVersionEnabled = true;
            IsUpgradeNowEnabled = true;
            RaisePropertyChanged(() => AvailableVersion);
            RaisePropertyChanged(() => DownloadProgress);
            RaisePropertyChanged(() => DownloaderState);
        }

        #endregion

        #region Properties

        public DownloaderState DownloaderState
        {
            get { return _autoupdaterService.DownloaderState; }
        }

        public bool IsNewerVersionAvailable
        {
            get { return _autoupdaterService.DownloaderState == DownloaderState.NewerVersionAvailable; }
        }

        public Version AvailableVersion
        {
            // Returns the value that LongBindingSet caches under the key registered in Inject,
            // cast to Version.
            get { return (Version) LongBindingSet.Value("AvailableVersion", true); }
        }

        public Version CurrentVersion
        {
            get { return AppService.Version; }
        }

        public int DownloadProgress
        {
            get { return _autoupdaterService.DownloadProgress; }
        }

        public bool IsRestartEnabled
        {
            get { return _isRestartEnabled; }
            set { Set(() => IsRestartEnabled, ref _isRestartEnabled, value); }
        }

        public bool IsUpgradeNowEnabled
        {
            get { return _isUpgradeNowEnabled; }
            set { Set(() => IsUpgradeNowEnabled, ref _isUpgradeNowEnabled, value); }
        }

        public bool IsDownloadNewVersionEnabled
        {
            get { return _isDownloadNewVersionEnabled; }
            set { Set(() => IsDownloadNewVersionEnabled, ref _isDownloadNewVersionEnabled, value); }
        }

        #endregion

        #region Commands

        public ICommand DownloadNewVersionCommand
        {
            get
            {
                return this.LazyInit(ref _downloadNewVersionCommand,
                                     () =>
                                     new RelayCommand(
                                         () =>
                                         {
                                             // The flag is cleared first so the command cannot run
                                             // again until the next StateChanged event sets it
                                             // back.
                                             IsDownloadNewVersionEnabled = false;
                                             // The check and download run on a BackgroundWorker
                                             // thread so the UI thread is not blocked. Completion
                                             // is seen only through the service's StateChanged
                                             // event, since no worker completion handler is
                                             // attached.
                                             BackgroundWorker worker = new BackgroundWorker();
                                             worker.DoWork +=
                                                 (param0, param1) => _autoupdaterService.CheckAndDownloadNow();
                                             worker.RunWorkerAsync();
                                         }, () => IsDownloadNewVersionEnabled));
            }
        }

        public ICommand RestartCommand
        {
            get
            {
                return this.LazyInit(ref _restartCommand,
                                     () =>
                                     new RelayCommand(
                                         () =>
                                         {
                                             // Stays disabled until the updater raises
                                             // StateChanged.
                                             IsRestartEnabled = false;
                                             _autoupdaterService.SignalRestart();
                                         }, () => IsRestartEnabled));
            }
        }

        public ICommand UpgradeNowCommand
        {
            get
            {
                return this.LazyInit(ref _upgradeNowCommand,
                                     () =>
                                     new RelayCommand(
                                         () =>
                                         {
                                             IsUpgradeNowEnabled = false;
                                             // The service's major-version path is resolved
                                             // against the installation folder into a full path,
                                             // which is then logged, opened with
                                             // ProcessHelper.OpenBrowser and followed by a restart
                                             // signal. Unlike the dialog version of this command,
                                             // the panel stays open afterwards.
                                             String jnlpPath =
                                                 Path.GetFullPath(
                                                     Path.Combine(AssemblyHelper.GetInstallationPath(),
                                                                  _autoupdaterService.MajorVersionPath));
                                             Logger.WriteText(jnlpPath);
                                             ProcessHelper.OpenBrowser(jnlpPath);
                                             _autoupdaterService.SignalRestart();
                                         }, () => IsUpgradeNowEnabled));
            }
        }

        #endregion
    }
}
