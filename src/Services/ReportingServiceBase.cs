/*
 * Base for reporting services: subclasses supply SendReport and PrepareLogsPack, and SendLogFiles
 * runs SendReport through a LongOperationWorker whose start and end events are passed on as
 * SendLogFilesStarted and SendLogFilesEnded.
 */
using System;
using IBardCoreStructure.FunctionalSubsystems.Reporting;
using IBardCoreStructure.RemoteCommunication;
using IBardHighLevel.UserActionsFacadeHelpers;
using Unity;
using ServiceClientCommon;
using iBardWpfClient.Services.General;
using Utils;

namespace iBardWpfClient.Services
{
    public abstract class ReportingServiceBase : ServiceBase, IReportingService 
    {
        public abstract void SendReport(string message);
        public abstract string PrepareLogsPack();

        /// <summary>
        /// Notyfikuj serwis o tym, ze rozpoczeto wysylanie logow
        /// </summary>
        public event EventHandler SendLogFilesStarted;

        /// <summary>
        /// Notyfikuj serwis o tym, ze skonczono wysylanie logow
        /// </summary>
        public event EventHandler<OperationWorkerEventArgs> SendLogFilesEnded;
        
        public event EventHandler SendSuggestionStarted;

        public event EventHandler<OperationWorkerEventArgs> SendSuggestionsEnded;

        public void SendLogFiles(string message)
        {
            // A fresh worker is created and subscribed on every call, so handlers from earlier
            // calls do not fire again.
            LongOperationWorker worker = new LongOperationWorker ();
            worker.LongTaskStart += OnSendLogFilesStarted;
            worker.LongTaskEnded += OnSendLogFilesEnded;
            worker.DoLongOperation(() => SendReport(message));
        }
        
        private void OnSendLogFilesStarted (object sender, EventArgs args)
        {
            // Forwards only when someone has subscribed, passing the worker as sender and its
            // arguments unchanged.
            if (SendLogFilesStarted != null)
            {
                SendLogFilesStarted (sender, args);
            }
        }
        
        private void OnSendLogFilesEnded (object sender, OperationWorkerEventArgs e)
        {
            if (SendLogFilesEnded != null)
            {
                SendLogFilesEnded(sender, e);
            }
        }
    }
}
