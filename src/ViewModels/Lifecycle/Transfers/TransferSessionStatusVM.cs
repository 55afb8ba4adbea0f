/*
 * Exposes the progress of one transfer session to a WPF view by reading every figure live from
 * UnderlyingSessionService, whose SessionStatistics and CurrentTaskInfo feed getters that compute
 * amounts, counts, rate, remaining time and percentage on each read. Because nothing is cached,
 * the view only refreshes when notifications are raised: OnOpen subscribes to the service's
 * session and long-task events, their handlers re-raise the derived properties, and OnClose
 * unsubscribes. UnderlyingSessionService must be set before OnOpen or any getter runs, since only
 * OnClose checks it for null. The stop and pause/resume commands update the local pause flag first
 * and then start the service's long operation.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using IBardHighLevel.UserActionsFacadeHelpers;
using Language;

namespace iBardWpfClient.ViewModels.Lifecycle.Transfers
{
    public class TransferSessionStatusVM : BaseViewModel
    {

        /// <summary>
        /// Estimated remaining time built from LeftDataAmount and the current task's Bitrate; it
        /// reads zero when there is no current task.
        /// </summary>
        public TimeSpan TimeToFinish
        {
            get
            {
                if (UnderlyingSessionService.CurrentTaskInfo == null) return TimeSpan.Zero;

                var bitrate = UnderlyingSessionService.CurrentTaskInfo.Bitrate;

                // Rates at or below 0.01 give zero rather than a huge or infinite time. Bitrate is
                // multiplied by 1024 and divided into the remaining amount,
                // e.g. 2048000 / (1000 × 1024) = 2 s.
                return bitrate <= .01 ?
                    TimeSpan.Zero :
                    TimeSpan.FromSeconds(LeftDataAmount / (bitrate * 1024));
            }
        }

        /// <summary>
        /// Bitrate truncated to int; it reads 0 while paused or with no current task, which is why
        /// the IsPaused setter re-raises this property.
        /// </summary>
        public int BytesPerSeconds
        {
            get
            {
                if (UnderlyingSessionService.CurrentTaskInfo == null) return 0;
                return IsPaused ? 0 : (int) UnderlyingSessionService.CurrentTaskInfo.Bitrate;
            }
        }

        public long TotalDataAmount
        {
            get
            {
                return UnderlyingSessionService.SessionStatistics.TotalDataAmount;
            }
        }
        public long TransferredDataAmount
        {
            get
            {
                return UnderlyingSessionService.SessionStatistics.TransferredDataAmount;
            }
        }
        /// <summary>
        /// Clamped at 0, so statistics reporting 1200 transferred of 1000 show 0 left instead of
        /// -200, which also keeps TimeToFinish from going negative.
        /// </summary>
        public long LeftDataAmount
        {
            get
            {
                long leftDataAmount =
                    TotalDataAmount - TransferredDataAmount;
                return leftDataAmount < 0 ? 0 : leftDataAmount;
            }
        }
        public long TotalFilesCount
        {
            get
            {
                return UnderlyingSessionService.SessionStatistics.TotalFilesCount;
            }
        }
        public long TransferredFilesCount
        {
            get
            {
                return UnderlyingSessionService.SessionStatistics.TransferredFilesCount;
            }
        }
        /// <summary>
        /// Unclamped difference; IsInProgress treats any non-zero result as work remaining.
        /// </summary>
        public long LeftFilesCount
        {
            get
            {
                return TotalFilesCount - TransferredFilesCount;
            }
        }
        public double PercentageDataTransferred
        {
            get
            {
                // Nothing to transfer (no files, or only empty ones) shows 0 rather than NaN.
                if (TotalFilesCount == 0 || TotalDataAmount == 0)
                    return 0.0;
                // Reads the statistics directly, e.g. 512 of 2048 bytes gives 25.0; anything above
                // 100 is capped on the next line.
                var percentageDataTransferred = (double)UnderlyingSessionService.SessionStatistics.TransferredDataAmount /
                                                UnderlyingSessionService.SessionStatistics.TotalDataAmount * 100.0;
                return percentageDataTransferred > 100.0 ? 100.0 : percentageDataTransferred;
            }
        }


        bool _isPaused;
        public bool IsPaused
        {
	        get
	        {
		        return _isPaused;
	        }
	        set
	        {
		        // Set returns true only when the value actually changes, so the dependent rate and
		        // text are notified only on real transitions.
		        if( Set( () => IsPaused, ref _isPaused, value ) ) {
					RaisePropertyChanged( () => BytesPerSeconds );
					RaisePropertyChanged( () => TransferText );
		        }
	        }
        }


        public string TransferText
        {
            get
            {
                // Picks between two localized strings from Resource.
                return IsPaused == false ? Resource.PGF_UploadingText : Resource.PGF_UploadingPaused;
            }
        }

        public bool IsInProgress
        {
            get
            {
                return (LeftFilesCount != 0);
            }
        }
        public bool IsTransferringNow
        {
            get
            {
                return IsInProgress && !IsPaused;
            }
        }

        public bool IsDoingLongOperation
        {
            get
            {
                return UnderlyingSessionService.LongOperationInProgress;
            }
        }

		#region ctors

	    public TransferSessionStatusVM( ) {
		}

		#endregion ctors

		#region Actions

		/// <summary>
		/// Subscribing here pairs with the removals in OnClose. The pause state is copied from the
		/// service once; HandleSessionParamsChanged later re-raises IsPaused but never re-reads it
		/// from the service.
		/// </summary>
		protected override void OnOpen( ) {
			UnderlyingSessionService.SessionParamsChanged += HandleSessionParamsChanged;
			UnderlyingSessionService.LongTaskStart += LongTaskStatusChanged;
			UnderlyingSessionService.LongTaskEnd += LongTaskStatusChanged;
			IsPaused = UnderlyingSessionService.IsPaused;
		}

		/// <summary>
		/// The null check lets a view model whose service was never assigned still close; removing
		/// the handlers stops the service's events from holding a reference to this instance.
		/// </summary>
		protected override void OnClose( ) {
			if( UnderlyingSessionService != null ) {
				UnderlyingSessionService.SessionParamsChanged -= HandleSessionParamsChanged;
				UnderlyingSessionService.LongTaskStart -= LongTaskStatusChanged;
				UnderlyingSessionService.LongTaskEnd -= LongTaskStatusChanged;
			}
		}

	    private void LongTaskStatusChanged(object sender, EventArgs e) {
            RaisePropertyChanged( () => IsDoingLongOperation );
	    }

	    /// <summary>
	    /// Every computed getter needs its own notification because none of them is stored; a new
	    /// derived property must be added to this list or the view will not refresh it.
	    /// </summary>
	    private void HandleSessionParamsChanged(object sender, EventArgs e) {
            RaisePropertyChanged( () => TotalDataAmount );
            RaisePropertyChanged( () => TransferredDataAmount );
            RaisePropertyChanged( () => LeftDataAmount );
            RaisePropertyChanged( () => TotalFilesCount );
            RaisePropertyChanged( () => TransferredFilesCount );
            RaisePropertyChanged( () => LeftFilesCount );
            RaisePropertyChanged( () => PercentageDataTransferred );
            RaisePropertyChanged( () => IsInProgress );
            RaisePropertyChanged( () => TimeToFinish );
            RaisePropertyChanged( () => BytesPerSeconds );
            RaisePropertyChanged( () => IsTransferringNow );
            RaisePropertyChanged( () => IsPaused );
        }
        #endregion Actions

		#region commands

		public TransferSessionService UnderlyingSessionService { 
			get; 
			set; 
		}

		ICommand _stopCommand;
		public ICommand StopCommand
		{
			get
			{
				if ( _stopCommand == null )
				{
					// Clears the pause flag before the stop is requested, so the view leaves the
					// paused text at once.
					_stopCommand = new RelayCommand( () =>
					{
						IsPaused = false;
                        UnderlyingSessionService.StopAsLongTask();
					} );
				}
				return _stopCommand;
			}
		}

        ICommand _pauseOrResumeCommand;
        public ICommand PauseOrResumeCommand
        {
            get
            {
                if (_pauseOrResumeCommand == null)
                {
                    _pauseOrResumeCommand = new RelayCommand(() =>
                    {
                        // The new flag is the inverse of the service's state rather than of the
                        // local flag, so a local value that drifted is corrected; it is set before
                        // the long task starts so the display switches immediately.
                        IsPaused = !UnderlyingSessionService.IsPaused;
                        UnderlyingSessionService.PauseOrResumeAsLongTask();
                    });
                }
                return _pauseOrResumeCommand;
            }
        }

		#endregion commands
	}
}
