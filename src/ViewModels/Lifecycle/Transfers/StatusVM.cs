/*
 * Summarises transfer and storage figures for status views. After Unity calls Inject, OnOpen wires
 * the upload session to StatusService's upload service, starts the account-details load and
 * subscribes to transfer and account events. Each transfer event re-raises change notifications
 * for every upload and download figure, moves the verbal status on an idle/transferring edge, and
 * prunes stale download tasks. Upload figures come from one TransferSessionStatusVM and download
 * figures from a DownloadTransferSessionsGroupVM, and the combined properties add the two.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using iBardWpfClient.ViewModels.Items.Tasks;
using iBardWpfClient.Views.Helpers;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.FunctionalSubsystems.CommonTypes;
using iBardWpfClient.Services;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Dialogs;
using WpfUtil.LongBindingCache;


namespace iBardWpfClient.ViewModels.Lifecycle.Transfers
{
    public class StatusVM : BaseViewModel{

        /// <summary>
        /// Built in Inject, so it is null until injection has run.
        /// </summary>
        private DownloadTransferSessionsGroupVM _downloadTransferSessionGrorp;
        private readonly TransferSessionStatusVM _uploadTransferSession = new TransferSessionStatusVM();
        private readonly TransferSessionStatusVM _downloadTransferSession = new TransferSessionStatusVM();
        /// <summary>
        /// A download task that FilterDownloadTasks never removes from TransferTaskList.
        /// </summary>
        private TransferTaskVM _downloadTT;

        public StatusVM(){

            TransferTaskList = new ObservableCollection<TransferTaskVM>();
            // Registers a loader under this key that calls UpdateAccountDetails(null) and yields
            // null; OnOpen requests the key.
            LongBindingSet.RegisterPropertyToLoad("NOTPROPERTYAccountDetails", () => { _statusService.UpdateAccountDetails(null);return null; }, false);
        }

        /// <summary>
        /// Starts false, so UpdateVerbalStatus sends nothing until the first time IsTransferring is
        /// true.
        /// </summary>
        private bool _lastIsTransferringValue;
        private VerbalStatus _verbalStatus;
        private VerbalStatusService _verbalStatusService;
        private StatusService _statusService; 

        /// <summary>
        /// Unity calls this after construction, and every member that reads _statusService or
        /// _verbalStatusService depends on it having run first.
        /// </summary>
        [Unity.InjectionMethod]
        public void Inject(StatusService statusService, VerbalStatusService verbalStatusService){
            _verbalStatusService = verbalStatusService;
            _statusService = statusService;
            _downloadTT = new DownloadTransferTaskVM(_statusService.DownloadTransferSessionService);
            _downloadTransferSessionGrorp = new DownloadTransferSessionsGroupVM(statusService);

            // The handler is never detached, so this view model follows the verbal status service
            // for as long as that service holds it.
            verbalStatusService.VerbalStatusChanged += (sender, args) => { VerbalStatus = args.NewStatus; };
        }   

       
      
       
        public DownloadTransferSessionsGroupVM DownloadTransfersSessionsGroup { get { return _downloadTransferSessionGrorp; } }  
        public TransferSessionStatusVM UploadTransferSession { get { return _uploadTransferSession; } }

        public ObservableCollection<TransferTaskVM> TransferTaskList { get; private set; }

        public long AccountSize{ get { return _statusService.AccountSize; }}
        public long UsedSize{ get { return _statusService.UsedSize; }}
        /// <summary>
        /// Scaled to 0–100; for example UsedSize 45 and AccountSize 50 give 45.0 / 50 * 100 = 90.
        /// </summary>
        public double UsedSizePercentage { get { return (double)_statusService.UsedSize / _statusService.AccountSize * 100; } }
        public double ReversedSizePercentage { get { return (double)_statusService.ReversedSize / _statusService.AccountSize * 100; } }  


        /// <summary>
        /// Each combined figure adds the single upload session to the summed download group.
        /// </summary>
        public long TransferredDataAmount{ get { return UploadTransferSession.TransferredDataAmount + DownloadTransfersSessionsGroup.TransferredDataAmount; }}
        public long TotalFilesCount{ get { return UploadTransferSession.TotalFilesCount + DownloadTransfersSessionsGroup.TotalFilesCount; }}
        public long TotalDownloadFilesCount{ get { return DownloadTransfersSessionsGroup.TotalFilesCount; }}
        public long TotalUploadFilesCount{ get { return UploadTransferSession.TotalFilesCount; }}
        

        public long UploadFilesCount
        {
            get { return UploadTransferSession.TransferredFilesCount; }
        }

        public long DownloadFilesCount
        {
            get { return DownloadTransfersSessionsGroup.TransferredFilesCount; }
        }

        public long UploadedDataAmount
        {
            get { return UploadTransferSession.TransferredDataAmount;}
        }

        public long DownloadedDataAmount{ get { return DownloadTransfersSessionsGroup.TransferredDataAmount; } }

        public long DownloadTotalDataAmount{ get { return DownloadTransfersSessionsGroup.TotalDataAmount; }}

        public long UploadTotalDataAmount{ get { return UploadTransferSession.TotalDataAmount; } }

        public long TransferredFilesCount      { get { return UploadTransferSession.TransferredFilesCount + DownloadTransfersSessionsGroup.TransferredFilesCount; } }
        public long LeftDataAmount            { get { return UploadTransferSession.LeftDataAmount + DownloadTransfersSessionsGroup.LeftDataAmount; } }
        public long LeftFilesCount            { get { return UploadTransferSession.LeftFilesCount + DownloadTransfersSessionsGroup.LeftFilesCount; } }

        /// <summary>
        /// True while either direction still has files left, for example 0 uploads and 2 downloads
        /// left.
        /// </summary>
        public bool IsTransferring     { get { return UploadTransferSession.LeftFilesCount > 0 || DownloadTransfersSessionsGroup.LeftFilesCount > 0; } }
        public bool IsIdle {get { return !IsTransferring; }}


        /// <summary>
        /// Inclusive: the 90% from the UsedSizePercentage example already counts as critical.
        /// </summary>
        public bool CriticalDiskUsage {get { return UsedSizePercentage >= 90; }}

		public VerbalStatus VerbalStatus
		{
			set{
				_verbalStatus = value;
				RaisePropertyChanged(() => VerbalStatus);
			}
			
			get{
				return _verbalStatus;
			}
		}

        protected override void OnOpen(){
            AllDataLoaded += OnAllDataLoaded;
            // Asks for the key registered in the constructor, which runs UpdateAccountDetails.
            LongBindingSet.Value("NOTPROPERTYAccountDetails", true);
            // The service must be assigned before Open so that the session opens against it.
            _uploadTransferSession.UnderlyingSessionService = _statusService.UploadTransferSessionService;
            _uploadTransferSession.Open();
            // One handler whatever the number of opens. OnClose leaves it attached: the tray's
            // popup follows these figures while the main window is closed.
            _statusService.TransferStatusEventHandler.HandledEvent -= OnTransferStatusEventHandlerHandledEvent;
            _statusService.TransferStatusEventHandler.HandledEvent += OnTransferStatusEventHandlerHandledEvent;
            // Attached without a prior detach, so each open must be matched by an OnClose to avoid
            // duplicate handlers.
            _statusService.AccountStatusEventHandler.HandledEvent += OnAccountStatusEventHandlerHandledEvent;
            // Raises all figures once so bindings show current values without waiting for the
            // first transfer event.
            SessionParamsChanged();
        }

        protected override void OnClose(){
            AllDataLoaded -= OnAllDataLoaded;
            _statusService.AccountStatusEventHandler.HandledEvent -= OnAccountStatusEventHandlerHandledEvent;
            _uploadTransferSession.Close();
            _downloadTransferSession.Close();
            _verbalStatusService.Close();
        }

        /// <summary>
        /// Account events touch only the size properties; transfer figures are refreshed through
        /// SessionParamsChanged.
        /// </summary>
        private void OnAccountStatusEventHandlerHandledEvent(object sender, EventArgs e){
            RaisePropertyChanged(() => AccountSize);
            RaisePropertyChanged(() => UsedSize);
            RaisePropertyChanged(() => ReversedSizePercentage);
            RaisePropertyChanged(() => UsedSizePercentage);
        }  

        private void OnTransferStatusEventHandlerHandledEvent(object sender, EventArgs e){
            SessionParamsChanged();
        }
       

        private void FilterDownloadTasks(){
            var removeList = new List<TransferTaskVM>();
            // Only download-direction tasks are checked; upload tasks stay in the list.
            foreach(TransferTaskVM task in TransferTaskList.Where(a => a.TransferTask.Direction == TransferDirection.Download)){
                if(!task.Equals(_downloadTT)){
                    // A task is kept while some service in OtherSessions reports it as its current
                    // task by Id; a service with no current task matches nothing.
                    bool any = _statusService.OtherSessions.Any(service => service.CurrentTaskInfo != null && service.CurrentTaskInfo.Id == task.TransferTask.Id);
                    if(any == false){
                        removeList.Add(task);
                    }
                }
            }
            // Removals are collected first, because changing TransferTaskList while the Where
            // query enumerates it would throw.
            while(removeList.Count > 0){
                // Each action removes the head from both lists, so the loop ends only once every
                // invoked action has run.
                Action a1 = () => { TransferTaskList.Remove(removeList[0]); removeList.RemoveAt(0); };
                DispatcherExt.Invoke(a1);
            }
        }

        private void SessionParamsChanged()
        {   
            RaisePropertyChanged(() => TransferredDataAmount);
            RaisePropertyChanged(() => LeftDataAmount);
            RaisePropertyChanged(() => TotalFilesCount);
            RaisePropertyChanged(() => TransferredFilesCount);
            RaisePropertyChanged(() => LeftFilesCount);
            RaisePropertyChanged(() => IsTransferring);
            RaisePropertyChanged(() => VerbalStatus);
            RaisePropertyChanged(() => IsIdle);
            RaisePropertyChanged(() => UploadFilesCount);
            RaisePropertyChanged(() => DownloadFilesCount);
            RaisePropertyChanged(() => UploadedDataAmount);
            RaisePropertyChanged(() => DownloadedDataAmount);
            RaisePropertyChanged(() => TotalDownloadFilesCount);
            RaisePropertyChanged(() => TotalUploadFilesCount);
            RaisePropertyChanged(() => UploadTotalDataAmount);
            RaisePropertyChanged(() => DownloadTotalDataAmount);
            
            // Raising the two session objects themselves makes bindings that go through them read
            // their members again.
            RaisePropertyChanged(()=>DownloadTransfersSessionsGroup);
            RaisePropertyChanged(()=>UploadTransferSession);

            // Runs after the notifications, so IsTransferring reflects the same figures just
            // announced.
            UpdateVerbalStatus();
            FilterDownloadTasks();
        }

        private void UpdateVerbalStatus()
        {
            // Acts only when the transferring state flips; repeated events with the same state
            // send nothing to the service.
            if(IsTransferring != _lastIsTransferringValue){
                VerbalStatus verbalStatus = IsTransferring ? VerbalStatus.Transfering : VerbalStatus.Ok;
                // Tagged with the TransferManager origin; the service's VerbalStatusChanged event
                // feeds the result back into VerbalStatus.
                _verbalStatusService.SetVerbalStatus(verbalStatus, VerbalStatusOrigin.TransferManager);
                _lastIsTransferringValue = IsTransferring;
            }
        }

        /// <summary>
        /// Attached in OnOpen and detached in OnClose, so a full refresh after loading happens only
        /// while open.
        /// </summary>
        private void OnAllDataLoaded(object sender, EventArgs e){
            RaisePropertyChangeForEach();
        }
    }
}
