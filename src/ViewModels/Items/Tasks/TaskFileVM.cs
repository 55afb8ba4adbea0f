/*
 * Presents a file or folder backup task, which must also be an ISynchronizationRoot, as an item
 * with its schedule, its filter and two per-task flags. The constructor picks the schedule and
 * filter whose ProfileId matches the IDs stored on the task. When none matches, it falls back to
 * the first entry through the setter, which stores that choice back on the task. Each editable
 * property writes its value onto the task and then calls UpdateTask, or UpdateScheduleTask for the
 * schedule. The details command opens the properties dialog and, on OK, routes the dialog's values
 * through those same setters, while Expand and Collapse drive the ShowOptions and ShowContent
 * pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Common.Collections;
using iBardWpfClient.ViewModels.Modals.Actions;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.Services;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.DataElements;


namespace iBardWpfClient.ViewModels.Items.Tasks
{
	/// <summary>
	/// View model for files and folders tasks.
	/// </summary>
	public class TaskFileVM : TaskNotificationsVM
    {
        #region PRIVATE FIELDS

	    protected readonly ISynchronizationRoot synchronizationRoot;
        protected readonly IList<IScheduleDescriptor> filesSchedules;
        protected readonly FilterDatasList filterDatas;
        bool _forceVSS;
        bool _forceHashsum;

        bool _showOptions;
        bool _showContent;
      
        FilterData _filterData;

        ICommand _showDetailedInfoCommand;
        ICommand _backupNowCommand;

		#endregion

		#region CONSTRUCTOR
		/// <summary>
		/// Initializes a new instance of the <see cref="TaskFileVM"/> class.
		/// Fill nesessary data.
		/// </summary>
		/// <param name="task">Source object.</param>
		/// <param name="fSchedules">File backup schedules.</param>
		/// <param name="filterDatas">Filters.</param>
        public TaskFileVM(IBackupTask task, IEnumerable<IScheduleDescriptor> fSchedules, FilterDatasList filterDatas, BackupNotificationsVM notificationsVm, 
            BackupNotificationsService notificationsService)
            : base(task, notificationsService, notificationsVm)
        {
            // The task is kept under both this typed reference and the base BackupTask; a task
            // that is not a synchronization root is refused with ArgumentException.
            synchronizationRoot = task as ISynchronizationRoot;

            if (synchronizationRoot == null)
            {
                throw new ArgumentException("task");
            }

			// Copied into a list once, so the same schedules are handed to the properties dialog
			// every time it opens.
			this.filesSchedules = fSchedules.ToList();
	        this.filterDatas = filterDatas;

			Name = synchronizationRoot.LocalPath.GetFileName();
			var currentschedule = filesSchedules.Where(x => x.ProfileId == synchronizationRoot.ScheduleID).ToList();
            if (currentschedule.Any())
            {
                // A match is written to the field directly, so loading an existing schedule stores
                // nothing back.
                scheduleDescriptor = currentschedule.First();
            }
		    else
		    {
				// With no match the setter runs, so the first schedule becomes the task's
				// ScheduleID and UpdateScheduleTask is called; an empty list makes First throw
				// InvalidOperationException.
				CurrentSchedule = filesSchedules.First();
		    }

			var currentFilter = filterDatas.Where(x => x.ProfileId == synchronizationRoot.FilterID).ToList();
            if (currentFilter.Any())
            {
                // Same pattern as the schedule: a matching filter is only cached, while the
                // fallback goes through the setter and stores its ProfileId as the task's
                // FilterID.
                _filterData = currentFilter.First();
            }
		    else
		    {
		        CurrentFilter = filterDatas.First();
		    }

		    // Both assignments go through the setters, so construction calls UpdateTask twice even
		    // though the values were just read from the task.
		    ForceVSS = synchronizationRoot.ForceVSS;
		    ForceHashsum = synchronizationRoot.ForceHashsum;

			// Type is chosen by the runtime kind of LocalPath; a path of any other kind leaves
			// Type unset.
			if(synchronizationRoot.LocalPath is IBardCommon.Paths.LocalPaths.MountedLocalPath)
			{
				Type = Language.Resource.CTP_TaskTypeFiles;
			}
			else if(synchronizationRoot.LocalPath is IBardCommon.Paths.LocalPaths.SmbLocalPath)
			{
				Type = Language.Resource.SMB_TaskType;
			}
			else if(synchronizationRoot.LocalPath is IBardCommon.Paths.LocalPaths.FtpLocalPath)
			{
				Type = Language.Resource.FTP_TaskType;
			}
		}
		#endregion

		#region PUBLIC PROPERTIES

		public override DateTime MostRecentRunTime
		{	
			get
			{
				// Read on every get and not cached: the service is asked for the latest run by the
				// task's DatabaseID, cast to long.
				long id = (long)this.synchronizationRoot.DatabaseID;
				return BackupTasksService.GetFileBackupMostRecentRunTime(id); 
			}
			
		}
		/// <summary>
		///		Force Volume Shadow Copy.
		/// </summary>
		public bool ForceVSS
		{
			// Sets the cached field and the task, then calls UpdateTask on every assignment, an
			// equal value included.
			set
			{
				_forceVSS = value;
				((ISynchronizationRoot)BackupTask).ForceVSS = value;
				UpdateTask();                                 
			}
			get { return _forceVSS; } 

		}

		/// <summary>
		/// Force to calculate hashsums.
		/// </summary>
		public bool ForceHashsum
		{
			set
			{
				_forceHashsum = value;
				((ISynchronizationRoot)BackupTask).ForceHashsum = value;
				UpdateTask();
			}
			get { return _forceHashsum; }

		}

	    /// <summary>
	    /// File backup filter.
	    /// </summary>
	    public FilterData CurrentFilter
	    {
	        set
	        {
                // Set returns true only when the value actually changed, so assigning the same
                // filter stores nothing.
                if(Set(() => CurrentFilter, ref _filterData, value))
                {
                    UpdateFilter();
                }
            }
	        get { return _filterData; }
	    }

        /// <summary>
		///		Current backup task schedule.
		/// </summary>
		public override IScheduleDescriptor CurrentSchedule
		{
			set
			{
				// UpdateSchedule runs only when the reference changed; the constructor's match
				// path bypasses this by writing scheduleDescriptor itself.
				if (Set(() => CurrentSchedule, ref scheduleDescriptor, value))
				{
					UpdateSchedule();
				}
			}
			get { return scheduleDescriptor; }
		}

		/// <summary>
		///		Show options.
		/// </summary>
		public bool ShowOptions
		{
			get { return _showOptions; }
			set
			{
				_showOptions = value;

				// OnExpanded is called only when options open, never when they close.
				if (value) OnExpanded();

				RaisePropertyChanged(() => ShowOptions);
			}
		}

		/// <summary>
		///		Show  task content.
		/// </summary>
		public bool ShowContent
		{
			get { return _showContent; }
			set
			{
				Set(() => ShowContent, ref _showContent, value);
				// ShowContent always carries ShowOptions along, so setting it to true also
				// triggers OnExpanded.
				ShowOptions = value;
			}
		}

		#endregion

		#region COMMANDS

		/// <summary>
		///		Show task detailed info.
		/// </summary>
		public ICommand ShowDetailedInfoCommand
		{
			get
			{
                // LazyInit builds the command on first access and returns the same instance
                // afterwards.
                return LazyInit(ref _showDetailedInfoCommand, () => new RelayCommand(() =>
				{
				    var propertiesVM = VMContainer.Resolve<PropertiesVM>();
				    propertiesVM.OpenDialog(BackupTask, filesSchedules, filterDatas, CurrentSchedule, CurrentFilter);

					// A null or false DialogResult means the dialog was cancelled, and then
					// nothing from it is applied.
					if(propertiesVM.DialogResult != null)
					{
						if (propertiesVM.DialogResult.Value)
						{
							// Schedules are compared by reference and filters with Equals; the
							// setters themselves also store only on change.
							if (CurrentSchedule != propertiesVM.CurrentSchedule)
							    CurrentSchedule = propertiesVM.CurrentSchedule;

						    if (!CurrentFilter.Equals(propertiesVM.CurrentFilter))
						        CurrentFilter = propertiesVM.CurrentFilter;

							// The two flags are always re-applied, so each OK in the dialog calls
							// UpdateTask at least twice even when nothing changed.
							ForceVSS = propertiesVM.ForceVSS;
						    ForceHashsum = propertiesVM.ForceHashsum;
                            IsCompressed = propertiesVM.IsCompressed;
						}
					}
				}));
			}
		}


		/// <summary>
		/// Create a copy for this task for exucution now (respecting backup profiles).
		/// </summary>
		public ICommand BackupNowCommand
		{
			get 
			{
                return LazyInit(ref _backupNowCommand, () => new RelayCommand(BackupNow));
			}
		}

		#endregion

		#region PRIVATE FUNCTIONS

		/// <summary>
        /// Update task schedule in db.
        /// </summary>
        private void UpdateSchedule()
        {
            // Both the task and a selected schedule are needed; with either missing nothing is
            // stored.
            if ((BackupTask != null) && (scheduleDescriptor != null))
            {
                ((ISynchronizationRoot)BackupTask).ScheduleID = scheduleDescriptor.ProfileId;
                // Schedule changes go through UpdateScheduleTask instead of the plain UpdateTask
                // used by the other setters.
                UpdateScheduleTask();
            }
        }

        /// <summary>
        /// Updates the filter.
        /// </summary>
        private void UpdateFilter()
        {
            if (_filterData != null)
            {
                ((ISynchronizationRoot) BackupTask).FilterID = _filterData.ProfileId;
                UpdateTask();    
            }
        }
		#endregion

		#region PROTECTED FUNCTIONS

		/// <summary>
		/// Expand task.
		/// </summary>
		protected override void Expand()
		{
			// From false/false, ShowOptions becomes true and calls OnExpanded, then the
			// ShowContent setter sets ShowOptions to true again and calls OnExpanded a second
			// time; from true/true both end false.
			ShowOptions = !ShowOptions;
			ShowContent = !ShowContent;
		}

		/// <summary>
		/// Collapse task.
		/// </summary>
		protected override void Collapse()
		{
			// ShowContent is cleared first; its setter already clears ShowOptions, so the second
			// line only raises the change once more.
			ShowContent = false;
			ShowOptions = false;
		}

		#endregion
	}
}
