// Stand-in for the background service: the upload and download sessions of a user, moving the bytes of their transfers at the account's limits and counting them.
using System;
using System.Threading;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;

namespace StandInService
{
    public partial class TransferSession
    {
        /// <summary>The bytes of a second under a limit move in this many parts.</summary>
        private const int PartsPerSecond = 10;
        private readonly object _lock = new object();
        private long _totalData;
        private long _transferredData;
        private int _totalFiles;
        private int _transferredFiles;
        private volatile bool _paused;
        private int _stops;

        /// <summary>The upload session moves at the upload limit, the download session at the download limit.</summary>
        public bool Upload { get; set; }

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
            lock (_lock) _paused = true;
        }

        public void Resume()
        {
            lock (_lock) _paused = false;
        }

        /// <summary>Ends every upload and download under way: what they still have to move is dropped.</summary>
        public void Stop()
        {
            lock (_lock)
            {
                _stops++;
                _paused = false;
            }
        }

        /// <summary>The mark of an upload or download that starts now: a Stop ends every one begun before it.</summary>
        public int Begin()
        {
            lock (_lock) return _stops;
        }

        /// <summary>True once a Stop has ended the upload or download begun with the mark.</summary>
        public bool Stopped(int begun)
        {
            lock (_lock) return begun != _stops;
        }

        /// <summary>Counts files in the session's figures before they move (negative figures take counted ones out).</summary>
        public void Count(int files, long size)
        {
            lock (_lock)
            {
                _totalFiles += files;
                _totalData += size;
            }
        }

        /// <summary>
        /// Moves one counted file of the upload or download begun with the mark: its bytes move at
        /// the limit of the connection settings (kB/s; none: at once) while the session is not
        /// paused, and the work stores the file once all have moved. A stopped transfer leaves the
        /// session's figures. True when the file was stored.
        /// </summary>
        public bool Transfer(int begun, long size, Action work)
        {
            long moved = 0;
            bool held;
            do
            {
                int limit = Upload ? Account.Settings.UploadLimit : Account.Settings.DownloadLimit;
                long part = limit > 0 ? Math.Min(size - moved, limit * 1024L / PartsPerSecond) : size - moved;
                if (limit > 0 || _paused)
                {
                    Thread.Sleep(1000 / PartsPerSecond);
                }
                lock (_lock)
                {
                    if (begun != _stops)
                    {
                        _totalFiles--;
                        _totalData -= size;
                        _transferredData -= moved;
                        return false;
                    }
                    held = _paused;
                    if (!held)
                    {
                        moved += part;
                        _transferredData += part;
                    }
                }
            }
            while (held || moved < size);
            work();
            lock (_lock) _transferredFiles++;
            return true;
        }
    }
}
