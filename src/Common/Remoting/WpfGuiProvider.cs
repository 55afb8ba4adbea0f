/*
 * Implements the GUI side of a remoting interface: a MarshalByRefObject that other parts of the
 * program call through a proxy to show WPF dialogs, message boxes, folder pickers and tray
 * notifications, and to read back what the user chose. Blocking requests resolve a view model from
 * VMContainer, open it through OpenAndWaitForClose on the captured UI dispatcher, and read the
 * result from the view model once it has closed. Several dialogs are kept single-instance with
 * Monitor.TryEnter locks, so a second concurrent request is refused with an info message and gets
 * null or No instead of waiting. Background errors first hop to a thread-pool thread, then go onto
 * the UI thread, and are handed to ErrorCollectingService one at a time under a shared lock.
 * Message texts pass through TranslateMsgAppName, which replaces the app-name placeholders.
 */
using IBardCore;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.ConnectivityManagement;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.FunctionalSubsystems.TransferTaskMangement.WorkingCopies.Exceptions;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using H.NotifyIcon;
using iBardWpfClient.Common.Collections;
using iBardWpfClient.Helpers;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.ViewModels.Modals.Actions;
using iBardWpfClient.ViewModels.Windows;
using iBardWpfClient.Views.Helpers;
using Utils;
using Utils.Helpers;
using ServiceClientCommon;
using IBardCommon.Paths;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.ViewModels.Lifecycle;
using System.Collections;
using System.IO;
using WpfUtil.Helpers.LongOperations;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem.Exceptions;
using iBardWpfClient.ViewModels.Modals.Actions.FileProperties;
using iBardWpfClient.ViewModels;
using IBardHighLevel.UserActionsFacadeHelpers;
using Ookii.Dialogs.Wpf;

namespace iBardWpfClient.Common.Remoting
{
    /// <summary>
    /// Deriving from MarshalByRefObject means remote callers hold a proxy to this single instance,
    /// so its methods can run on any thread and reach WPF only through the dispatcher given to the
    /// constructor.
    /// </summary>
    public class WpfGuiProvider : MarshalByRefObject, IGuiProvider
    {
        #region fields

        /// <summary>
        /// Stays null until the first ShowDatabaseBackupWizardWindow call creates it under
        /// _addDBTasksListLock, and is kept for every later call.
        /// </summary>
        private DBBackupAddTasksList _addDBTasksList = null;
        /// <summary>
        /// Dispatcher of the UI thread; every InvokeIfRequired call and every OpenAndWaitForClose
        /// call runs its work through it.
        /// </summary>
        private readonly Dispatcher _mainThreadDispatcher;

        /// <summary>
        /// Makes deliveries into ErrorCollectingService run one at a time, whichever
        /// PostBackgroundMessage overload queued them.
        /// </summary>
        private readonly object _collectedErrorsCommonLock = new object();
        /// <summary>
        /// Taken only with Monitor.TryEnter, so while one select-folder dialog is open a second
        /// request is refused at once instead of queuing behind it.
        /// </summary>
        private readonly object _singleSelectAddFormLock = new object();
        private readonly object _addDBTasksListLock = new object();

        // Lock to have only one active IBard remove dialog at the time
        private readonly object _singleRemoveFromIBardDialogLock = new object();
        /// <summary>
        /// Plays the same single-dialog role for the rename and add-folder dialog, which share this
        /// one lock.
        /// </summary>
        private readonly object _singleRenameDialogLock = new object();

        /// <summary>
        /// Gets whether the try-enter succeeded, so each caller of DoOperationInLock decides for
        /// itself what a refused lock means.
        /// </summary>
        private delegate void OperationInLock(bool lockAcquired);

        /// <summary>
        /// Wraps one ErrorCollectingService.PostErrorMessage overload, so the generic
        /// PostBackgroundMessage can run any of them the same way; the returned bool is not read.
        /// </summary>
        private delegate bool PostErrorMessage(ErrorCollectingService errorCollectingView);

