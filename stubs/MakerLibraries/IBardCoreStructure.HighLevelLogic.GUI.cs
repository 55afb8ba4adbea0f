// Stand-in for the maker's GUI contract (IBardCoreStructure.HighLevelLogic.GUI): what the service asks of the GUI, and its data.
using System;
using System.Collections.Generic;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.ConnectivityManagement;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using IBardCoreStructure.RemoteCommunication;
using IBardHighLevel.UserActionsFacadeHelpers;
using Utils;
using WpfUtil.Helpers.LongOperations;

namespace IBardCoreStructure.HighLevelLogic.GUI
{
    /// <summary>Which GUI a request is meant for: the GUI of a Windows user (Id = SID) or of an API call.</summary>
    [Serializable]
    public sealed class GuiProviderContext : IEquatable<GuiProviderContext>
    {
        /// <summary>Any interactive GUI.</summary>
        public static readonly GuiProviderContext InteractiveGui = new GuiProviderContext("*interactive*");

        public GuiProviderContext()
        {
        }

        public GuiProviderContext(string id)
        {
            Id = id;
        }

        public string Id { get; set; }

        public Guid ApiGuid { get; set; }

        public bool Equals(GuiProviderContext other)
        {
            return !ReferenceEquals(other, null) && Id == other.Id && ApiGuid == other.ApiGuid;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GuiProviderContext);
        }

        public override int GetHashCode()
        {
            return (Id ?? string.Empty).GetHashCode() ^ ApiGuid.GetHashCode();
        }

        public static bool operator ==(GuiProviderContext first, GuiProviderContext second)
        {
            return ReferenceEquals(first, null) ? ReferenceEquals(second, null) : first.Equals(second);
        }

