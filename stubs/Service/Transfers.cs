// Stand-in for the background service: the upload and download sessions of a user, counting the transfers they run.
using System;
using System.Threading;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;

namespace StandInService
{
    public partial class TransferSession
    {
        private readonly object _lock = new object();
        private long _totalData;
        private long _transferredData;
        private int _totalFiles;
        private int _transferredFiles;
        private volatile bool _paused;
        private volatile bool _stopped;

        public TransferSessionStatistics CurrentStatistics
        {
            get { lock (_lock) return new TransferSessionStatistics(_totalData, _transferredData, _totalFiles, _transferredFiles); }
        }

        public ITransferTask CurrentTaskInfo { get; private set; }

        public bool Idle
        {
            get { lock (_lock) return _transferredFiles == _totalFiles; }
        }

        public bool IsPaused
        {
            get { return _paused; }
        }

        public void Pause()
        {
            _paused = true;
        }

        public void Resume()
        {
            _paused = false;
        }

        /// <summary>Drops what is still queued; the next transfer starts a new round.</summary>
        public void Stop()
        {
            _stopped = true;
            _paused = false;
        }

        /// <summary>
        /// Runs one transfer of the session: it waits while the session is paused and is skipped
        /// once the session is stopped. True when the work was done.
        /// </summary>
        public bool Transfer(long size, Action work)
        {
            lock (_lock)
            {
                if (Idle)
                {
                    _stopped = false;
                }
                _totalData += size;
                _totalFiles++;
            }
            while (_paused && !_stopped)
            {
                Thread.Sleep(50);
            }
            if (_stopped)
            {
                // A skipped transfer leaves the session's figures.
                lock (_lock)
                {
                    _totalData -= size;
                    _totalFiles--;
                }
                return false;
            }
            work();
            lock (_lock)
            {
                _transferredData += size;
                _transferredFiles++;
            }
            return true;
        }
    }
}