        /// <summary>
        /// Swaps the message of selected exception types for a prepared user text before it is
        /// shown.
        /// </summary>
        private readonly UserMessageDecorator _messagesDecorator = new UserMessageDecorator();

        /// <summary>
        /// Created on the first read of the ExceptionUserNotifyPolicy property and reused after
        /// that.
        /// </summary>
        private ExceptionUserNotifyPolicy _exceptionUserNotifyPolicy;
        private readonly object _exceptionUserNotifyPolicySyncLock = new object();

        #endregion

        /// <summary>
        /// The dispatcher must belong to the UI thread, since modal windows and message boxes are
        /// marshalled onto it.
        /// </summary>
        internal WpfGuiProvider(Dispatcher mainThreadDispatcher)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <summary>
        /// Runs once per type, so CurrentContext is fixed for the whole process: the current
        /// Windows user's SID with an empty API guid.
        /// </summary>
        static WpfGuiProvider()
        {
            CurrentContext = new GuiProviderContext
            {
                Id = WindowsPrincipalHelper.UserSid,
                ApiGuid = Guid.Empty
            };
        }

        public void LogoutGui()
        {
            LoginWindowVM loginWindowVm = VMContainer.Resolve<LoginWindowVM>();
            loginWindowVm.Logout();
        }

        public void OpenBrowser(string address)
        {
            ProcessHelper.OpenBrowser(address);
        }

        #region Share element

        /// <summary>
        /// Both values are copied into the view model first; if the remote path or the element name
        /// is null, a generic error is shown and the sharing dialog is not opened.
        /// </summary>
        public void ShowItemSharingGui(IShareElementActions shareLogic)
        {
            ShareFileVM shareFileVM = VMContainer.Resolve<ShareFileVM>();

            shareFileVM.IBardPath = shareLogic.RemotePath.FullPath;
            shareFileVM.FileName = shareLogic.SharingElement.Name;

            if (shareLogic.RemotePath.FullPath == null || shareFileVM.FileName == null)
            {
                MessageBoxHelper.ShowUnknownError();
                return;
            }

            shareFileVM.OpenDialog();
        }

        #endregion

        #region Download quickly

        /// <summary>
        /// Opens no window of its own; the session is attached to StatusService, which follows the
        /// transfer from then on.
        /// </summary>
        public void ShowNewQuickDownloadGui(ITransferSession transferSession)
        {
            StatusService status = ModelContainer.Resolve<StatusService>();
            status.ConnectToSession(transferSession);
        }

        #endregion

        #region Select Add / Move

        /// <summary>
        /// Blocks the caller until the remote content window closes. Any result other than OK gives
        /// null; on OK the response carries the chosen path together with the encryption, schedule,
        /// filter, compression and VSS settings.
        /// </summary>
        private SelectAddResponse ShowSelectAddGuiInternal(RemoteContentAction remoteAction)
        {
            RemoteContentWindowVM remoteContentWindow = VMContainer.Resolve<RemoteContentWindowVM>();
            remoteContentWindow.RemoteAction = remoteAction;

            remoteContentWindow.OpenAndWaitForClose(remoteContentWindow.Open, _mainThreadDispatcher);

            if (remoteContentWindow.DialogResult != OkCancelDialogResult.OK)
            {
                return null;
            }

            return new SelectAddResponse(remoteContentWindow.SelectedPath, remoteContentWindow.EncryptionType, remoteContentWindow.SelectedScheduleId, remoteContentWindow.SelectedFilterId, remoteContentWindow.CompressPackages, remoteContentWindow.ForceVSS);
        }

        private SelectAddResponse ShowSelectFolderGui(RemoteContentAction remoteAction)
        {
            bool lockAcquired = false;
            try
            {
                // TryEnter with no timeout returns false at once when another thread holds the
                // lock, so the caller gets an info message and null.
                lockAcquired = Monitor.TryEnter(_singleSelectAddFormLock);
                if (!lockAcquired)
                {
                    ShowMessage(Language.Resource.WFGP_CloseOpenedLaterSelectAddWindow);
                    return null;
                }

                return ShowSelectAddGuiInternal(remoteAction);
            }
            finally
            {
                // Exit is called only after a successful enter, because Monitor.Exit on a lock the
                // thread does not own throws SynchronizationLockException.
                if (lockAcquired) Monitor.Exit(_singleSelectAddFormLock);
            }
        }

