// Stand-in for the maker's helpers of user actions (IBardHighLevel.UserActionsFacadeHelpers): long operations, sharing logic.
using System;
using System.Threading;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using Utils;

namespace IBardHighLevel.UserActionsFacadeHelpers
{
    [Serializable]
    public class OperationWorkerEventArgs : EventArgs
    {
        public OperationWorkerEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }

        public bool ExceptionThrown
        {
            get { return Exception != null; }
        }
    }

    /// <summary>Runs operations on a background thread and tells when each starts and ends.</summary>
    public class LongOperationWorker
    {
        private readonly object _operationLock;
        private int _inProgress;

        public LongOperationWorker()
            : this(new object())
        {
        }

        /// <summary>Operations run while holding the given lock, so workers sharing it run one at a time.</summary>
        public LongOperationWorker(object operationLock)
        {
            _operationLock = operationLock;
        }

        public event EventHandler<EventArgs> LongTaskStart;
        public event EventHandler<OperationWorkerEventArgs> LongTaskEnded;

        public bool LongOperationInProgress
        {
            get { return Volatile.Read(ref _inProgress) > 0; }
        }

        public void DoLongOperation(Action operation)
        {
            Interlocked.Increment(ref _inProgress);
            var started = LongTaskStart;
            if (started != null) started(this, EventArgs.Empty);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Exception failure = null;
                try
                {
                    lock (_operationLock) operation();
                }
                catch (Exception ex)
                {
                    Logger.WriteException(ex);
                    failure = ex;
                }
                finally
                {
                    Interlocked.Decrement(ref _inProgress);
                }
                var ended = LongTaskEnded;
                if (ended != null) ended(this, new OperationWorkerEventArgs(failure));
            });
        }
    }

    /// <summary>The sharing of one remote element and what can be done to it.</summary>
    public interface IShareElementActions
    {
        IBardVisualRemotePath RemotePath { get; }
        IFileSystemElement SharingElement { get; }
        void UnshareFileWithUser(string login);
        void UnshareFileWithAllUsers();
    }
}
