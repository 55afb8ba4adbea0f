/*
 * Wraps one transfer session for the client's views. FetchSessionParams pulls the session's
 * statistics and a snapshot of its current task, then raises SessionParamsChanged. Pause, resume
 * and stop go through a long operation worker whose start and end surface as LongTaskStart and
 * LongTaskEnd. UnderlyingSesssion must be assigned before IsPaused, the long tasks or an
 * idle-closing Open are used. With CloseWhenIdle(true), Open and every fetch check whether the
 * session is idle and, if so, mark it Closed and raise SessionClosed, which StatusService uses to
 * drop extra sessions.
 */
using System;
using ServiceClientCommon;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic.BGSynchronizationManagement;
using IBardCoreStructure.CrashRecovery;
using IBardCommon.Paths;
using System.Xml.Serialization;
using Utils;
using IBardCommon;
using IBardHighLevel.UserActionsFacadeHelpers;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication;

namespace iBardWpfClient.Services
{
    public class TransferSessionService
    {
        public event EventHandler<EventArgs> SessionParamsChanged
        {
            add { _safeSessionParamsChangedEvent.AddHandler(value); }
            remove { _safeSessionParamsChangedEvent.RemoveHandler(value); }
        }

        /// <summary>
        /// Passed to the long operation worker and also taken by IsPaused, so the pause state is
        /// read under the same lock object the worker holds.
        /// </summary>
        private readonly object _pauseResumeLock = new object();
        private readonly ThreadSafeEventWrapper<EventArgs> _safeSessionParamsChangedEvent = new ThreadSafeEventWrapper<EventArgs>();
        private readonly ThreadSafeEventWrapper<EventArgs> _safeSessionClosedEvent = new ThreadSafeEventWrapper<EventArgs>();
        private readonly LongOperationWorker _longOperationWorker;
        public TransferSessionService()
        {
            CloseIfIdle = false;
            Closed = false;
            _longOperationWorker=new LongOperationWorker(_pauseResumeLock);
        }

        /// <summary>
        /// Assigned by the owner before use; FetchSessionParams tolerates null, but IsPaused and
        /// the long tasks do not.
        /// </summary>
        public ITransferSession UnderlyingSesssion { get; set; }
        /// <summary>
        /// Both replaced on each FetchSessionParams; CurrentTaskInfo holds a TaskInfoCache snapshot
        /// or null.
        /// </summary>
        public TransferSessionStatistics SessionStatistics { get; set; }
        public ITransferTask CurrentTaskInfo { get; set; }

        public bool IsPaused
        {
            get
            {
                lock (_pauseResumeLock)
                {
                    return UnderlyingSesssion.IsPaused;
                }
            }
        }

        /// <summary>
        /// Set only by the idle check; an explicit Close raises SessionClosed without setting it.
        /// </summary>
        public bool Closed { get; private set; }
        private bool CloseIfIdle { get; set; }

        public void Open()
        {
            // An already idle session is closed at once, before any fetch.
            if (CloseIfIdle)
            {
                CloseIfSessionIdle();
            }
        }

        public void Close()
        {
            // Only raises SessionClosed; the underlying session itself is not told to close here.
            OnSessionClosed();
        }

        public bool LongOperationInProgress
        {
            get { return _longOperationWorker.LongOperationInProgress; }
        }

        public void CloseWhenIdle(bool val)
        {
            CloseIfIdle = val;
        }

        /// <summary>
        /// Pauses a running session or resumes a paused one, in the background; LongTaskStart and
        /// LongTaskEnd tell when.
        /// </summary>
        public void PauseOrResumeAsLongTask()
        {
            _longOperationWorker.DoLongOperation(() =>
            {
                // The paused state is read when the worker runs the action, not when this method
                // is called.
                if (UnderlyingSesssion.IsPaused)
                {
                    UnderlyingSesssion.Resume();
                }
                else
                {
                    UnderlyingSesssion.Pause();
                }
            });
        }

        public void StopAsLongTask()
        {
            _longOperationWorker.DoLongOperation(() => UnderlyingSesssion.Stop());
        }

        public void FetchSessionParams(object args)
        {
            new Action(() =>
            {
                // Without a session the call ends quietly, with no statistics and no event.
                if (UnderlyingSesssion == null)
                {
                    return;
                }

                SessionStatistics = UnderlyingSesssion.CurrentStatistics;

                if (UnderlyingSesssion.CurrentTaskInfo != null)
                {
                    try
                    {
                        // A fresh snapshot each time, so views read fixed values rather than a
                        // task that changes under them.
                        CurrentTaskInfo =
                            new TaskInfoCache(UnderlyingSesssion.CurrentTaskInfo);
                    }

                    catch (NullReferenceException e)
                    {
                        Logger.WriteText("Exception handled");
                        Logger.WriteException(e);
                        // Any failure while building the snapshot clears the task, so views show
                        // none rather than a stale one.
                        CurrentTaskInfo = null;
                    }
                    catch (Exception e)
                    {
                        Logger.WriteException(e);
                        CurrentTaskInfo = null;
                    }
                }
                else
                {
                    CurrentTaskInfo = null;
                }

                // Raised after each pass that reaches this point, whether or not the values
                // changed.
                _safeSessionParamsChangedEvent.Raise(this, EventArgs.Empty);

                if (CloseIfIdle)
                {
                    // Checked after the event, so observers see the final statistics before
                    // SessionClosed.
                    CloseIfSessionIdle();
                }
            }).CatchEvilRemotingException();
        }

        private void CloseIfSessionIdle()
        {
            if (UnderlyingSesssion.Idle)
            {
                // Closed is set before Close, so SessionClosed handlers already see it as true.
                Closed = true;
                Close();
            }
        }

        public event EventHandler<EventArgs> LongTaskStart
        {
            add { _longOperationWorker.LongTaskStart += value; }
            remove {  _longOperationWorker.LongTaskStart -= value; }
        }

        public event EventHandler<OperationWorkerEventArgs> LongTaskEnd
        {
            add { _longOperationWorker.LongTaskEnded += value; }
            remove { _longOperationWorker.LongTaskEnded -= value; }
        }

        /// <summary>
        /// Is fired within the Close() metod when the session close process has finished
        /// </summary>
        public event EventHandler<EventArgs> SessionClosed
        {
            add { _safeSessionClosedEvent.AddHandler(value); }
            remove { _safeSessionClosedEvent.RemoveHandler(value); }
        }

        private void OnSessionClosed()
        {
            // For an extra session from ConnectToSession, StatusService's handler removes it from
            // its list here.
            _safeSessionClosedEvent.Raise(this, EventArgs.Empty);
        }
    }
}
