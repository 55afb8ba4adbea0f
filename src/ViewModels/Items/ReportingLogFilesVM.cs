/*
 * Lets the user send log files with a message through ReportingService. The service is injected,
 * its start and end events are subscribed in OnOpen and released in OnClose, and SendReport passes
 * the current message. The service's events drive IsSending, so the busy state follows the running
 * operation. IsSendEnabled is re-announced whenever the message or the busy flag changes. On
 * success the user is thanked and the message cleared; on failure a window for locating the logs
 * is opened.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Common.Helpers;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.Services;
using IBardHighLevel.UserActionsFacadeHelpers;
using Language;
using Unity;
using ServiceClientCommon;
using Utils;

namespace iBardWpfClient.ViewModels.Items
{
  class ReportingLogFilesVM : BaseViewModel
  {
    string _reportMessage;
    bool _isSending;

    #region Binding property
    ICommand _sendReportCommand;
    ReportingService _reportingService;

    [InjectionMethod]
    public void Inject(ReportingService rs)
    {
      _reportingService = rs;
    }

    public ICommand SendReportCommand
    {
      get
      {
        // The command has no CanExecute predicate of its own; IsSendEnabled is the exposed gate
        // for sending.
        return LazyInit(ref _sendReportCommand, () => new RelayCommand(SendReport));
      }
    }


    public string ReportMessage
    {
      get
      {
        return _reportMessage;
      }
      set
      {
        Set(() => this.ReportMessage, ref _reportMessage, value);
        RaisePropertyChanged(() => this.IsSendEnabled);
      }
    }

    public bool IsSending
    {
      get
      {
        return _isSending;
      }
      set
      {
        Set(() => this.IsSending, ref _isSending, value);
        RaisePropertyChanged(() => this.IsSendEnabled);
      }
    }

    public bool IsSendEnabled
    {
      get
      {
        // Example: typed text with nothing in flight gives true, while an empty message or a
        // running send gives false.
        return !string.IsNullOrEmpty(ReportMessage) && !IsSending;
      }
    }
    #endregion

    protected override void OnOpen()
    {
      _reportingService.SendLogFilesStarted += ReportingServiceOnSendLogFilesStarted;
      _reportingService.SendLogFilesEnded   += ReportingServiceOnSendLogFilesEnded;
      base.OnOpen();
    }

    protected override void OnClose()
    {
      _reportingService.SendLogFilesStarted -= ReportingServiceOnSendLogFilesStarted;
      _reportingService.SendLogFilesEnded   -= ReportingServiceOnSendLogFilesEnded;
      base.OnClose();
    }

    void SendReport()
    {
      // IsSending is not set here; it becomes true only when the service raises
      // SendLogFilesStarted.
      _reportingService.SendLogFiles(ReportMessage);
    }

    void ReportingServiceOnSendLogFilesEnded(object sender, 
                                             OperationWorkerEventArgs operationWorkerEventArgs)
    {
      if (!operationWorkerEventArgs.ExceptionThrown)
      {
        MessageBoxHelper.ShowInfo(Resource.ThanksForReport1 + Environment.NewLine + Resource.ThanksForReport2);
        IsSending = false;
        // Clearing the message leaves IsSendEnabled false until new text is entered.
        ReportMessage = string.Empty;
        return;
      }

      IsSending = false;
      // On failure the message is kept, and the resolved window prepares its logs from the service
      // before it opens.
      var vm = VMContainer.Resolve<OpenLogsLocalizationsVM>();
      vm.PrepareLogs(_reportingService);
      vm.Open();                                     
    }

    void ReportingServiceOnSendLogFilesStarted(object sender, EventArgs eventArgs)
    {
      IsSending = true;
    }
  }
}
