/*
 * Aggregates progress figures for the main download session and every session in
 * StatusService.OtherSessions, and exposes commands to stop all of them or pause/resume the main
 * one. Each getter reads the sessions' current statistics or current task afresh, so values change
 * only when the sessions do, and no property raises a change notification except IsPaused. The
 * class keeps no copy of transfer data; only the paused flag is held locally, and the toggle
 * command updates it.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Language;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using System.Windows.Input;
using System.Linq.Expressions;

namespace iBardWpfClient.ViewModels.Lifecycle.Transfers
{
	public class DownloadTransferSessionsGroupVM : BaseViewModel
	{
		#region Construction and initialisation
		public DownloadTransferSessionsGroupVM(StatusService statusService)
		{
			_statusService = statusService;
		}
		#endregion

		#region Public interface

		/// <summary>
		/// Sums totals and transferred amounts across all sessions, then divides; e.g. main 300
		/// total/150 done plus others 100/50 gives 200/400*100 = 50.
		/// </summary>
		public float PercentageDownloadDone
		{
			get
			{
				float dataAmountToDownload = _statusService.OtherSessions.Sum(a => a.UnderlyingSesssion.CurrentStatistics.TotalDataAmount)
					+ _statusService.DownloadTransferSessionService.UnderlyingSesssion.CurrentStatistics.TotalDataAmount;
				// The long sums become whole-number floats, so anything under this threshold is
				// zero; returning 0 avoids a float division by zero yielding NaN or Infinity.
				const double epsilon = 0.001;
				if (Math.Abs(dataAmountToDownload) < epsilon)
					return 0.0f;
				float transferred = _statusService.OtherSessions.Sum(a => a.UnderlyingSesssion.CurrentStatistics.TransferredDataAmount)
					+ _statusService.DownloadTransferSessionService.UnderlyingSesssion.CurrentStatistics.TransferredDataAmount;
				var percentageDone = transferred / dataAmountToDownload * 100;
				return percentageDone;
			}
		}

		public float DownloadSpeed
		{
			get
			{
				var transferTask = _statusService.DownloadTransferSessionService.UnderlyingSesssion.CurrentTaskInfo;
				// A session adds 0 while it has no current task.
				var downloadSpeed = _statusService.OtherSessions.Select(a => a.UnderlyingSesssion.CurrentTaskInfo).Where(task => task != null).Sum(task => task.Bitrate) +
					(transferTask != null ? transferTask.Bitrate : 0);
				return downloadSpeed;
			}
		}

		public bool IsDownloadInProgress
		{
			get
			{
				var stats = _statusService.DownloadTransferSessionService.UnderlyingSesssion.CurrentStatistics;
				// True when any session, main or other, still has files left; e.g. 10 total and 10
				// transferred everywhere gives false.
				return _statusService.OtherSessions.Any(a => a.UnderlyingSesssion.CurrentStatistics.TotalFilesCount - a.UnderlyingSesssion.CurrentStatistics.TransferredFilesCount > 0) || stats.TotalFilesCount - stats.TransferredFilesCount > 0;
			}
		}

		/// <summary>
		/// This and the other count and amount getters add the OtherSessions sum to the main
		/// session's own statistic.
		/// </summary>
		public long TotalFilesCount
		{
			get
			{
				return _statusService.OtherSessions.Sum(a => a.UnderlyingSesssion.CurrentStatistics.TotalFilesCount)
					+ _statusService.DownloadTransferSessionService.UnderlyingSesssion.CurrentStatistics.TotalFilesCount;
			}
		}

		public long TransferredFilesCount
		{
			get
			{
				return _statusService.OtherSessions.Sum(a => a.UnderlyingSesssion.CurrentStatistics.TransferredFilesCount)
					+ _statusService.DownloadTransferSessionService.UnderlyingSesssion.CurrentStatistics.TransferredFilesCount;
			}
		}

		public long TotalDataAmount
		{
			get
			{
				return _statusService.OtherSessions.Sum(a => a.UnderlyingSesssion.CurrentStatistics.TotalDataAmount)
					+ _statusService.DownloadTransferSessionService.UnderlyingSesssion.CurrentStatistics.TotalDataAmount;
			}
		}

		/// <summary>
		/// Takes total minus transferred per session before summing, which gives the same figure as
		/// TotalDataAmount minus TransferredDataAmount.
		/// </summary>
		public long LeftDataAmount
		{
			get
			{
				var downloadDataAmount = _statusService.DownloadTransferSessionService.UnderlyingSesssion.CurrentStatistics.TotalDataAmount
					- _statusService.DownloadTransferSessionService.UnderlyingSesssion.CurrentStatistics.TransferredDataAmount;
				return _statusService.OtherSessions.Sum(a => a.UnderlyingSesssion.CurrentStatistics.TotalDataAmount - a.UnderlyingSesssion.CurrentStatistics.TransferredDataAmount)
					+ downloadDataAmount;
			}
		}

		public long LeftFilesCount
		{
			get
			{
				// Reads the two summed properties, so the statistics are queried twice per call.
				return TotalFilesCount - TransferredFilesCount;
			}
		}

		public long TransferredDataAmount
		{
			get
			{
				return _statusService.OtherSessions.Sum(a => a.UnderlyingSesssion.CurrentStatistics.TransferredDataAmount)
					+ _statusService.DownloadTransferSessionService.UnderlyingSesssion.CurrentStatistics.TransferredDataAmount;
			}
		}

		public bool IsPaused
		{
			get { return _isPaused; }
			// TransferText depends on IsPaused, so its change is raised alongside; Set alone would
			// only notify IsPaused.
			set { Set(() => IsPaused, ref _isPaused, value); RaisePropertyChanged(() => TransferText); }
		}

		public string TransferText
		{
			get { return !IsPaused ? Resource.PGF_DownloadingText : Resource.PGF_DownloadingPaused; }
		}

		public ICommand StopDownloadTransferSessionCommand
		{
			get
			{
				// Stops the main session first, then each other session; the command is built once
				// and reused.
				return LazyInit(ref _stopDownloadTransferSessionCommand, () => new RelayCommand(() =>
					{
						_statusService.DownloadTransferSessionService.StopAsLongTask();
						foreach (var session in _statusService.OtherSessions)
							session.StopAsLongTask();
					}));
			}
		}

		public ICommand PauseOrResumeCommand
		{
			get
			{
				return LazyInit(ref _pauseOrResumeCommand, () =>
					new RelayCommand(() =>
					{
						// The flag is set to the inverse of the service's state before toggling,
						// so it already shows the state the toggle will produce.
						IsPaused = !_statusService.DownloadTransferSessionService.IsPaused;
						_statusService.DownloadTransferSessionService.PauseOrResumeAsLongTask();
					}));
			}
		}
		#endregion

		#region Private members
		private bool _isPaused;
		private ICommand _pauseOrResumeCommand;
		private ICommand _stopDownloadTransferSessionCommand;
		private readonly StatusService _statusService;
		#endregion

	}
}
