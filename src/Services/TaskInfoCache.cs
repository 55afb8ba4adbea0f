/*
 * Snapshot of a transfer task for display. The constructor copies the id, local path, sizes,
 * progress, bitrate, status, direction, extended state and queue status once, so these stay fixed
 * while the live task moves on. Paths, dates, action, token, trial number and the obsolete flag
 * still read through to the wrapped task, and Pause, Resume and Stop forward to it. TestWriter
 * returns null and ignores writes, and the remaining task members throw, so the snapshot can be
 * shown and controlled but not started, recovered or observed. TransferSessionService builds a
 * fresh one on each fetch.
 */
using System;
using IBardCoreStructure.CrashRecovery;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication;
using IBardCommon.Paths;
using System.IO;
using System.Xml.Serialization;

namespace iBardWpfClient.Services
{
    /// <summary>
    /// Implements ITransferTask, so it can stand wherever a session's current task is expected.
    /// </summary>
    public class TaskInfoCache : ITransferTask
    {
        private readonly ITransferTask _iTransferTask;
        private readonly QueueStatus _queueStatus;

        public TaskInfoCache(ITransferTask iTransferTask)
        {
            // Holding the live task keeps the read-through members and Pause, Resume and Stop
            // working after the snapshot is taken.
            _iTransferTask = iTransferTask;
            Id = _iTransferTask.Id;
            // Name is the full local path at creation time, not a separate task name.
            Name = _iTransferTask.LocalPath.FullPath;
            Size = _iTransferTask.Size;
            SizeOnCreation = _iTransferTask.SizeOnCreation;
            Progress = _iTransferTask.Progress;
            Bitrate = _iTransferTask.Bitrate;
            Status = _iTransferTask.Status;
            Direction = _iTransferTask.Direction;
            ExtendedState = _iTransferTask.ExtendedState;
            _queueStatus = _iTransferTask.QueueStatus;
        }

        #region ITransferTask Members

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public bool NeedsNewSession
        {
            get
            {
                // Throws NotSupportedException, unlike the other throwing members, which throw
                // InvalidOperationException.
                throw new NotSupportedException();
            }
        }

        public IBardVisualRemotePath RemotePath
        {
            get { return _iTransferTask.RemotePath; }
        }

        public IBardLocalPath LocalPath
        {
            get { return _iTransferTask.LocalPath; }
        }

        public long Size { get; private set; }

        public long SizeOnCreation { get; private set; }

        public float Progress { get; private set; }

        public float Bitrate { get; private set; }

        public DateTime CreationDate
        {
            get { return _iTransferTask.CreationDate; }
        }

        public DateTime CompletionDate
        {
            get { return _iTransferTask.CompletionDate; }
        }

        public TransferAction Action
        {
            get { return _iTransferTask.Action; }
        }

        public TransferStatus Status { get; private set; }

        public QueueStatus QueueStatus
        {
            get { return _queueStatus; }
        }

        public TransferDirection Direction { get; private set; }

        public event EventHandler<TransferTaskUpdatedEventArgs> Updated
        {
            // Subscribing throws, since the copied values never change; callers poll for a new
            // snapshot instead.
            add { throw  new InvalidOperationException(); }
            remove { throw new InvalidOperationException(); }
        }

        public event EventHandler<ConnectionFailedEventArgs> ConnectionFailed
        {
            add { throw new InvalidOperationException(); }
            remove { throw new InvalidOperationException(); }
        }

        public void Start(IRemoteActionSession transferSession)
        {
            throw new InvalidOperationException();
        }

        public void Pause()
        {
            // Acts on the live task, so this snapshot's own Status and Progress do not change
            // afterwards.
            _iTransferTask.Pause();
        }

        public void Resume()
        {
            _iTransferTask.Resume();
        }

        public void Stop()
        {
            _iTransferTask.Stop();
        }

        public void Hibernate()
        {
            throw new InvalidOperationException();
        }

        public bool BecameObsolete
        {
            get
            {
                return _iTransferTask.BecameObsolete;
            }
        }

        public ITransferToken Token
        {
            get { return _iTransferTask.Token; }
        }
        
        public ICrashRecoveryInfo CreateNewRecoveryInfo()
        {
            throw new InvalidOperationException();
        }

        public void RebindRecoveryInfo(ICrashRecoveryInfo info, ICrashRecoveryInfoHandle handle, ICrashRecoveryManager manager)
        {
            throw new InvalidOperationException();
        }

        public void SuggestCreatingRecoveryInfo(ICrashRecoveryManager manager)
        {
            throw new InvalidOperationException();
        }

        public void OnRemovedFromQueue(bool ommited)
        {
            throw new InvalidOperationException();
        }

        public Exception LastException
        {
            get { throw new InvalidOperationException(); }
        }

        #endregion

        #region ISyncPathInfo Members

        public ExtendedTTState ExtendedState { get; private set; }

        #endregion

        #region ITransferTask Members


        public GuiProviderContext GuiContext
        {
            get { throw new InvalidOperationException(); }
        }

        #endregion

        #region ITransferTask Members


        /// <summary>
        /// Always null, and assignments are discarded, so callers get no writer from a snapshot.
        /// </summary>
        public StreamWriter TestWriter
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        
        #endregion

        #region ITransferTask Members


        public int TrialNumber
        {
            // Read live from the wrapped task, unlike the counters copied in the constructor.
            get { return _iTransferTask.TrialNumber; }
        }

        #endregion
    }
}
