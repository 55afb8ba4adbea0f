/*
 * Dialog view model meant to appear only once the auto-updater has finished downloading a new
 * version. In any other updater state the dialog cancels its own opening. Its single command
 * starts the upgrade, signals a restart and closes the dialog with a positive result. Inject must
 * run before the dialog opens, because OnOpen reads the updater's state.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using iBardWpfClient.Helpers;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using ServiceClientCommon;

namespace iBardWpfClient.ViewModels.Dialogs
{
    internal class NewVersionVM : WindowViewModel
    {
        private string _message;
        private ICommand _upgradeNowCommand;
        private AutoUpdaterService _updaterService;

        #region Constructor

        [InjectionMethod]
        public void Inject(AutoUpdaterService updaterService)
        {
            _updaterService = updaterService;
        }

        #endregion

        #region Properties

        public ICommand UpgradeNowCommand
        {
            get
            {
                // Created on first access and then reused. MajorVersionPath is combined with the
                // installation folder and passed through GetFullPath, so a relative value becomes
                // an absolute path before it is opened. The restart is signalled before the dialog
                // result is set and the window closes.
                return this.LazyInit(ref _upgradeNowCommand,
                                     () =>
                                     new RelayCommand(
                                         () =>
                                         {
                                             String jnlpPath = Path.GetFullPath(Path.Combine(AssemblyHelper.GetInstallationPath(), _updaterService.MajorVersionPath));
                                             ProcessHelper.OpenBrowser(jnlpPath);
                                             _updaterService.SignalRestart();
                                             DialogResult = true;
                                             Close();
                                         }));
            }
        }

        public string Message
        {
            get { return _message; }
            set { Set(() => Message, ref _message, value); }
        }

        #endregion

        #region BaseViewModel startup

        /// <summary>
        /// Opening continues only when the updater reports NewVersionDownloaded. Any other state,
        /// such as NeverChecked, sets CancelOpen before base.OnOpen is called.
        /// </summary>
        protected override void OnOpen()
        {
            // we do not want to show this message on startup
            if (_updaterService.DownloaderState != DownloaderState.NewVersionDownloaded)
            {
                CancelOpen = true;
            }
            base.OnOpen();
        }

        #endregion
    }
}
