/*
 * Polls the service-side auto-updater on a thread-pool timer, keeps the last state it read, and
 * raises StateChanged when download progress, newest version or downloader state differ. The timer
 * ticks every second while the downloader is Waiting and every 30 seconds otherwise, and is
 * rebuilt when that state changes. One lock object keeps ticks from overlapping and serializes
 * timer disposal. SignalRestart stops polling, announces the restart, asks the service to restart
 * and exits the app, undoing its earlier steps if a later one fails.
 */
using System;
using System.Runtime.Remoting;
using System.Threading;
using iBardWpfClient.ViewModels.Lifecycle;
using iBardWpfClient.Services.General;
using Unity;
using ServiceClientCommon;
using Utils;
using iBardWpfClient.Infrastructure;

namespace iBardWpfClient.Services
{
    internal class AutoUpdaterService : ServiceBase
    {
        #region fields

        /// <summary>
        /// Lock shared by the poll callback and DisposeTimer; Monitor locks are reentrant, so the
        /// callback can call SetCheckingTimers while already holding it.
        /// </summary>
        private readonly object _checkForNewVersionOnce = new object();

        /// <summary>
        /// Values are milliseconds: the first tick comes after 1 s, then every 30 s, or every 1 s
        /// in the fast mode.
        /// </summary>
        private const long CheckAutoDownloadDueTime = 1000;
        private const long CheckAutoDownloadPeriod = 30000;
        private const long CheckAutoDownloadPeriodFast = 1000;

        private ServiceClientCommon.IServiceAdministrator _serviceAdministrator;
        private Timer _timer;
        /// <summary>
        /// Last state read from the service, and null until OnOpen; DownloadProgress,
        /// DownloaderState and SetCheckingTimers therefore need OnOpen to have run.
        /// </summary>
        private AutoupdaterState _lastAutoupdaterState;

        #endregion

        #region events

        public event EventHandler<EventArgs> RestartRequest;
        public event EventHandler<EventArgs> CancelRestart;

        private event EventHandler<EventArgs> _stateChanged;
        /// <summary>
        /// Adding the first subscriber restarts polling, and removing the last one disposes the
        /// timer.
        /// </summary>
        public event EventHandler<EventArgs> StateChanged
        {
            add
            {
                if (_stateChanged == null)
                {
                    SetCheckingTimers();
                }

                _stateChanged += value;
            }
            remove
            {
                _stateChanged -= value;

                if (_stateChanged == null)
                {
                    DisposeTimer();
                }
            }
        }
        #endregion

        #region Public

        [InjectionMethod]
        public void Inject(IServiceAdministrator serviceAdministrator)
        {
            _serviceAdministrator = serviceAdministrator;
        }

        public int DownloadProgress
        {
            get { return _lastAutoupdaterState.DownloadProgress; }
        }

        public DownloaderState DownloaderState
        {
            get { return this._lastAutoupdaterState.DownloaderState; }
        }

        public bool AutoDownloadNewVersions
        {
            get { return this._serviceAdministrator.AutoUpdaterService.AutoDownloadNewVersion; }
            // Writing the flag rebuilds the timer, so the next poll comes one second later.
            set
            {
                this._serviceAdministrator.AutoUpdaterService.AutoDownloadNewVersion = value;
                SetCheckingTimers();
            }
        }

        public string MajorVersionPath
        {
            get { return this._serviceAdministrator.AutoUpdaterService.MajorVersionPath; }
        }

        public Version NewestVersion
        {
            get
            {
                var state = this._serviceAdministrator.AutoUpdaterService.AutoUpdaterState;
                var version = state.NewestVersion;
                return version;
            }
        }

        protected override void OnOpen()
        {
            base.OnOpen();

            _lastAutoupdaterState = new AutoupdaterState();
            this.AutoDownloadNewVersions = this._serviceAdministrator.AutoUpdaterService.AutoDownloadNewVersion;
            SetCheckingTimers();
        }

        /// <summary>
        /// The two flags record how far the sequence got. On failure the timer is restarted only if
        /// it had been disposed, and CancelRestart is raised only if RestartRequest had been
        /// raised, so listeners can undo their reaction.
        /// </summary>
        public void SignalRestart()
        {
            var timerDisposed = false;
            var restartRequestSignalled = false;

            try
            {
                DisposeTimer();
                timerDisposed = true;

                OnRestartRequested();
                restartRequestSignalled = true;

                this._serviceAdministrator.RequestRestart();

                ModelContainer.Resolve<AppVM>().Exit();
            }
            catch (Exception e)
            {
                Logger.WriteException(e);

                if (timerDisposed)
                {
                    SetCheckingTimers();
                }

                if (restartRequestSignalled)
                {
                    OnRestartCancelled();
                }
            }
        }