        public SelectAddResponse ShowSelectFolderToAddGui(bool isScheduleOrFilterSelectionEnabled)
        {
            // The flag picks the selection mode: true allows choosing schedules and filters, false
            // gives plain file and folder selection.
            return ShowSelectFolderGui(isScheduleOrFilterSelectionEnabled ? RemoteContentAction.FolderAndFileSelectionWithFilters : RemoteContentAction.FolderAndFileSelection);
        }

        public SelectAddResponse ShowSelectFolderToMoveGui()
        {
            // A move only needs a target folder, so files cannot be picked in this mode.
            return ShowSelectFolderGui(RemoteContentAction.FolderSelectionOnly);
        }

        public IDictionary<ChangedLocalizationPair, SelectAddResponse> ShowUnsynchronizedAlertGui(ICollection<ChangedLocalizationPair> unsynchronizedPaths)
        {
            throw new NotImplementedException();
        }

        public ICollection<ChangedLocalizationPair> ShowMigrationAlertForm(IUserActionsFacade userActionsFacade, IUserQueriesFacade userQueriesFacade, ICollection<ChangedLocalizationPair> pathPair)
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Blocks until the overwrite query closes, then returns whatever the view model holds in
        /// Result.
        /// </summary>
        public FilesSequenceUserQueryResult ShowFilesOverwriteQueryGui(string fileName)
        {
            FilesOverwriteQueryVM filesOverwriteQueryVm = VMContainer.Resolve<FilesOverwriteQueryVM>();
            filesOverwriteQueryVm.FileName = fileName;
            filesOverwriteQueryVm.OpenAndWaitForClose(filesOverwriteQueryVm.OpenDialog, _mainThreadDispatcher);

            return filesOverwriteQueryVm.Result;
        }

        public void ShowProcessingBarGui()
        {
        }

        public void HideProcessingBarGui()
        {
        }

        /// <summary>
        /// Queued to the thread pool so the caller does not wait for the message box; thread-pool
        /// items can run in parallel, so the order of several queued messages is not kept.
        /// </summary>
        public void ShowErrorMessage(Exception ex)
        {
            ThreadPool.QueueUserWorkItem(p => MessageBoxHelper.ShowError(ex));
        }

        #region Exceed quota

        public IgnoreRetryCancelResult ShowFileExceedsQuotaDialog(string fileName)
        {
            FileExceedsQuotaDialogVM fileExceedsQuotaDialogVM = VMContainer.Resolve<FileExceedsQuotaDialogVM>();
            fileExceedsQuotaDialogVM.FileName = fileName;
            fileExceedsQuotaDialogVM.OpenAndWaitForClose(fileExceedsQuotaDialogVM.Open, _mainThreadDispatcher);

            return fileExceedsQuotaDialogVM.Result;
        }

        #endregion

        public void ShowMessage(string message)
        {
            //We are doing it in threadpool thread in order not to block the main thread
            ThreadPool.QueueUserWorkItem(p => MessageBoxHelper.ShowInfo(message));
        }

        public void ShowUserMessagesWindow(IUserMessage message)
        {
            // The message window is opened inside LongOperationWorker.DoLongOperation, not called
            // directly on this thread.
            void MethodToDoInLongOperation()
            {
                MessagesVM messageVm = VMContainer.Resolve<MessagesVM>();
                messageVm.UserMessage = message;
                messageVm.Open();
            };

            new LongOperationWorker().DoLongOperation(MethodToDoInLongOperation);
        }