        public static bool operator !=(GuiProviderContext first, GuiProviderContext second)
        {
            return !(first == second);
        }
    }

    /// <summary>An error kept for the user, with the time span over which it repeated.</summary>
    [Serializable]
    public class CollectedError
    {
        public enum Subsystem
        {
            General,
            Synchronization,
            Transfer,
            DatabaseBackup,
            Scheduler
        }

        public CollectedError(Exception exception)
            : this(exception, Subsystem.General)
        {
        }

        public CollectedError(Exception exception, Subsystem subsystem)
        {
            Exception = exception;
            Source = subsystem;
            NotifyUser = true;
            StartErrorTime = EndErrorTime = DateTime.Now;
            var attribute = exception == null ? null : MessageTypedAttribute.GetAttributeValue(exception.GetType());
            MessageType_ = attribute == null ? MessageType.Error : attribute.MessageType;
        }

        public Exception Exception { get; private set; }

        public Subsystem Source { get; private set; }

        public string Message
        {
            get { return Exception == null ? null : Exception.Message; }
        }

        public MessageType MessageType_ { get; private set; }

        /// <summary>Shown at once in a window rather than collected.</summary>
        public bool IsWindowed { get; set; }

        public bool NotifyUser { get; set; }

        public int RepeatCount { get; set; }

        public DateTime StartErrorTime { get; set; }

        public DateTime EndErrorTime { get; set; }
    }

    /// <summary>
    /// Tells whether an error is worth showing: an exception type is shown once, and again only
    /// after the operation that raised it has succeeded (PostExceptionNotRaised). Lives in the GUI
    /// and is used by reference from the service.
    /// </summary>
    public class ExceptionUserNotifyPolicy : MarshalByRefObject
    {
        private readonly HashSet<Type> _raised = new HashSet<Type>();

        public bool ShouldNotifyUser(Exception exception)
        {
            lock (_raised) return !_raised.Contains(exception.GetType());
        }

        public void PostExceptionRaised(Exception exception)
        {
            lock (_raised) _raised.Add(exception.GetType());
        }

        public void PostExceptionNotRaised(Type exceptionType)
        {
            lock (_raised) _raised.Remove(exceptionType);
        }
    }

    /// <summary>The remote folder and the options that the user chose for adding or moving elements.</summary>
    [Serializable]
    public class SelectAddResponse
    {
        public SelectAddResponse(string selectedPath, EncryptionType encryptionType, long scheduleId, long filterId, bool compressPackages, bool forceVss)
        {
            SelectedPath = selectedPath;
            EncryptionType = encryptionType;
            ScheduleId = scheduleId;
            FilterId = filterId;
            CompressPackages = compressPackages;
            ForceVSS = forceVss;
        }

        public string SelectedPath { get; private set; }
        public EncryptionType EncryptionType { get; private set; }
        public long ScheduleId { get; private set; }
        public long FilterId { get; private set; }
        public bool CompressPackages { get; private set; }
        public bool ForceVSS { get; private set; }
    }

    /// <summary>A local element whose place changed (used only by GUI calls that are not implemented).</summary>
    [Serializable]
    public class ChangedLocalizationPair
    {
    }

    /// <summary>The delete box answers OK or Cancel, which its callers read as Yes or No.</summary>
    public enum YesNoDialogResult
    {
        Yes,
        No,
        OK = Yes,
        Cancel = No
    }

    public enum OkCancelDialogResult
    {
        OK,
        Ok = OK,
        Cancel
    }

    public enum IgnoreRetryCancelResult
    {
        Ignore,
        Retry,
        Cancel
    }

    /// <summary>The answer to "the element exists already" for one element of a sequence.</summary>
    public enum FilesSequenceUserQueryResult
    {
        Overwrite,
        OverwriteAll,
        Skip,
        SkipAll,
        Cancel
    }

    public enum DownloadRecoveryQueryResult
    {
        Recover,
        Overwrite,
        Cancel
    }

    /// <summary>How far the user trusts another program that uses the API.</summary>
    public enum ApplicationTrustLevel
    {
        Untrusted,
        TrustedOnce,
        Trusted
    }

    /// <summary>The GUI of one user as the service sees it (implemented by the client, called over remoting).</summary>
    public interface IGuiProvider
    {
        ExceptionUserNotifyPolicy ExceptionUserNotifyPolicy { get; }
        bool IsInteractive { get; }

        void LogoutGui();
        void OpenBrowser(string address);
        void ShowItemSharingGui(IShareElementActions shareLogic);
        void ShowNewQuickDownloadGui(ITransferSession transferSession);
        SelectAddResponse ShowSelectFolderToAddGui(bool isScheduleOrFilterSelectionEnabled);
        SelectAddResponse ShowSelectFolderToMoveGui();
        IDictionary<ChangedLocalizationPair, SelectAddResponse> ShowUnsynchronizedAlertGui(ICollection<ChangedLocalizationPair> unsynchronizedPaths);
        ICollection<ChangedLocalizationPair> ShowMigrationAlertForm(IUserActionsFacade userActionsFacade, IUserQueriesFacade userQueriesFacade, ICollection<ChangedLocalizationPair> pathPair);
        FilesSequenceUserQueryResult ShowFilesOverwriteQueryGui(string fileName);
        void ShowProcessingBarGui();
        void HideProcessingBarGui();
        void ShowErrorMessage(Exception ex);
        IgnoreRetryCancelResult ShowFileExceedsQuotaDialog(string fileName);
        void ShowMessage(string message);
        void ShowUserMessagesWindow(IUserMessage message);
        YesNoDialogResult ShowRemoveFromIBardConfirmation();
        YesNoDialogResult ShowRemoveProfileConfirmation(string profileName);
        YesNoDialogResult ConfirmSharingSynchronizedToWrite();
        void ShowOverwriteBlockingElements(IEnumerable<IBardVisualRemotePath> blockingElementsRemotePaths);
        string GetPathToRestoreTo(IBardVisualRemotePath path);
        string GetPathToRestoreTo();
        string GetMigrationUserLocalAppPath();
        void PostMessageToGui(Exception exception);
        void PostBackgroundMessage(Exception exception);
        void PostBackgroundMessage(Exception exception, CollectedError.Subsystem subsystem);
        void PostUserMessage(CollectedError errorMessage);
        void PostBackgroundMessage(Exception exception, bool notifyUser);
        void PostBackgroundMessage(Exception exception, CollectedError.Subsystem subsystem, bool notifyUser);
        YesNoDialogResult ShowYesNoDialog(string p);
        string ShowRenameElementDialog(string oldName);
        string ShowAddElementDialog();
        IgnoreRetryCancelResult ShowUnableToDeleteFileDialog();
        void ShowFilePropertiesForm(IBardVisualRemotePath path, IFile file, ICollection<IRemoteFileVersionData> prevVersions);
        void ShowFilePropertiesForm(IBardVisualRemotePath path, IFileSystemElement sysElement);
        void ShowPermissionsForm(IFileSystemHandle handle);
        DownloadRecoveryQueryResult ShowDownloadRecoveryBigGui(string overwrittenElementPath);
        FilesSequenceUserQueryResult ShowDownloadReviveGui(string overwrittenElementPath);
        FilesSequenceUserQueryResult ShowDownloadOverwriteGui(string overwrittenElementPath);
        ITaskCompletionProcessRunner GetNewTaskCompletionProcessRunner(string targetPath);
        bool IsValidWindowsHandle(IntPtr windowHandle);
        void KillIBardWindows();
        bool TryExternalGuiAlive();
        void ForceRefreshIBardWindow(IntPtr windowHandle);
        void ShowDatabaseBackupWizardWindow(DBBackupData backupData);
        void CloseGui();
        void PostExceptionNotRaised(Type exceptionType);
        ICFSTester GetCFSTester();
        string GetGuiUserName();
        ApplicationTrustLevel ShowAnotherProcessUseAPIWindow(string filePath);
        bool MatchesContext(GuiProviderContext context);
        void Ping();
        void NotifyCopyEnqueued();
    }

    /// <summary>The well-known object of a GUI process through which the service reaches its IGuiProvider.</summary>
    public interface IGuiServiceProvider
    {
        IGuiProvider GuiProvider { get; }
    }
}
