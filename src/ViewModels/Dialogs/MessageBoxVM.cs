/*
 * Drives a single message dialog that works in one of two modes. The general Show overloads fill
 * in text, title, type and an optional exception, then open the window with log sending turned
 * off. Show(IReportingService) instead opens an error prompt, subscribes to the service's start
 * and end events and enables sending. Those two handlers then rewrite the dialog's text and flags
 * to match the outcome of the send. OnClose detaches the handlers, and the failure handler
 * prepares the helper view model that the open-locations command uses later.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Language;
using IBardHighLevel.UserActionsFacadeHelpers;
using Utils;
using Ookii.Dialogs.Wpf;
using System.Windows;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.Services;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;

namespace iBardWpfClient.ViewModels.Dialogs
{
    [MultipleVM]
    public class MessageBoxVM : WindowViewModel
    {
        #region Private Fields

        private MessageType _messageType;
        private ReportingStatus _reportingStatus;

        private bool _sendingLogsAvailable;
        private bool _isSending = false;
        private bool _logsSended = false;
        private bool _logsSendingFailed;

        private bool _generalMessageVisibility;

        private string _title;

        private bool _isCustomMessageVisible;
        private string _helpEmail;
        private string _logFileName;
        private string _content;

        /// <summary>
        /// Both Show paths set this, but only Show(IReportingService) subscribes to its events. The
        /// send command and the failure handler use this same instance.
        /// </summary>
        private IReportingService _reportingService;

        #endregion

        #region Public Properties

        public ReportingStatus ReportingStatus
        {
            get { return _reportingStatus; }
            set
            {
                Set(() => ReportingStatus, ref _reportingStatus, value);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                Set(() => Title, ref _title, value);
            }
        }

        public string Content
        {
            get { return _content; }
            set
            {
                Set(() => Content, ref _content, value);
            }
        }

        public MessageType MessageType
        {
            get { return _messageType; }
            set
            {
                Set(() => MessageType, ref _messageType, value);
            }
        }

        public Exception Exception { get; set; }

        public bool HasException
        {
            get { return false; }
        }

        public bool IsSending
        {
            get { return _isSending; }
            set { Set(() => IsSending, ref _isSending, value); }
        }

        public bool LogsSended
        {
            get { return _logsSended; }
            set { Set(() => LogsSended, ref _logsSended, value); }
        }

        public bool SendingLogsAvailable
        {
            get { return _sendingLogsAvailable; }
            set { Set(() => SendingLogsAvailable, ref _sendingLogsAvailable, value); }
        }

        public bool GeneralMessageVisibility
        {
            get { return _generalMessageVisibility; }
            set { Set(() => GeneralMessageVisibility, ref _generalMessageVisibility, value); }
        }

        public bool LogsSendingFailed
        {
            get { return _logsSendingFailed; }
            set { Set(() => LogsSendingFailed, ref _logsSendingFailed, value); }
        }

        /// <summary>
        /// Whether the predefined error message should be visible.
        /// </summary>
        public bool IsCustomMessageVisible
        {
            get { return _isCustomMessageVisible; }
            set
            {
                Set(() => IsCustomMessageVisible, ref _isCustomMessageVisible, value);
            }
        }

        public string LogFileName
        {
            get { return _logFileName; }
            set
            {
                Set(() => LogFileName, ref _logFileName, value);
            }
        }

        public string HelpEmail
        {
            get { return _helpEmail; }
            set
            {
                Set(() => HelpEmail, ref _helpEmail, value);
            }
        }

        #endregion

        #region Private Fields & Properties

        private ICommand _sendLogsCommand;
        public ICommand SendLogsCommand
        {
            get
            {
                // The command is created once, on first access, and reused after that. It passes
                // the current Content to the service as the report text. After
                // Show(IReportingService), Content is the prompt followed by the help address, so
                // the fixed default text applies only when Content is null.
                return LazyInit(ref _sendLogsCommand, () =>
                    new RelayCommand(() =>
                    {
                        if (Content == null)
                            Content = "Raport wysłany automatycznie.";

                        _reportingService.SendLogFiles(Content);
                    }));
            }
        }

        private ICommand _openLocalizationCommand;
        public ICommand OpenLocalizationsCommand
        {
            get
            {
                // _vm is assigned only in the send-failure handler, so this command relies on a
                // failed send having happened first; until then _vm is null.
                return LazyInit(ref _openLocalizationCommand, () => new RelayCommand(() =>
                {
                        _vm.OpenLocalizations();
                }));
            }
        }

        /// <summary>
        /// Holds the log-package helper created after a failed send. It supplies LogFileName and
        /// opens the log locations.
        /// </summary>
        private OpenLogsLocalizationsVM _vm;

        #endregion

        #region Modal Hosted VM

        /// <summary>
        /// Removes the handlers added by Show(IReportingService), so a reporting service that
        /// outlives the dialog stops updating it. The null check covers dialogs opened without a
        /// service.
        /// </summary>
        protected override void OnClose()
        {
            if(_reportingService != null)
            {
                _reportingService.SendLogFilesStarted -= ReportingServiceOnSendLogFilesStarted;
                _reportingService.SendLogFilesEnded -= ReportingServiceOnSendLogFilesEnded;
            }

            base.OnClose();
        }

        #endregion

        #region Message Box

        /// <summary>
        /// The title is the raw error resource, whereas the exception overload below wraps it
        /// through AppService.GetWindowTitle.
        /// </summary>
        public void ShowError(string message)
        {
            MessageType = MessageType.Error;
            Show(message, Resource.UW_Error);
        }

        /// <summary>
        /// ex must not be null, because its Message is read directly.
        /// </summary>
        public void ShowError(Exception ex)
        {
            MessageType = MessageType.Error;
            
            Show(ex.Message, AppService.GetWindowTitle(Resource.UW_Error));
        }

        public void ShowInfo(string message)
        {
            MessageType = MessageType.Information;
            Show(message, Resource.UW_Information);
        }

        public void ShowWarning(string message)
        {
            MessageType = MessageType.Warning;
            Show(message, Resource.UW_Warning);
        }

        public void Show(string messageContent, string messageTitle)
        {
            Show(messageContent, messageTitle, null);
        }

        /// <summary>
        /// Calls the five-argument overload, which sets IsCustomMessageVisible to true, then sets
        /// it to false once OpenDialog has returned. The helper's type-specific messages come
        /// through here.
        /// </summary>
        internal void Show(string messageContent, string messageTitle, Exception exception, MessageType messageType)
        {
            this.Show(messageContent, messageTitle, exception, messageType, null);
            this.IsCustomMessageVisible = false;
        }

        /// <summary>
        /// Same as the overload above, but IsCustomMessageVisible ends up true and the type is
        /// always Information, whatever the exception is.
        /// </summary>
        public void Show(string messageContent, string messageTitle, Exception exception)
        {
            this.Show(messageContent, messageTitle, exception, MessageType.Information, null);
            this.IsCustomMessageVisible = true; // checkbox with information and message about logs
        }

        public void Show(IReportingService service)
        {
            IsCustomMessageVisible = false;
            GeneralMessageVisibility = true;

            Title = Resource.UW_Error;
            MessageType = MessageType.Error;

            // reporting service is available
            _reportingService = service;
            // The help address resolved here is reused later in the failure text, so it must be
            // set before either event handler runs.
            LinksService _linksService = ModelContainer.Resolve<LinksService>();
            HelpEmail = _linksService.LinkUrls.HelpURL;
            Content = Resource.ReportSendingPrompt + " " + HelpEmail;
            if (_reportingService != null)
            {
                _reportingService.SendLogFilesStarted += ReportingServiceOnSendLogFilesStarted;
                _reportingService.SendLogFilesEnded += ReportingServiceOnSendLogFilesEnded;
            }


            // MessageType was set to Error just above, so this reduces to service being non-null.
            // A null service opens the prompt with sending unavailable and no handlers attached.
            SendingLogsAvailable = service is IReportingService
                && MessageType == MessageType.Error;

            // The status starts at CanSend; the started handler moves it to Sending.
            ReportingStatus = ReportingStatus.CanSend;

            OpenDialog();
        }

        /// <summary>
        /// Generic entry point. It hides the general error block, disables log sending and does not
        /// subscribe to the service, even when one is passed.
        /// </summary>
        public void Show(string messageContent, string messageTitle, Exception exception, MessageType messageType, IReportingService service)
        {
            IsCustomMessageVisible = true;
            GeneralMessageVisibility = false;
            Content = messageContent;
            Title = messageTitle;
            Exception = exception;
            MessageType = messageType;

            _reportingService = service;

            SendingLogsAvailable = false;

            OpenDialog();
        }

        /// <summary>
        /// Runs when the service finishes sending. On success the dialog becomes an information
        /// message with thanks. On failure it builds a local log package through the helper view
        /// model and shows the package's file name and the help address, so the user can send it by
        /// hand.
        /// </summary>
        private void ReportingServiceOnSendLogFilesEnded(object sender, OperationWorkerEventArgs e)
        {
            if (!e.ExceptionThrown)
            {
                MessageType = MessageType.Information;
                Title = Resource.UW_Information;
                LogsSended = true;
                Content = Resource.ThanksForReport1 + Environment.NewLine + Resource.ThanksForReport2;
            }
            else
            {
                // Kept in _vm so that OpenLocalizationsCommand can later open the location of this
                // package.
                _vm = VMContainer.Resolve<OpenLogsLocalizationsVM>();
                _vm.PrepareLogs(_reportingService);
                LogFileName = _vm.LogPackName;
                LogsSendingFailed = true;
                Content = Resource.ReportSendingProblem1 + Environment.NewLine
                    + Resource.ReportSendingProblem2 + " "
                    + LogFileName + Environment.NewLine
                    + Resource.ReportSendingProblem3 + " " + HelpEmail;
            }

            // Both outcomes end with the prompt hidden, the send option withdrawn and the busy
            // flag cleared, so the user cannot send again from the same dialog.
            GeneralMessageVisibility = false;
            SendingLogsAvailable = false;
            IsSending = false;
        }

        /// <summary>
        /// Marks the dialog as busy while the send runs; the end handler clears IsSending.
        /// </summary>
        private void ReportingServiceOnSendLogFilesStarted(object sender, EventArgs e)
        {
            ReportingStatus = ReportingStatus.Sending;
            IsSending = true;
        }

        #endregion
    }
}