        /// <summary>
        /// Shares _singleRemoveFromIBardDialogLock with ShowRemoveProfileConfirmation, so the two
        /// confirmations also exclude each other. A refused call shows an info message and answers
        /// No.
        /// </summary>
        public YesNoDialogResult ShowRemoveFromIBardConfirmation()
        {
            YesNoDialogResult result = YesNoDialogResult.No;

            DoOperationInLock(
                lockAcquired =>
                {
                    if (!lockAcquired)
                    {
                        ShowMessage(Language.Resource.WFGP_CloseOpenedLaterConfirmDeleteWindow);
                        result = YesNoDialogResult.No;
                        return;
                    }

                    // Only MessageBoxResult.Yes maps to Yes; every other result counts as No.
                    result = MessageBox.Show(TranslateMsgAppName(Language.Resource.WFGP_ConfirmDeleteFiles), "iBard24",
                       MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes
                       ? YesNoDialogResult.Yes
                       : YesNoDialogResult.No;
                },
                _singleRemoveFromIBardDialogLock);

            return result;
        }

        public YesNoDialogResult ShowRemoveProfileConfirmation(string profileName)
        {
            YesNoDialogResult result = YesNoDialogResult.No;
            DoOperationInLock(lockAcquired =>
            {
                if (!lockAcquired)
                {
                    ShowMessage(Language.Resource.WFGP_CloseOpenedLaterConfirmDeleteWindow);
                    result = YesNoDialogResult.No;
                    return;
                }

                // The profile name is put into the text by string.Format before the app-name
                // placeholders are replaced.
                result = MessageBox.Show(TranslateMsgAppName(string.Format(Language.Resource.ConfirmDeleteProfile, profileName)), "iBard24",
                       MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes
                       ? YesNoDialogResult.Yes
                       : YesNoDialogResult.No;
            }, _singleRemoveFromIBardDialogLock);
            return result;
        }

        /// <summary>
        /// Calls method whether or not the lock was taken and passes the outcome along; the finally
        /// block releases the lock even when method throws, but only when it was acquired.
        /// </summary>
        private void DoOperationInLock(OperationInLock method, object lockObject)
        {
            bool lockAcquired = false;
            try
            {
                lockAcquired = Monitor.TryEnter(lockObject);

                method(lockAcquired);
            }
            finally
            {
                if (lockAcquired) Monitor.Exit(lockObject);
            }
        }

        public YesNoDialogResult ConfirmSharingSynchronizedToWrite()
        {
            // Shows the box on the calling thread, with no lock and no dispatcher hop.
            return MessageBox.Show(TranslateMsgAppName(Language.Resource.Q_ShareSynchronizedForWrite), "iBard24", MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.Yes
                ? YesNoDialogResult.Yes
                : YesNoDialogResult.No;
        }

        /// <summary>
        /// Every blocking element's full remote path is added to the view model's list before the
        /// window opens.
        /// </summary>
        public void ShowOverwriteBlockingElements(IEnumerable<IBardVisualRemotePath> blockingElementsRemotePaths)
        {
            OverwriteBlockingElementsInfoVM overwriteBlockingElementsInfoVM = VMContainer.Resolve<OverwriteBlockingElementsInfoVM>();
            foreach (var path in blockingElementsRemotePaths)
            {
                overwriteBlockingElementsInfoVM.BlockingElements.Add(path.FullPath);
            }
            overwriteBlockingElementsInfoVM.Open();
        }

        /// <summary>
        /// Runs inside InvokeIfRequired, whose Invoke is synchronous, so selectedFolderPath is set
        /// before the return. The picker starts in the parent of the local folder mapped from path;
        /// cancelling gives null.
        /// </summary>
        public string GetPathToRestoreTo(IBardVisualRemotePath path)
        {
            string selectedFolderPath = null;

            InvokeIfRequired(() =>
            {
                VistaFolderBrowserDialog folderBrowserDialog = new VistaFolderBrowserDialog();
                IServiceFacade serviceFacade = ModelContainer.Resolve<IServiceFacade>();

                if (path != null)
                {
                    try
                    {
                        IBardLocalPath localPath = serviceFacade.UserQueriesFacade.GetLocalPath(path);
                        folderBrowserDialog.SelectedPath = localPath.GetParent().FullPath;
                    }
                    catch (Exception)
                    {
                        // If the remote path cannot be mapped to a local one, the picker opens
                        // without a preset folder; the null set here is overwritten by the result
                        // handling below.
                        selectedFolderPath = null;
                    }
                }

                folderBrowserDialog.Description = Language.Resource.WFGP_RestoreDescription;

                bool? result = folderBrowserDialog.ShowDialog();

                // ShowDialog returns true only when the user confirms a folder.
                if (result.Value)
                {
                    selectedFolderPath = folderBrowserDialog.SelectedPath;
                }
                else
                {
                    selectedFolderPath = null;
                }
            });

            return selectedFolderPath;
        }

        public string GetPathToRestoreTo()
        {
            // A null path skips the local-path lookup, so the picker opens at its own default
            // folder.
            return GetPathToRestoreTo(null);
        }

        public string GetMigrationUserLocalAppPath()
        {
            throw new NotImplementedException();
        }

        public void PostMessageToGui(Exception exception)
        {
            // Shown at once as a warning with the decorated text, not sent to the background error
            // collector.
            MessageBoxHelper.ShowWarning(_messagesDecorator.DecorateUserMessage(exception));
        }

        public void PostBackgroundMessage(Exception exception)
        {
            // The public PostBackgroundMessage overloads differ only in which PostErrorMessage
            // overload the lambda calls, passing subsystem and notifyUser through when given.
            PostBackgroundMessage(exception, errorCollectingView => errorCollectingView.PostErrorMessage(exception, this));
        }

        public void PostBackgroundMessage(Exception exception, CollectedError.Subsystem subsystem)
        {
            PostBackgroundMessage(exception, errorCollectingView => errorCollectingView.PostErrorMessage(exception, subsystem, this));
        }

        public void PostUserMessage(CollectedError errorMessage)
        {
            // Windowed errors are shown at once as a warning box; all others go to the background
            // error collector.
            if (errorMessage.IsWindowed)
            {
                MessageBoxHelper.ShowWarning(_messagesDecorator.DecorateUserMessage(errorMessage));
                return;
            }

            PostBackgroundMessage(errorMessage, errorCollectingView => errorCollectingView.PostErrorMessage(errorMessage, this));
        }

        public void PostBackgroundMessage(Exception exception, bool notifyUser)
        {
            PostBackgroundMessage(exception, errorCollectingView => errorCollectingView.PostErrorMessage(exception, notifyUser, this));
        }

        public void PostBackgroundMessage(Exception exception, CollectedError.Subsystem subsystem, bool notifyUser)
        {
            PostBackgroundMessage(exception, errorCollectingView => errorCollectingView.PostErrorMessage(exception, subsystem, notifyUser, this));
        }

        /// <summary>
        /// Two hops: the thread pool frees the caller at once, then the work is marshalled onto the
        /// UI thread, where the lock keeps deliveries into ErrorCollectingService from overlapping.
        /// </summary>
        private void PostBackgroundMessage<T>(T collectedError, PostErrorMessage method)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                InvokeIfRequired(() =>
                {
                    lock (_collectedErrorsCommonLock)
                    {
                        ErrorCollectingService errorCollectingService = ModelContainer.Resolve<ErrorCollectingService>();
                        method(errorCollectingService);
                    }
                });
            });
        }

