/*
 * Splash-window view model that mirrors the startup monitoring service's status and reports when
 * the splash is finally closed. Status changes are marshalled through GUICommons.Invoke before the
 * property change is raised. OnClose alternates: one call only arms a flag, the next raises
 * SplashClosed and disarms it.
 */
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using System;
using WpfUtil.Helpers;
namespace iBardWpfClient.ViewModels.Windows
{
    public class SplashWindowVM : WindowViewModel
    {
        public event EventHandler SplashClosed;

        public SplashWindowVM()
        {
           
        }

        /// <summary>
        /// Toggled on each OnClose call; true means the next close raises SplashClosed.
        /// </summary>
        private bool _shouldBeClosed = false;

        private AppStartupMonitoringService _startupMonitoringService;

        /// <summary>
        /// Called by Unity after construction; the lambda subscription is not removed anywhere
        /// here.
        /// </summary>
        [Unity.InjectionMethod]
        public void Inject(AppStartupMonitoringService startupMonitoringService)
        {
            _startupMonitoringService = startupMonitoringService;
            _startupMonitoringService.InitializationStatusChanged += (o, e) =>
            {
                InitializationStatus = e.NewStatus;
            };
        }

        InitializationStatus _initializationStatus;
        public InitializationStatus InitializationStatus
        {
            get
            {
                return _initializationStatus;
            }
            set
            {
                GUICommons.Invoke(() => Set(() => InitializationStatus, ref _initializationStatus, value));
            }
        }

        /// <summary>
        /// Close 1 only sets the flag, close 2 raises SplashClosed and clears it, close 3 sets it
        /// again; base.OnClose runs every time.
        /// </summary>
        protected override void OnClose()
        {
            if (_shouldBeClosed)
            {
                OnSplashClosed();
                _shouldBeClosed = false;
            }
            else
                _shouldBeClosed = true;
            base.OnClose();
        }

        private void OnSplashClosed()
        {
            // Copied to a local so the null check and the call see the same delegate.
            EventHandler closed = SplashClosed;
            if (closed != null)
                closed(this, EventArgs.Empty);
        }
    }
}
