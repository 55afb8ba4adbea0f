/*
 * Supplies the taskbar popup's upload and download progress figures, reading them fresh on each
 * get from the two transfer sessions' statistics held by the status service. Nothing is cached. At
 * construction it subscribes to the StatusVM resolved from the view-model container, and any
 * property change there re-raises notifications for every figure so bindings re-read them.
 * StatusService and StatusVM must already be in their containers before an instance is built.
 */
using System.ComponentModel;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Lifecycle.Transfers;

namespace iBardWpfClient.ViewModels.Taskbar.Icon
{
    public class PopupToolTipVM : BaseViewModel
    {
        private readonly StatusService _statusService;

        public PopupToolTipVM()
        {
            _statusService = ModelContainer.Resolve<StatusService>();

            var statusVM = VMContainer.Resolve<StatusVM>();
            statusVM.PropertyChanged += PopupToolTipVM_PropertyChanged;
        }

        /// <summary>
        /// The changed property name is ignored. Each getter reads live statistics, so one change
        /// of any kind refreshes all of them.
        /// </summary>
        private void PopupToolTipVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => LeftUploadDataAmount);
            RaisePropertyChanged(() => LeftDowloadDataAmount);
            RaisePropertyChanged(() => PercentageUploadDataTransferred);
            RaisePropertyChanged(() => PercentageDownloadDataTransferred);
            RaisePropertyChanged(() => IsIdle);

            RaisePropertyChanged(() => TotalDownloadDataAmount);
            RaisePropertyChanged(() => TotalUploadDataAmount);

            RaisePropertyChanged(() => IsDwonloading);
            RaisePropertyChanged(() => IsUploading);
        }

        public bool IsDwonloading => LeftDowloadDataAmount> 0;

        public bool IsUploading => LeftUploadDataAmount > 0;

        /// <summary>
        /// True only when the two remaining amounts add up to zero, e.g. 0 upload plus 0 download.
        /// </summary>
        public bool IsIdle => LeftUploadDataAmount + LeftDowloadDataAmount == 0;

        public double PercentageUploadDataTransferred
        {
            get
            {
                var totalUploadDataCount = _statusService.UploadTransferSessionService.SessionStatistics.TotalDataAmount;
                // A zero or negative total returns 0 instead of dividing. Otherwise, transferred
                // 250 of a total of 1000 gives 250/1000*100 = 25.0.
                if (totalUploadDataCount <= 0)
                {
                    return 0;
                }
                return (_statusService.UploadTransferSessionService.SessionStatistics.TransferredDataAmount/(double)totalUploadDataCount)*100;
            }
        }

        /// <summary>
        /// Remaining is total minus transferred, e.g. 1000 - 250 = 750.
        /// </summary>
        public long LeftUploadDataAmount => _statusService.UploadTransferSessionService.SessionStatistics.TotalDataAmount - _statusService.UploadTransferSessionService.SessionStatistics.TransferredDataAmount;
        
        public double PercentageDownloadDataTransferred
        {
            get
            {
                var totalUploadDataCount = _statusService.DownloadTransferSessionService.SessionStatistics.TotalDataAmount;
                // A total of exactly zero returns 0 instead of dividing; other totals go through
                // the same formula as the upload figure.
                if (totalUploadDataCount == 0)
                {
                    return 0;
                }
                return (_statusService.DownloadTransferSessionService.SessionStatistics.TransferredDataAmount / (double)totalUploadDataCount) * 100;
            }
        }

        /// <summary>
        /// Remaining download is computed the same way, e.g. a total of 400 with 100 transferred
        /// leaves 300.
        /// </summary>
        public long LeftDowloadDataAmount => _statusService.DownloadTransferSessionService.SessionStatistics.TotalDataAmount - _statusService.DownloadTransferSessionService.SessionStatistics.TransferredDataAmount;

        public long TotalDownloadDataAmount => _statusService.DownloadTransferSessionService.SessionStatistics.TotalDataAmount;

        public long TotalUploadDataAmount => _statusService.UploadTransferSessionService.SessionStatistics.TotalDataAmount;

    }
}