        public YesNoDialogResult ShowYesNoDialog(string p)
        {
            YesNoDialogResult result = YesNoDialogResult.No;
            // The message box runs on the UI thread and the lambda writes the captured result
            // before Invoke returns.
            InvokeIfRequired(
                () =>
                    result = MessageBox.Show(TranslateMsgAppName(p), "iBard24", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes
                       ? YesNoDialogResult.Yes
                       : YesNoDialogResult.No);

            return result;
        }

        public string ShowRenameElementDialog(string oldName)
        {
            return ShowRenameOrAddElementDialog(oldName, RenameOrAddFileVMOperation.Rename);
        }

        public string ShowAddElementDialog()
        {
            return ShowRenameOrAddElementDialog(null, RenameOrAddFileVMOperation.AddFolder);
        }

        #region rename helpers

        /// <summary>
        /// Rename preloads the old name while AddFolder starts empty. actionCanceled turns false
        /// only when the OK command fires, so closing the dialog any other way returns null.
        /// </summary>
        private string ShowRenameOrAddElementDialog(string oldElementName, RenameOrAddFileVMOperation operation)
        {
            bool lockAcquired = false;
            try
            {
                lockAcquired = Monitor.TryEnter(_singleRenameDialogLock);
                if (!lockAcquired)
                {
                    ShowMessage(Language.Resource.WFGP_CloseOpenedLaterConfirmRenameWindow);
                    return null;
                }

                RenameOrAddFileVM renameOrAddFileVm = VMContainer.Resolve<RenameOrAddFileVM>();
                renameOrAddFileVm.Operation = operation;

                bool actionCanceled = true;
                // Example: the user types "Reports" and presses OK, the handler sets
                // actionCanceled to false, and "Reports" is returned from FileName.
                EventHandler<EventArgs> okCancelEventhandler = (s, e) => actionCanceled = false;

                renameOrAddFileVm.OKCommandExecuted += okCancelEventhandler;

                if (renameOrAddFileVm.Operation == RenameOrAddFileVMOperation.Rename)
                {
                    renameOrAddFileVm.FileName = oldElementName;
                }

                renameOrAddFileVm.OpenAndWaitForClose(renameOrAddFileVm.OpenDialog, _mainThreadDispatcher);

                // The handler is detached after closing, so a view model resolved again later
                // cannot flip this call's flag.
                renameOrAddFileVm.OKCommandExecuted -= okCancelEventhandler;
                if (!actionCanceled)
                {
                    return renameOrAddFileVm.FileName;
                }

                return null;
            }
            finally
            {
                if (lockAcquired) Monitor.Exit(_singleRenameDialogLock);
            }
        }

        #endregion

        public IgnoreRetryCancelResult ShowUnableToDeleteFileDialog()
        {
            // A Yes/No box stands in for retry/cancel: Yes gives Retry and No gives Cancel, and
            // Ignore is never returned.
            MessageBoxResult result = MessageBox.Show(TranslateMsgAppName(Language.Resource.WFGP_UnableToDeleteFile),
                "iBard24",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            switch (result)
            {
                case MessageBoxResult.Yes:
                    return IgnoreRetryCancelResult.Retry;

                case MessageBoxResult.No:
                    return IgnoreRetryCancelResult.Cancel;

                default:
                    throw new NotSupportedException("Unsupported dialog result!");
            }
        }

        #region show properties forms

        public void ShowFilePropertiesForm(IBardVisualRemotePath path, IFile file, ICollection<IRemoteFileVersionData> prevVersions)
        {
            // The versioning view model gets the file name, a large icon picked by extension, and
            // the remote path of the parent folder; for "report.pdf" the icon lookup gets ".pdf".
            VersioningVM versioningViewModel = VMContainer.Resolve<VersioningVM>();

            versioningViewModel.FileName = file.Name;
            versioningViewModel.Icon = IconsProvider.Instance.GetIconForExtension(Path.GetExtension(file.Name), IconSize.Large);
            versioningViewModel.IBardPath = path.GetParent().FullPath;

            versioningViewModel.OpenDialog();
        }

        public void ShowFilePropertiesForm(IBardVisualRemotePath path, IFileSystemElement sysElement)
        {
            PropertiesVM propertiesVm = VMContainer.Resolve<PropertiesVM>();
            propertiesVm.OpenDialog(path, sysElement);
        }

        public void ShowPermissionsForm(IFileSystemHandle handle)
        {
            FilePermissionsVM filePermissionsVM = VMContainer.Resolve<FilePermissionsVM>();

            filePermissionsVM.OpenDialog(handle);
        }

        #endregion

        #region ShowDownloadReviveGui

        public DownloadRecoveryQueryResult ShowDownloadRecoveryBigGui(string overwrittenElementPath)
        {
            throw new NotImplementedException();
        }

        public FilesSequenceUserQueryResult ShowDownloadReviveGui(string overwrittenElementPath)
        {
            throw new NotImplementedException();
        }

        public FilesSequenceUserQueryResult ShowDownloadOverwriteGui(string overwrittenElementPath)
        {
            FilesOverwriteQueryVM filesOverwriteQueryVm = VMContainer.Resolve<FilesOverwriteQueryVM>();
            filesOverwriteQueryVm.FileName = overwrittenElementPath;
            // Same flow as ShowFilesOverwriteQueryGui, except the window is opened through Open
            // instead of OpenDialog.
            filesOverwriteQueryVm.OpenAndWaitForClose(filesOverwriteQueryVm.Open, _mainThreadDispatcher);

            return filesOverwriteQueryVm.Result;
        }

        #endregion

        #region Task completion processes

        public ITaskCompletionProcessRunner GetNewTaskCompletionProcessRunner(string targetPath)
        {
            // The runner gets this provider, so whatever GUI it needs comes back through these
            // same methods.
            return new TaskCompletionProcessRunner(targetPath, this);
        }

        #endregion

        #region killing external windows, alive testing and closing GUI

        /*
         * Check if window with passed handle is valid window handle.
         */

        public bool IsValidWindowsHandle(IntPtr windowHandle)
        {
            bool result = false;

            // Asks the native IsWindow call whether the handle still names an existing window.
            result = NativeMethods.IsWindow(windowHandle);
            return result;
        }

        /*
         * Kills all IBard windows
         */
        public void KillIBardWindows()
        {
            // The work is done by CoreSettings.KillIBardWindows.
            CoreSettings.KillIBardWindows();
        }

        /*
         * Tries if external GUI process running on current OS is alive.
         */
        public bool TryExternalGuiAlive()
        {
            // The GUI runs in this process, so the liveness probe always reports true.
            return true;
        }

        /*
         * Force refreshing of handled IBard window
         */
        public void ForceRefreshIBardWindow(IntPtr windowHandle)
        {
            // PostMessage queues WM_FORCE_REFRESH and returns without waiting for the target
            // window; wParam carries the current tick count.
            InvokeIfRequired(() => NativeMethods.PostMessage(windowHandle, NativeMethods.WM_FORCE_REFRESH, (IntPtr)NativeMethods.GetTickCount(), IntPtr.Zero));
        }

        public void ShowDatabaseBackupWizardWindow(DBBackupData backupData)
        {
            // The backup task list is created on the first wizard request and reused after that,
            // so later requests add to the same list. The null check is locked, so two first
            // requests made at the same moment create one list.
            lock (_addDBTasksListLock)
            {
                if (_addDBTasksList == null)
                {
                    IServiceFacade serviceFacade = ModelContainer.Resolve<IServiceFacade>();
                    _addDBTasksList = new DBBackupAddTasksList(serviceFacade.UserQueriesFacade);
                    _addDBTasksList.ViewModelsCreated();
                }
            }

            // Add runs outside the lock, once the list is known to exist.
            _addDBTasksList.Add(backupData);
        }

        public void CloseGui()
        {
            // AppVM.Exit is called on the UI thread, since it shuts down WPF objects.
            InvokeIfRequired(() =>
            {
                AppVM appVM = VMContainer.Resolve<AppVM>();
                appVM.Exit();
            });
        }

        public void PostExceptionNotRaised(Type exceptionType)
        {
            // Goes through the property, so the policy is created on first use.
            ExceptionUserNotifyPolicy.PostExceptionNotRaised(exceptionType);
        }

        private void InvokeIfRequired(VoidAction action)
        {
            // Dispatcher.Invoke is synchronous: it runs the action at once when already on the UI
            // thread, and otherwise marshals it there and blocks until it finishes.
            _mainThreadDispatcher.Invoke(action);
        }

        private string TranslateMsgAppName(string msg)
        {
            // Both placeholders get the same short name that serves as the message box caption, so
            // "Remove $APP_NAME$ files?" ends up with that caption's name in place of the token.
            string retValue = msg.Replace("$APP_NAME$", "iBard24");
            retValue = retValue.Replace("$FULL_APP_NAME$", "iBard24");
            return retValue;
        }

        public ICFSTester GetCFSTester()
        {
            var instance = CFSTester.Instance;
            // With no CFSTester instance, a CFSTesterImpl built with two null arguments is
            // returned instead.
            return instance == null ? new CFSTesterImpl(null, null) : instance.GetTesterImpl();
        }

        public string GetGuiUserName()
        {
            // Gives the name of the Windows user this GUI runs as.
            return WindowsPrincipalHelper.Name;
        }

        public ApplicationTrustLevel ShowAnotherProcessUseAPIWindow(string filePath)
        {
            AnotherProcessUseAPIVM anotherProcessUseApiVM = VMContainer.Resolve<AnotherProcessUseAPIVM>();
            // Only the file name part is shown: "C:\Tools\sync.exe" becomes "sync.exe". The call
            // blocks until the window closes.
            anotherProcessUseApiVM.ApplicationName = Path.GetFileName(filePath);
            anotherProcessUseApiVM.OpenAndWaitForClose(anotherProcessUseApiVM.Open, _mainThreadDispatcher);
            return anotherProcessUseApiVM.Result;
        }
        #endregion
        #region Additional helper classes
        /// <summary>
        /// Looks up exceptions by their exact runtime type, so a derived exception type is not
        /// matched and keeps its own message.
        /// </summary>
        private class UserMessageDecorator
        {
            private readonly Dictionary<Type, string> _decoratedExceptions;

            private readonly Lazy<LinksService> _lazyLinksService = new Lazy<LinksService>(ModelContainer.Resolve<LinksService>);

            public UserMessageDecorator()
            {
                // Reading Value here resolves LinksService as soon as the decorator is built,
                // which happens while WpfGuiProvider's field initializers run.
                _decoratedExceptions = new Dictionary<Type, string>
                {
                    {typeof(VSSSupportLoadingException), string.Format(Language.Resource.VssErrorMessage, _lazyLinksService.Value.LinkUrls.VssErrorMoreInfoFaqURL)}
                };
            }

            public string DecorateUserMessage(CollectedError error)
            {
                // Falls back to the exception's own Message when no prepared text exists for its
                // type.
                Type exceptionType = error.Exception.GetType();
                if (!_decoratedExceptions.ContainsKey(exceptionType))
                {
                    return error.Exception.Message;
                }
                else
                {
                    return _decoratedExceptions[exceptionType];
                }
            }

            public string DecorateUserMessage(Exception exception)
            {
                Type exceptionType = exception.GetType();
                if (!_decoratedExceptions.ContainsKey(exceptionType))
                {
                    return exception.Message;
                }
                else
                {
                    return _decoratedExceptions[exceptionType];
                }
            }
        }

        #endregion Additional helper classes

        /// <summary>
        /// Set only in the static constructor, because the setter is private.
        /// </summary>
        public static GuiProviderContext CurrentContext { get; private set; }
        public bool MatchesContext(GuiProviderContext context)
        {
            // Accepts its own context or the InteractiveGui marker, so requests aimed at any
            // interactive GUI also reach this provider.
            return CurrentContext == context || context == GuiProviderContext.InteractiveGui;
        }

        public bool IsInteractive
        {
            // The provider always reports itself as interactive.
            get { return true; }
        }

        public void Ping()
        {
            //no additional action required
        }

        public ExceptionUserNotifyPolicy ExceptionUserNotifyPolicy
        {
            get
            {
                // The lock makes concurrent first readers share one policy instance instead of
                // each creating its own.
                lock (_exceptionUserNotifyPolicySyncLock)
                {
                    return _exceptionUserNotifyPolicy ?? (_exceptionUserNotifyPolicy = new ExceptionUserNotifyPolicy());
                }
            }
        }

        public void NotifyCopyEnqueued()
        {
            try
            {
               TaskbarIcon taskbarIcon = ViewContainer.Resolve<TaskbarIcon>();
                taskbarIcon.ShowNotification("iBard24", Language.Resource.CopyInBackgroundEnqueuedPopupInfo, H.NotifyIcon.Core.NotificationIcon.Info);
            }
            catch (Exception ex)
            {
                Logger.WriteException(ex);
                throw;
            }
        }
    }
}
