/*
 * Tracks account and transfer status for the client and notifies observers through two counting
 * event handlers. Transfer status is polled by a one-second timer that exists only while the
 * transfer handler has at least one observer. Each tick refreshes the fixed upload and download
 * sessions plus any extra sessions connected later, then raises the handler. The first account
 * observer triggers an immediate account fetch, and later refreshes raise the account handler
 * again. OnOpen must run before the sessions, the facade or the sync manager are used; Dispose
 * calls Close, and application exit calls OnClose.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ServiceClientCommon;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using System.Threading;
using IBardCoreStructure.HighLevelLogic.BGSynchronizationManagement;
using Utils;
using IBardCommon;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.Common.Remoting;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services.General;
using iBardWpfClient.Views.Helpers;
using IBardCoreStructure.HighLevelLogic;
using System.Linq;

namespace iBardWpfClient.Services
{
    /// <summary>
    /// Carries a session that ConnectToSession has just added to the extra sessions, for
    /// TransferSessionAdded subscribers.
    /// </summary>
    public class TransferSessionUpdateEventArgs : EventArgs
    {
        public TransferSessionService TransferSessionService { get; private set; }

        public TransferSessionUpdateEventArgs(TransferSessionService service)
        {
            TransferSessionService = service;
        }
    }

    public class StatusService : ServiceBase, IDisposable
    {
        /// <summary>
        /// Handlers live in a thread-safe wrapper; the event is raised on the thread that calls
        /// ConnectToSession.
        /// </summary>
        public event EventHandler<TransferSessionUpdateEventArgs> TransferSessionAdded
        {
            add { _safeTransferSessionAddedEvent.AddHandler(value); }
            remove { _safeTransferSessionAddedEvent.RemoveHandler(value); }
        }

        /// <summary>
        /// Taken around the check of the facade's background synchronization in each statistics
        /// tick.
        /// </summary>
        private readonly object _procCheckLock = new object();
        private readonly object _singleUpdateAccountLock = new object();
        private readonly TransferSessionService _uploadTransferSessionService;
        private readonly TransferSessionService _downloadTransferSessionService;
        /// <summary>
        /// Period of the status timer; the first tick runs at once because the due time is zero.
        /// </summary>
        private readonly TimeSpan _transferSessionUpdatePeriod = TimeSpan.FromMilliseconds(1000);
        /// <summary>
        /// Sessions joined through ConnectToSession; additions, removals and the tick's loop lock
        /// the list itself, and each session removes itself when it raises SessionClosed.
        /// </summary>
        private readonly List<TransferSessionService> _otherSessions = new List<TransferSessionService>();

        /// <summary>
        /// Null until the transfer handler gains its first observer; a new timer replaces it each
        /// time the observer count goes from zero to one.
        /// </summary>
        private Timer _tasksStatusChecking;

        private readonly CountingEventHandler<EventArgs> _accountStatusEventHandler;

        /// <summary>
        /// Last account fetched successfully; null until then, which the size properties map to
        /// default values.
        /// </summary>
        private IAccount _lastAccount;
        /// <summary>
        /// Held for a whole statistics tick, so overlapping timer callbacks skip instead of
        /// queuing.
        /// </summary>
        private readonly object _singleUpdateLock = new object();
        private readonly CountingEventHandler<EventArgs> _transfersStatusEventHandler;
        private readonly ThreadSafeEventWrapper<TransferSessionUpdateEventArgs> _safeTransferSessionAddedEvent = new ThreadSafeEventWrapper<TransferSessionUpdateEventArgs>();

        public StatusService()
        {
            _uploadTransferSessionService = new TransferSessionService();
            _downloadTransferSessionService = new TransferSessionService();
            _transfersStatusEventHandler =new CountingEventHandler<EventArgs>();
            // Polling starts and stops with the observer count, so no remote statistics calls are
            // made while nobody listens for transfer status.
            _transfersStatusEventHandler.FirstObserverAdded += (o, eventArgs) => _tasksStatusChecking = new Timer(UpdateStatistics,null, TimeSpan.Zero, _transferSessionUpdatePeriod);
            _transfersStatusEventHandler.LastObserverRemoved +=(o, eventArgs) => _tasksStatusChecking.Dispose();

            _accountStatusEventHandler = new CountingEventHandler<EventArgs>();
            // Only the first account observer triggers a fetch here; later observers wait for the
            // next UpdateAccountDetails call.
            _accountStatusEventHandler.FirstObserverAdded += (o, eventArgs) => UpdateAccountDetails(null);

            // On application exit OnClose runs directly, closing both fixed sessions and disposing
            // the timer.
            DispatcherExt.Invoke(() => Application.Current.Exit += (sender, args) => OnClose());
        }

        public TransferSessionService UploadTransferSessionService
        {
            get { return _uploadTransferSessionService; }
        }

        public TransferSessionService DownloadTransferSessionService
        {
            get { return _downloadTransferSessionService; }
        }

        public TransferSessionService[] OtherSessions
        {
            get
            {
                // Returns a copy, so callers enumerate an array that later additions and removals
                // do not touch.
                return _otherSessions.ToArray();
            }
        }

        public CountingEventHandler<EventArgs> AccountStatusEventHandler
        {
            get { return _accountStatusEventHandler; }
        }

        public CountingEventHandler<EventArgs> TransferStatusEventHandler
        {
            get { return _transfersStatusEventHandler; }
        }

        public long AccountSize
        {
            get
            {
                // Returns 1, not 0, before any account is loaded, so a ratio such as UsedSize /
                // AccountSize gives 0 rather than dividing by zero.
                return _lastAccount == null ? 1 : _lastAccount.TotalSpace;
            }
        }

        public long UsedSize
        {
            get
            {
                return _lastAccount == null ? 0 : _lastAccount.UsedSpace;
            }
        }

        public long ReversedSize
        {
            get
            {
                return _lastAccount == null ? 0 : _lastAccount.ReversedSize;
            }
        }

        public bool HasAnyTasks
        {
            // Reads the sync manager set in OnOpen, so it is only usable after opening.
            get { return _backgroundSynchManager.GetAllTasks().Any(); }
        }

        protected override void OnOpen()
        {
            // Must come first: both session assignments below read the facade resolved here.
            OnOpenInject();

            _uploadTransferSessionService.UnderlyingSesssion = _serviceFacade.UploadSession;
            _uploadTransferSessionService.Open();

            _downloadTransferSessionService.UnderlyingSesssion = _serviceFacade.DownloadSession;
            _downloadTransferSessionService.Open();
        }

        protected override void OnClose()
        {
            _uploadTransferSessionService.Close();
            _downloadTransferSessionService.Close();
            // The timer exists only if the transfer handler ever had an observer, hence the null
            // check.
            if (_tasksStatusChecking != null) _tasksStatusChecking.Dispose();
        }

        public void UpdateAccountDetails(object args)
        {
            IAccount newAccount;
            // Serializes fetches, so two callers cannot interleave reading the facade and
            // replacing _lastAccount.
            lock (_singleUpdateAccountLock)
            {
                try
                {
                    newAccount = _serviceFacade.GetAccountInformation();
                    // A null result, or one equal to the stored account, leaves _lastAccount
                    // unchanged, but the event below is still raised in both cases.
                    if (newAccount != null && !newAccount.Equals(_lastAccount))
                    {
                        _lastAccount = newAccount;
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteException(e);
                    // A failed fetch is logged and raises no event, so observers keep the old
                    // values.
                    return;
                }
            }

            // Raised after the lock is released, so observers run without holding it.
            _accountStatusEventHandler.OnEventHappened(null);
        }

        public void RefreshAccountDetails()
        {
            try
            {
                // The refresh comes first so the read below sees new data; a failure of the
                // refresh is logged here and skips the read.
                _serviceFacade.UserQueriesFacade.RefreshAccountInfo();
                UpdateAccountDetails(null);
            }
            catch (Exception e)
            {
                Logger.WriteException(e);
            }
        }

        public void ForceSynchronization()
        {
            // Runs on the thread pool so the caller, usually the UI, is not blocked by the sync
            // request; a failure of the request is logged.
            System.Threading.ThreadPool.QueueUserWorkItem( _ =>
            {
                try
                {
                    _backgroundSynchManager.SynchronizeAllNow(WpfGuiProvider.CurrentContext, SynchronizationType.FetchNew, SyncNowMode.Download);
                }
                catch (Exception e)
                {
                    Logger.WriteException(e);
                }
            });
        }

        public void ConnectToSession(ITransferSession session)
        {
            // CloseWhenIdle is set before Open, so Open can close a session that is already idle.
            // Because the session joins the list first, that close still removes it again through
            // SessionClosed.
            var sessionService = new TransferSessionService { UnderlyingSesssion = session };
            sessionService.CloseWhenIdle(true);
            OnTransferSessionAdded(sessionService);
            sessionService.Open();
        }

        public void Dispose()
        {
            Close();
        }

        private void UpdateStatistics(object args)
        {
            // System.Threading.Timer callbacks can overlap when a tick outlasts the one-second
            // period; a tick that finds the previous one still running returns at once.
            if (!Monitor.TryEnter(_singleUpdateLock))
            {
                return;
            }
            try
            {
                Action observer = () =>
                {
                    lock (_otherSessions)
                    {
                        // Enumerates an array copy while holding the list lock. A session that
                        // closes itself during its fetch removes itself on the same thread, which
                        // the reentrant lock allows, and the copy keeps the loop valid.
                        foreach (var session in OtherSessions)
                        {
                            session.FetchSessionParams(null);
                        }
                    }

                    UploadTransferSessionService.FetchSessionParams(null);
                    DownloadTransferSessionService.FetchSessionParams(null);

                    lock (_procCheckLock)
                    {
                        if (_serviceFacade.BackgroundSynchronization == null)
                        {
                            return;
                        }
                    }
                };
                observer.CatchEvilRemotingException();
                // Raised after the fetches, so observers read fresh statistics from the session
                // services.
                _transfersStatusEventHandler.OnEventHappened(null);
            }
            catch (Exception e)
            {
                Logger.WriteException(e);
            }
            finally
            {
                // Released only on the path that acquired it; the early return above never enters
                // this try block.
                Monitor.Exit(_singleUpdateLock);
            }
        }

        private void OnOpenInject()
        {
            // Resolved from the container at open time rather than injected; the background sync
            // manager is read from it once here.
            _serviceFacade = ModelContainer.Resolve<IServiceFacade>();
            _backgroundSynchManager = _serviceFacade.BackgroundSynchronization;
        }

        private void OnTransferSessionAdded(TransferSessionService service)
        {
            // Added to the list before subscribers hear of it, so a handler that reads
            // OtherSessions already sees the new session.
            AddToListAndRemoveOnClose(service);
            _safeTransferSessionAddedEvent.Raise(this, new TransferSessionUpdateEventArgs(service));
        }

        private void AddToListAndRemoveOnClose(TransferSessionService service)
        {
            lock (_otherSessions)
            {
                _otherSessions.Add(service);
                // The handler captures this service, so each session removes only itself.
                service.SessionClosed += (o, args) =>
                {
                    lock (_otherSessions)
                    {
                        _otherSessions.Remove(service);
                    }
                };
            }
        }

        private ISynchronizationManager _backgroundSynchManager;
        private IServiceFacade _serviceFacade;
    }
}
