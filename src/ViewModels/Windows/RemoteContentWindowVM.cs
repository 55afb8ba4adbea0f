/*
 * Lets the user pick a remote folder, along with settings for an action on local paths such as
 * copy, backup or two-way sync. Inject creates the inner RemoteContentPanelVM and wires its
 * events. Once the panel reports all data loaded, the window also follows its RemoteTreeVM and
 * maps each acceptability change onto the sync checkbox, the synchronization path and
 * IsReadyToAccept. Filter and schedule choices are held as list indexes and turned into profile
 * ids on read, falling back to defaults when an index is out of range. DialogResult starts as
 * Cancel and becomes Ok only through OKCommand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCommon.Paths;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.HighLevelLogic.GUI;
using iBardWpfClient.Common.Helpers;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.Items;
using iBardWpfClient.ViewModels.Items.Tree;
using iBardWpfClient.Services;
using Unity;
using ServiceClientCommon;

namespace iBardWpfClient.ViewModels.Windows
{
  [MultipleVM]
  public class RemoteContentWindowVM : WindowViewModel, IRemoteActionInfo
  {
    string _synchronizationPath;
    bool _isSynchronizeContent;
    bool _isCheckBoxEnabled;
    bool _isCreatingDirectory;
    bool _isFilterScheduleSelectionVisible = true;
    bool _isScheduleSelectionVisible = true;
    int _selectedFilterIndex;
    int _selectedScheduleIndex;
    ScheduleType _scheduleType;
    ICommand _oKCommand;
    IServiceFacade _serviceFacade;



    public RemoteContentWindowVM()
      : base()
    {
      // Any way of closing other than OKCommand leaves the result as Cancel.
      DialogResult = OkCancelDialogResult.Cancel;
    }

    [InjectionMethod]
    public void Inject(IServiceFacade serviceFacade)
    {
      _serviceFacade = serviceFacade;
      // The panel exists only after injection, so no property that forwards to Panel may be read
      // before Inject runs.
      Panel = new RemoteContentPanelVM();
      Panel.Inject(_serviceFacade);
      Panel.PropertyChanged += OnPanelPropertyChanged;

      Panel.AllDataLoaded += PanelOnAllDataLoaded;
    }

    /// <summary>
    /// Hooks the tree view model only once all data is loaded, then detaches itself so the hooks
    /// are added a single time.
    /// </summary>
    private void PanelOnAllDataLoaded(object sender, EventArgs eventArgs)
    {
      Panel.PropertyChanged += (o, args) =>
      {        
        IsCreatingDirectory = Panel.IsCreatingDirectory;
      };

      Panel.RemoteTreeVM.PropertyChanged += (sender2, args2) =>
        {
          // Only acceptability changes matter here. The tree raises this notification after
          // recomputing two-way state, so IsTwoWaySynchronization is current when it arrives.
          if (args2.PropertyName == "IsPathAcceptable")
          {
            if (Panel.RemoteTreeVM.IsTwoWaySynchronization)
            {
              //dwukierunkowa
              IsSynchronizeContent = true;
              IsCheckBoxEnabled = false;
            }
            else if (Panel.RemoteTreeVM.TreePathHelper.SelectedNode.Equals(Panel.RemoteTreeVM.UserRootNode))
            {
              //nazwa uzytownika jest zaznaczona (root)
              IsSynchronizeContent = false;
              IsCheckBoxEnabled = false;
            }
            else
            {
              //wlasne katalogi
              IsSynchronizeContent = false;
              IsCheckBoxEnabled = true;
            }

            // Recomputed after the checkbox state is set, because GetRemotePath depends on
            // IsSynchronizeContent.
            SynchronizationPath = GetRemotePath(Panel.SelectedPath);

            if (!Panel.RemoteTreeVM.IsPathAcceptable)
            {
              IsCreatingDirectory = false;
            }            
            // IsReadyToAccept is computed, so it must be announced by hand.
            RaisePropertyChanged(() => IsReadyToAccept);
          }
        };

      Panel.AllDataLoaded -= PanelOnAllDataLoaded;

    }

    public ICommand OKCommand
    {
      get
      {
        return LazyInit(ref _oKCommand, () => new RelayCommand(() =>
        {
          DialogResult = OkCancelDialogResult.Ok;
          Close();
        }));
      }
    }
    /// <summary>
    /// Only the first entry is used, to name the folder that GetRemotePath appends.
    /// </summary>
    public string[] LocalPaths { get; set; }
    public RemoteContentPanelVM Panel { get; private set; }

    public string SelectedPath { get { return Panel.SelectedPath; } }

    public string ResultSelectedPath { get { return SelectedPath; } }

    public string InitSelectedPath
    {
      get
      {
        return Panel.InitSelectedPath;
      }
      set
      {
        Panel.InitSelectedPath = value;      
      }
    }

    public bool IsFilterScheduleSelectionVisible
    {
      get { return _isFilterScheduleSelectionVisible; }
      set { Set(() => this.IsFilterScheduleSelectionVisible, ref _isFilterScheduleSelectionVisible, value); }
    }

    public bool IsScheduleSelectionVisible
    {
      get { return _isScheduleSelectionVisible; }
      set { Set(() => this.IsScheduleSelectionVisible, ref _isScheduleSelectionVisible, value); }
    }

    public bool IsSynchronizationPanelVisible { get; set; }

    public string SynchronizationPath
    {
      get { return _synchronizationPath; }
      set { Set(()=>this.SynchronizationPath, ref _synchronizationPath, value); }
    }

    public bool IsSynchronizeContent
    {
      get
      {
        return _isSynchronizeContent;
      }
      set
      {
        // The field is set before the path is rebuilt, because GetRemotePath reads it. The
        // notification is raised even when the value is unchanged.
        _isSynchronizeContent = value;
        SynchronizationPath = GetRemotePath(Panel.SelectedPath);
        RaisePropertyChanged(() => IsSynchronizeContent);
      }
    }

    public bool IsCheckBoxEnabled
    {
      get
      {
        return _isCheckBoxEnabled;
      }
      set
      {
        Set(() => this.IsCheckBoxEnabled, ref _isCheckBoxEnabled, value);
      }
    }

    public bool IsCreatingDirectory
    {
      get
      {
        return _isCreatingDirectory;
      }
      set
      {
        Set(() => this.IsCreatingDirectory, ref _isCreatingDirectory, value);
      }
    }

    /// <summary>
    /// True only when the panel is not creating a directory, is not loading, and the selected path
    /// is acceptable.
    /// </summary>
    public bool IsReadyToAccept
    {
      get
      {
        return !Panel.IsCreatingDirectory &&
               !Panel.LoadingWorkspaceVisible &&
               Panel.RemoteTreeVM.IsPathAcceptable;
      }
    }

    public OkCancelDialogResult DialogResult { get; private set; }

    public IEnumerable<string> Filters
    {
      get
      {
        // The service is resolved on every read. The names follow its list order, which is the
        // order SelectedFilterUIIndex indexes into.
        var filtersSvc = ModelContainer.Resolve<FiltersService>();
        return filtersSvc.FilterDatas.ConvertAll(item => item.UserFriendlyName);
      }
    }

    public IEnumerable<string> Schedules
    {
      get
      {
        var schedulesInfo = GetProperSchedulesList();
        return schedulesInfo.Select(item => item.UserFriendlyName);
      }
    }

    public int SelectedFilterUIIndex
    {
      get
      {
        return _selectedFilterIndex;
      }
      set
      {
        // Set returns true only on a real change, and only then is the derived id announced as
        // well.
        if (Set(() => this.SelectedFilterUIIndex, ref _selectedFilterIndex, value))
        {
          RaisePropertyChanged(() => this.SelectedFilterId);
        }
      }
    }

    public int SelectedScheduleUIIndex
    {
      get
      {
        return _selectedScheduleIndex;
      }
      set
      {
        if (Set(() => SelectedScheduleUIIndex, ref _selectedScheduleIndex, value))
        {
          RaisePropertyChanged(() => this.SelectedScheduleId);
        }
      }
    }


    public ScheduleType ScheduleType
    {
      get
      {
        return _scheduleType;
      }
      set
      {
        if (Set(() => this.ScheduleType, ref _scheduleType, value))
        {
          // Switching between file and database schedules swaps the list, so the index is reset to
          // the first entry and the names are re-announced.
          SelectedScheduleUIIndex = 0;
          RaisePropertyChanged(() => this.Schedules);
        }
      }
    }

    public EncryptionType EncryptionType
    {
      get
      {
        return Panel.EncryptionType;
      }

      set
      {
        Panel.EncryptionType = value;
      }
    }

    public bool CompressPackages
    {
      get
      {
        return Panel.CompressPackages;
      }

      set
      {
        Panel.CompressPackages = value;
      }
    }

    public bool ForceVSS
    {
      get
      {
        return Panel.ForceVSS;
      }

      set
      {
        Panel.ForceVSS = value;
      }
    }


    #region ViewModel overrides

    protected override void OnOpen()
    {
      // Opening and closing are delegated to the panel, which owns the tree and loading state.
      Panel.Open();
    }

    protected override void OnClose()
    {
      Panel.Close();
      base.OnClose();
    }

    #endregion

    #region IRemoteActionInfo
    public RemoteContentAction RemoteAction
    {
      get { return Panel.RemoteAction; }
      set
      {
        Panel.RemoteAction = value;
        // Copy and folder selection hide the filter and schedule choices, and backup shows them.
        // Two-way sync shows the filter, hides the schedule and shows the synchronization panel.
        // Any other value leaves visibility as it was.
        switch (value)
        {
          case RemoteContentAction.Copy:
          case RemoteContentAction.FolderSelectionOnly:
            IsFilterScheduleSelectionVisible = false;
            break;

          case RemoteContentAction.Backup:
            IsFilterScheduleSelectionVisible = true;
            break;

          case RemoteContentAction.TwoWaySynchronization:            
            IsFilterScheduleSelectionVisible = true;
            IsScheduleSelectionVisible = false;
            IsSynchronizationPanelVisible = true;
            break;
        }
      }
    }

    public long SelectedFilterId
    {
      get
      {
        var filtersSvc = ModelContainer.Resolve<FiltersService>();
        // This default filter's Id is the fallback when the index is outside the list. For
        // example, index 4 with three filters logs the exception and returns this value.
        var selectedFilterId = _serviceFacade.SynchronizationDatabase.GetDefaultFilter().Id;
        try
        {
          var selectedFilter = filtersSvc.FilterDatas.ElementAt(_selectedFilterIndex);
          selectedFilterId = selectedFilter.ProfileId;
        }
        catch (ArgumentOutOfRangeException ex)
        {
          Utils.Logger.WriteException(ex);
        }

        return selectedFilterId;
      }
    }

    public long SelectedScheduleId
    {
      get
      {
        var schedulesInfo = GetProperSchedulesList();
        // The list must contain a default profile, since First throws otherwise and sits outside
        // the try.
        var selectedScheduleId = schedulesInfo.First(sd => sd.IsDefaultProfile).ProfileId;
        try
        {
          var selectedSchedule = schedulesInfo.ElementAt(_selectedScheduleIndex);
          selectedScheduleId = selectedSchedule.ProfileId;
        }
        catch (ArgumentOutOfRangeException ex)
        {
          Utils.Logger.WriteException(ex);
        }

        return selectedScheduleId;
      }
    }

    private IList<IScheduleDescriptor> GetProperSchedulesList()
    {
      var schedulesSvc = ModelContainer.Resolve<SchedulesService>();
      // Files picks the file schedules; any other type picks the database schedules.
      return ScheduleType == ScheduleType.Files
                                     ? schedulesSvc.FilesScheduleDatas
                                     : (IList<IScheduleDescriptor>)schedulesSvc.DatabasesScheduleDatas;
    }
    #endregion

    void OnPanelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // An empty property name stands for all properties changing, so it is handled like the two
      // named ones.
      if (e.PropertyName == "IsCreatingDirectory" ||
          e.PropertyName == string.Empty ||
          e.PropertyName == "IsPathAcceptable")
      {
        IsCreatingDirectory = Panel.IsCreatingDirectory;
        RaisePropertyChanged(() => IsReadyToAccept);
      }

      // This runs after the copy above, so a rejected path clears IsCreatingDirectory even while
      // the panel still reports it as true.
      if (e.PropertyName == "IsPathAcceptable" &&
          Panel.RemoteTreeVM != null &&
          !Panel.RemoteTreeVM.IsPathAcceptable)
      {
        IsCreatingDirectory = false;        
      }
    }

    private string GetRemotePath(string path)
    {
      if (LocalPaths != null)
      {
        var localRoot = IBardLocalPath.Wrap(LocalPaths.FirstOrDefault());
        // Without content synchronization the local folder's last path element is appended. For
        // example, "/user/docs" with a local path ending in "photos" gives "/user/docs/photos".
        // With synchronization, or with no LocalPaths, the path is returned unchanged.
        if (!IsSynchronizeContent)
        {
          path = path + "/" + localRoot.PathElements.LastOrDefault() ?? "";
        }
      }

      return path;
    }
  }
}
