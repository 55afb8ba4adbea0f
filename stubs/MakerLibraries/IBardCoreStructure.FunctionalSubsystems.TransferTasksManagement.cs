// Stand-in for the maker's transfer tasks (IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement): uploads, downloads and their sessions.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IBardCommon.Paths;
using IBardCoreStructure.CrashRecovery;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.HighLevelLogic.GUI;

namespace IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    public enum TransferDirection
    {
        Upload,
        Download
    }

    public enum TransferAction
    {
        Copy,
        Synchronize,
        Restore
    }

    public enum TransferStatus
    {
        Waiting,
        InProgress,
        Paused,
        Stopped,
        Completed,
        Failed
    }

    public enum QueueStatus
    {
        Queued,
        Active,
        Removed
    }

    /// <summary>How a new remote element is stored.</summary>
    [Serializable]
    public class RemoteFileDescription
    {
        public RemoteFileDescription(EncryptionType encryption, bool compress, bool versioned = false)
        {
            Encryption = encryption;
            Compress = compress;
            Versioned = versioned;
        }

        public EncryptionType Encryption { get; private set; }
        public bool Compress { get; private set; }
        public bool Versioned { get; private set; }
    }

    /// <summary>The detailed state of a transfer task; visitors tell the states apart.</summary>
    [Serializable]
    public abstract class ExtendedTTState
    {
        /// <summary>Calls the visitor's public Visit method that takes this state's type.</summary>
        public void Accept(ExtendedTTStateVisitor visitor)
        {
            MethodInfo visit = visitor.GetType().GetMethod("Visit", BindingFlags.Public | BindingFlags.Instance, null, new[] { GetType() }, null);
            if (visit == null)
            {
                throw new NotSupportedException(visitor.GetType().Name + " does not visit " + GetType().Name);
            }
            visit.Invoke(visitor, new object[] { this });
        }
    }

    [Serializable]
    public class Waiting : ExtendedTTState { }

    [Serializable]
    public class Connecting : ExtendedTTState { }

    [Serializable]
    public class WaitingForStream : ExtendedTTState { }

    [Serializable]
    public class EvaluatingStreamSize : ExtendedTTState { }

    [Serializable]
    public class Transfering : ExtendedTTState { }

    [Serializable]
    public class Stopped : ExtendedTTState { }

    [Serializable]
    public class Completed : ExtendedTTState { }

    /// <summary>Base of visitors of the transfer task states; a subclass declares public Visit(state) methods.</summary>
    public abstract class ExtendedTTStateVisitor
    {
    }

    /// <summary>Identifies a transfer for the server.</summary>
    public interface ITransferToken
    {
    }

    /// <summary>A session of the transfer queue in which tasks run.</summary>
    public interface IRemoteActionSession
    {
    }

    [Serializable]
    public class TransferTaskUpdatedEventArgs : EventArgs
    {
    }

    [Serializable]
    public class ConnectionFailedEventArgs : EventArgs
    {
        public ConnectionFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    /// <summary>One upload or download.</summary>
    public interface ITransferTask
    {
        Guid Id { get; }
        string Name { get; }
        bool NeedsNewSession { get; }
        IBardVisualRemotePath RemotePath { get; }
        IBardLocalPath LocalPath { get; }
        long Size { get; }
        long SizeOnCreation { get; }
        float Progress { get; }

        /// <summary>Bytes per second.</summary>
        float Bitrate { get; }

        DateTime CreationDate { get; }
        DateTime CompletionDate { get; }
        TransferAction Action { get; }
        TransferStatus Status { get; }
        QueueStatus QueueStatus { get; }
        TransferDirection Direction { get; }
        ExtendedTTState ExtendedState { get; }
        bool BecameObsolete { get; }
        ITransferToken Token { get; }
        Exception LastException { get; }
        GuiProviderContext GuiContext { get; }
        StreamWriter TestWriter { get; set; }
        int TrialNumber { get; }

        event EventHandler<TransferTaskUpdatedEventArgs> Updated;
        event EventHandler<ConnectionFailedEventArgs> ConnectionFailed;

        void Start(IRemoteActionSession transferSession);
        void Pause();
        void Resume();
        void Stop();
        void Hibernate();
        ICrashRecoveryInfo CreateNewRecoveryInfo();
        void RebindRecoveryInfo(ICrashRecoveryInfo info, ICrashRecoveryInfoHandle handle, ICrashRecoveryManager manager);
        void SuggestCreatingRecoveryInfo(ICrashRecoveryManager manager);
        void OnRemovedFromQueue(bool ommited);
    }

    /// <summary>The figures of a session, a value: the client reads them before its first fetch.</summary>
    [Serializable]
    public struct TransferSessionStatistics
    {
        public TransferSessionStatistics(long totalDataAmount, long transferredDataAmount, int totalFilesCount, int transferredFilesCount)
        {
            TotalDataAmount = totalDataAmount;
            TransferredDataAmount = transferredDataAmount;
            TotalFilesCount = totalFilesCount;
            TransferredFilesCount = transferredFilesCount;
        }

        public long TotalDataAmount { get; private set; }
        public long TransferredDataAmount { get; private set; }
        public int TotalFilesCount { get; private set; }
        public int TransferredFilesCount { get; private set; }
    }

    /// <summary>A queue of uploads or of downloads.</summary>
    public interface ITransferSession
    {
        TransferSessionStatistics CurrentStatistics { get; }

        /// <summary>The task running now, or null.</summary>
        ITransferTask CurrentTaskInfo { get; }

        bool Idle { get; }
        bool IsPaused { get; }

        void Pause();
        void Resume();
        void Stop();
    }
}