        /// <summary>
        /// Runs one poll on the calling thread; it returns at once if a tick is already running or
        /// no timer exists.
        /// </summary>
        public void CheckNow()
        {
            this.CheckForNewVersionCallback(null);
        }

        #endregion

        #region Private

        /// <summary>
        /// Powoduje, ze zegary sa wylaczane i uruchamiane na nowo z odpowiednim interwalem
        /// </summary>
        private void SetCheckingTimers()
        {
            DisposeTimer();

            // Waiting gets the 1 s period and every other state the 30 s one; disposing first
            // leaves at most one timer alive.
            if (this._lastAutoupdaterState.DownloaderState != DownloaderState.Waiting)
            {
                this._timer = new Timer(new TimerCallback(this.CheckForNewVersionCallback), null, CheckAutoDownloadDueTime,
                    CheckAutoDownloadPeriod);
            }
            else
            {
                this._timer = new Timer(new TimerCallback(this.CheckForNewVersionCallback), null, CheckAutoDownloadDueTime,
                    CheckAutoDownloadPeriodFast);
            }
        }

        private void CheckForNewVersionCallback(object state)
        {
            // A tick that finds another poll running is dropped, not queued.
            if (!Monitor.TryEnter(this._checkForNewVersionOnce))
            {
                return;
            }

            // Remoting failures are ignored silently and other exceptions are logged, so a failing
            // poll leaves the timer running for the next tick.
            try
            {
                // A tick already queued when DisposeTimer ran sees null here and does nothing.
                if (this._timer == null) return;

                var changed = false;
                var intervalChanged = false;

                var actState = _serviceAdministrator.AutoUpdaterService.AutoUpdaterState;

                // A downloader state change both rebuilds the timer with the matching period and
                // counts as a visible change; progress and version changes only raise
                // StateChanged.
                intervalChanged |= _lastAutoupdaterState.DownloaderState != actState.DownloaderState;
                changed |= _lastAutoupdaterState.DownloadProgress != actState.DownloadProgress;
                changed |= _lastAutoupdaterState.NewestVersion != actState.NewestVersion;

                changed |= _lastAutoupdaterState.DownloaderState != actState.DownloaderState;

                _lastAutoupdaterState = actState;

                if (intervalChanged)
                {
                    SetCheckingTimers();
                }
                if (changed)
                {
                    OnStateChanded();
                }
            }
            catch (RemotingException)
            {
            }
            catch (Exception e)
            {
                Logger.WriteException(e);
            }
            finally
            {
                Monitor.Exit(this._checkForNewVersionOnce);
            }
        }

        private void DisposeTimer()
        {
            //Powoduje to, ze wszelki inne requesty, ktore weszly, zaraz po tym jak juz czekalismy na dispalloa timera
            //(czyli poczekal na requesta i mozliwe, ze jeszcze 4 takie se jeszcze poszly) nie moga wejsc za szybko
            //i musza poczekac przynajmniej do momentu az tamte 4 wyjda z tego lock-a i zostanie puszczony wait handle
            var lockWasTaken = false;
            object thisLock = this._checkForNewVersionOnce;
            try
            {
                // This is a blocking Enter, unlike the callback's TryEnter, so disposal waits for
                // a running poll instead of skipping.
                Monitor.Enter(thisLock, ref lockWasTaken);
                if (this._timer != null)
                {
                    this._timer.Dispose();
                    this._timer = null;
                }
            }
            finally
            {
                if (lockWasTaken)
                {
                    Monitor.Exit(thisLock);
                }
            }
        }

        private void OnStateChanded()
        {
            if (this._stateChanged != null)
            {
                this._stateChanged(this, EventArgs.Empty);
            }
        }

        private void OnRestartRequested()
        {
            if (this.RestartRequest != null)
            {
                this.RestartRequest(this, EventArgs.Empty);
            }
        }

        private void OnRestartCancelled()
        {
            if (this.CancelRestart != null)
            {
                this.CancelRestart(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Calls the service directly without touching the timer or the cached state.
        /// </summary>
        internal void CheckAndDownloadNow()
        {
            this._serviceAdministrator.AutoUpdaterService.CheckAndDownloadNow();
        }

        #endregion
    }
}
