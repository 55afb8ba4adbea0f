// Stand-in for the maker's string resources (Language): each key's text is the key's own name.
namespace Language
{
    public static class Resource
    {
        public static string AOF_IsKeySetFalse => nameof(AOF_IsKeySetFalse);
        public static string AOF_IsKeySetTrue => nameof(AOF_IsKeySetTrue);
        public static string AOF_IsPathToKeyRememberedFalse => nameof(AOF_IsPathToKeyRememberedFalse);
        public static string AOF_IsPathToKeyRememberedTrue => nameof(AOF_IsPathToKeyRememberedTrue);
        public static string ATEF_Directory => nameof(ATEF_Directory);
        public static string ATEF_File => nameof(ATEF_File);
        public static string ATEF_MultiValues => nameof(ATEF_MultiValues);
        public static string AccountExpiredException => nameof(AccountExpiredException);
        public static string AlreadyWithBackupStatus => nameof(AlreadyWithBackupStatus);
        public static string CLI_NoDBAdded => nameof(CLI_NoDBAdded);
        public static string CTP_TaskTypeDatabase => nameof(CTP_TaskTypeDatabase);
        public static string CTP_TaskTypeFiles => nameof(CTP_TaskTypeFiles);
        public static string Cancel => nameof(Cancel);
        public static string CannotRestoreToNetworkLocation => nameof(CannotRestoreToNetworkLocation);
        public static string ChooseFilesBackupSchedule => nameof(ChooseFilesBackupSchedule);
        public static string ChooseFilter => nameof(ChooseFilter);
        public static string ChooseRemoteLocation => nameof(ChooseRemoteLocation);
        public static string ChooseRemoteLocationSynchronization => nameof(ChooseRemoteLocationSynchronization);
        public static string ConfirmDeleteProfile => nameof(ConfirmDeleteProfile);
        public static string CopyInBackgroundEnqueuedPopupInfo => nameof(CopyInBackgroundEnqueuedPopupInfo);
        public static string DatabaseServer => nameof(DatabaseServer);
        public static string Delete => nameof(Delete);
        public static string DeleteFilterConfirmationText => nameof(DeleteFilterConfirmationText);
        public static string DeleteScheduleConfirmationText => nameof(DeleteScheduleConfirmationText);
        public static string DeleteServerTasksConfirmationText => nameof(DeleteServerTasksConfirmationText);
        public static string DeleteTaskConfirmationText => nameof(DeleteTaskConfirmationText);
        public static string Drive => nameof(Drive);
        public static string DuringTransfer => nameof(DuringTransfer);
        public static string EX_SessionLimitExceeded => nameof(EX_SessionLimitExceeded);
        public static string ElementIsSynchronizedWarning => nameof(ElementIsSynchronizedWarning);
        public static string EmptyPassword => nameof(EmptyPassword);
        public static string ErrorsOccured => nameof(ErrorsOccured);
        public static string ExceptionDuringReadText => nameof(ExceptionDuringReadText);
        public static string ExtTTState_Completed => nameof(ExtTTState_Completed);
        public static string ExtTTState_Connecting => nameof(ExtTTState_Connecting);
        public static string ExtTTState_EvaluatingStreamSize => nameof(ExtTTState_EvaluatingStreamSize);
        public static string ExtTTState_Stopped => nameof(ExtTTState_Stopped);
        public static string ExtTTState_Transferring => nameof(ExtTTState_Transferring);
        public static string ExtTTState_Waiting => nameof(ExtTTState_Waiting);
        public static string ExtTTState_WaitingForStream => nameof(ExtTTState_WaitingForStream);
        public static string FTP_InvalidPath => nameof(FTP_InvalidPath);
        public static string FTP_TaskType => nameof(FTP_TaskType);
        public static string FileRemovalWarning => nameof(FileRemovalWarning);
        public static string FilesBackupWizardTitle => nameof(FilesBackupWizardTitle);
        public static string FilesSynchronizationWizardTitle => nameof(FilesSynchronizationWizardTitle);
        public static string FilterNameAlreadyExists => nameof(FilterNameAlreadyExists);
        public static string FilterNameCannotBeNull => nameof(FilterNameCannotBeNull);
        public static string FolderPathIsInvalid => nameof(FolderPathIsInvalid);
        public static string InvalidComputerName => nameof(InvalidComputerName);
        public static string MoreFilesRemovalWarning => nameof(MoreFilesRemovalWarning);
        public static string MyComputer => nameof(MyComputer);
        public static string NetworkBackupHasDedicatedWizard => nameof(NetworkBackupHasDedicatedWizard);
        public static string NoBackupFilesSelected => nameof(NoBackupFilesSelected);
        public static string NoConnection => nameof(NoConnection);
        public static string NoDayOfTheMonthSelectedInTrigger => nameof(NoDayOfTheMonthSelectedInTrigger);
        public static string NoDayOfTheWeekSelectedInTrigger => nameof(NoDayOfTheWeekSelectedInTrigger);
        public static string NoDestinationFolderSelected => nameof(NoDestinationFolderSelected);
        public static string NotAcceptablePath => nameof(NotAcceptablePath);
        public static string NotCompressed => nameof(NotCompressed);
        public static string NotCorrectLoginData => nameof(NotCorrectLoginData);
        public static string NotificationBackupFinishedDelayed1Label => nameof(NotificationBackupFinishedDelayed1Label);
        public static string NotificationBackupFinishedDelayed2Label => nameof(NotificationBackupFinishedDelayed2Label);
        public static string NotificationBackupFinishedErrorLabel => nameof(NotificationBackupFinishedErrorLabel);
        public static string NotificationBackupFinishedOkLabel => nameof(NotificationBackupFinishedOkLabel);
        public static string NotificationBackupFinishedWarningLabel => nameof(NotificationBackupFinishedWarningLabel);
        public static string NotificationBackupStartDelayedLabel => nameof(NotificationBackupStartDelayedLabel);
        public static string NotificationBackupStartLabel => nameof(NotificationBackupStartLabel);
        public static string OBCKP_IBardPathErrorMessage => nameof(OBCKP_IBardPathErrorMessage);
        public static string OBCKP_SelectedDatabasesErrorMessage => nameof(OBCKP_SelectedDatabasesErrorMessage);
        public static string OBCKP_ServerErrorMessage => nameof(OBCKP_ServerErrorMessage);
        public static string OBCKP_ServerLoginErrorMessage => nameof(OBCKP_ServerLoginErrorMessage);
        public static string OBCKP_ServerPasswordErrorMessage => nameof(OBCKP_ServerPasswordErrorMessage);
        public static string OBCKP_Title => nameof(OBCKP_Title);
        public static string PGF_DownloadingPaused => nameof(PGF_DownloadingPaused);
        public static string PGF_DownloadingText => nameof(PGF_DownloadingText);
        public static string PGF_UploadingPaused => nameof(PGF_UploadingPaused);
        public static string PGF_UploadingText => nameof(PGF_UploadingText);
        public static string PSF_CurrentPasswordIncorrect => nameof(PSF_CurrentPasswordIncorrect);
        public static string PSF_IncorrectPasswordFormat => nameof(PSF_IncorrectPasswordFormat);
        public static string PSF_PasswordChangedSuccessufully => nameof(PSF_PasswordChangedSuccessufully);
        public static string PSF_PasswordsDoNotMatch => nameof(PSF_PasswordsDoNotMatch);
        public static string PermissionsCheckRead => nameof(PermissionsCheckRead);
        public static string PermissionsCheckWrite => nameof(PermissionsCheckWrite);
        public static string ProxyPortIsInvalid => nameof(ProxyPortIsInvalid);
        public static string Q_ShareSynchronizedForWrite => nameof(Q_ShareSynchronizedForWrite);
        public static string RenameFailed => nameof(RenameFailed);
        public static string ReportSendingProblem1 => nameof(ReportSendingProblem1);
        public static string ReportSendingProblem2 => nameof(ReportSendingProblem2);
        public static string ReportSendingProblem3 => nameof(ReportSendingProblem3);
        public static string ReportSendingPrompt => nameof(ReportSendingPrompt);
        public static string SMB_ChooseSmbPath => nameof(SMB_ChooseSmbPath);
        public static string SMB_ConnectionOK => nameof(SMB_ConnectionOK);
        public static string SMB_ConnectionTestFailed => nameof(SMB_ConnectionTestFailed);
        public static string SMB_InvalidPath => nameof(SMB_InvalidPath);
        public static string SMB_NotFoundPath => nameof(SMB_NotFoundPath);
        public static string SMB_TaskType => nameof(SMB_TaskType);
        public static string SMB_WizardTitle => nameof(SMB_WizardTitle);
        public static string SQLServerAdditionsNotAvailable => nameof(SQLServerAdditionsNotAvailable);
        public static string SQLServerInheritedScheduleName => nameof(SQLServerInheritedScheduleName);
        public static string SQL_DBConnectionExceptionMessage => nameof(SQL_DBConnectionExceptionMessage);
        public static string SSOAccountLocked => nameof(SSOAccountLocked);
        public static string ST_ServiceUnavabileError => nameof(ST_ServiceUnavabileError);
        public static string ScheduleNameAlreadyExists => nameof(ScheduleNameAlreadyExists);
        public static string ScheduleNameCannotBeNull => nameof(ScheduleNameCannotBeNull);
        public static string SelectDirectoryToSynchronize => nameof(SelectDirectoryToSynchronize);
        public static string SelectFilesToBackup => nameof(SelectFilesToBackup);
        public static string SelectTempFolderLocation => nameof(SelectTempFolderLocation);
        public static string SyncFolderShortcut => nameof(SyncFolderShortcut);
        public static string SyncFolderShortcutProfiled => nameof(SyncFolderShortcutProfiled);
        public static string SyncFolderShortcutProfiledDescription => nameof(SyncFolderShortcutProfiledDescription);
        public static string TT_DatabaseBackupMenuItemOnDisabled => nameof(TT_DatabaseBackupMenuItemOnDisabled);
        public static string TT_NoWritePrivilage => nameof(TT_NoWritePrivilage);
        public static string ThanksForReport1 => nameof(ThanksForReport1);
        public static string ThanksForReport2 => nameof(ThanksForReport2);
        public static string TooManyCommandsExecuted => nameof(TooManyCommandsExecuted);
        public static string UAF_CopyAttemptToSynchronizedDir => nameof(UAF_CopyAttemptToSynchronizedDir);
        public static string UW_Error => nameof(UW_Error);
        public static string UW_Information => nameof(UW_Information);
        public static string UW_Warning => nameof(UW_Warning);
        public static string VD_WriteOperationDenied => nameof(VD_WriteOperationDenied);
        public static string VssErrorMessage => nameof(VssErrorMessage);
        public static string WFGP_CloseOpenedLaterConfirmDeleteWindow => nameof(WFGP_CloseOpenedLaterConfirmDeleteWindow);
        public static string WFGP_CloseOpenedLaterConfirmRenameWindow => nameof(WFGP_CloseOpenedLaterConfirmRenameWindow);
        public static string WFGP_CloseOpenedLaterSelectAddWindow => nameof(WFGP_CloseOpenedLaterSelectAddWindow);
        public static string WFGP_ConfirmDeleteFiles => nameof(WFGP_ConfirmDeleteFiles);
        public static string WFGP_RestoreDescription => nameof(WFGP_RestoreDescription);
        public static string WFGP_UnableToDeleteFile => nameof(WFGP_UnableToDeleteFile);
        public static string WelcomeMessage => nameof(WelcomeMessage);
    }

    /// <summary>Marker types of the per-language resources (names for a ResourceManager).</summary>
    public class ResourcePl
    {
    }

    public class ResourceEn
    {
    }

    public class ResourceFr
    {
    }

    public class ResourceDe
    {
    }
}
