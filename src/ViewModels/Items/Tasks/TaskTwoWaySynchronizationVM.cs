/*
 * Shows a two-way synchronization task with a filter and a VSS flag, but with no schedule or
 * hashsum option. The constructor picks the filter matching the task's FilterID, or falls back to
 * the first one through the setter, and then sets Type from the path kind. Each editable value is
 * written onto the task and followed by UpdateTask. The details command only opens the properties
 * dialog and reads nothing back.
 */
using System;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.ViewModels.Items.ListView;
using iBardWpfClient.Common.Collections;
using iBardWpfClient.ViewModels.Modals.Actions;
using iBardWpfClient.ViewModels.Items.Tasks;
using iBardWpfClient.Infrastructure;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.DataElements;

namespace iBardWpfClient.ViewModels.Items.Tasks
{
	/// <summary>
	/// Derives from TaskLeaf rather than from TaskFileVM, and keeps its own copies of the filter,
	/// VSS and expand logic.
	/// </summary>
	public class TaskTwoWaySynchronizationVM : TaskLeaf
	{
		#region PRIVATE FIELDS

		readonly ISynchronizationRoot _synchronizationRoot;
		bool _showOptions;
		bool _forceVSS;
		bool _showContent;

		FilterData _filterData;


		ICommand _showDetailedInfoCommand;

		#endregion

		#region CONSTRUCTOR

		/// <summary>
		/// Initializes a new instance of the <see cref="TaskTwoWaySynchronizationVM"/> class.
		/// </summary>
		/// <param name="task">The task.</param>
		/// <param name="filterDatas">The filter datas.</param>
		/// <param name="listView">The list view.</param>
		public TaskTwoWaySynchronizationVM(IBackupTask task, FilterDatasList filterDatas, IListView listView) : base(task)
		{
			_synchronizationRoot = task as ISynchronizationRoot;
			Name = _synchronizationRoot.LocalPath.GetFileName();

			// Left as a lazy query, so Any and First each run the search again; an empty list
			// makes the fallback First throw.
			var currentFilter = filterDatas.Where(x => x.ProfileId == _synchronizationRoot.FilterID);
            if (currentFilter.Any())
            {
                _filterData = currentFilter.First();
            }
		    else
		    {
		        CurrentFilter = filterDatas.First();
		    }

		    // Goes through the setter, so construction already calls UpdateTask once.
		    ForceVSS = _synchronizationRoot.ForceVSS;

			if(_synchronizationRoot.LocalPath is IBardCommon.Paths.LocalPaths.MountedLocalPath)
			{
				Type = Language.Resource.CTP_TaskTypeFiles;
			}
			else if(_synchronizationRoot.LocalPath is IBardCommon.Paths.LocalPaths.SmbLocalPath)
			{
				Type = Language.Resource.SMB_TaskType;
			}
			else if(_synchronizationRoot.LocalPath is IBardCommon.Paths.LocalPaths.FtpLocalPath)
			{
				Type = Language.Resource.FTP_TaskType;
			}
		}

		#endregion

		#region PUBLIC PROPERTIES


		/// <summary>
		///		Show task detailed info.
		/// </summary>
		public ICommand ShowDetailedInfoCommand
		{
			get
			{
				return LazyInit(ref _showDetailedInfoCommand, () => new RelayCommand(() =>
				{
					// Opens the dialog with the task alone; whatever the dialog returns is
					// ignored.
					VMContainer.Resolve<PropertiesVM>().OpenDialog(BackupTask);
				}));
			}
		}

		/// <summary>
		///		Force Volume Shadow Copy.
		/// </summary>
		public bool ForceVSS
		{
			set
			{
				_forceVSS = value;
				((ISynchronizationRoot)BackupTask).ForceVSS = value;
				UpdateTask();                                 
			}
			get { return _forceVSS; } 

		}

	    /// <summary>
	    /// Gets or sets the current filter.
	    /// </summary>
	    /// <value>The current filter.</value>
	    public FilterData CurrentFilter
	    {
	        get { return _filterData;}
            set
	        {
	            // There is no change check: every assignment, the same filter included, stores
	            // FilterID and calls UpdateTask.
	            _filterData = value;
                UpdateFilter();
	        }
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

				if (value)
				{
					OnExpanded();
				}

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
				// Here ShowOptions is set before ShowContent, the reverse of the file task, so
				// OnExpanded runs before ShowContent changes.
				ShowOptions = value;
				Set(() => ShowContent, ref _showContent, value);
			}
		}

		#endregion

		#region PRIVATE FUNCTIONS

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
			// Each toggle flips ShowOptions, then ShowContent's setter sets ShowOptions again to
			// the new ShowContent value; from false/false both end true, with OnExpanded called
			// twice.
			ShowOptions = !ShowOptions;
			ShowContent = !ShowContent;
		}

		/// <summary>
		/// Collapse task.
		/// </summary>
		protected override void Collapse()
		{
			// Clearing ShowContent also clears ShowOptions through its setter.
			ShowContent = false;
			ShowOptions = false;
		}

		#endregion
	}
}
