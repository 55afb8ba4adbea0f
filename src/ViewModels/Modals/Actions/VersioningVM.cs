/*
 * Drives a dialog that shows the versioning state and stored versions of one remote file, and lets
 * the user turn versioning on or off, download or remove versions, or change plan. OnOpen builds
 * the remote path from IBardPath and FileName in background work, then loads the privilege flag,
 * the versioned flag and the version list, and raises their change notifications once that work
 * completes. Turning versioning on goes through the curtain controller with a tariff check, while
 * turning it off calls the service directly. Inject must run before any property or command
 * touches the services, and _remotePath stays null until OnOpen has built it.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers.Collections;
using iBardWpfClient.ViewModels.Items;
using WpfUtil.Helpers;
using IBardVisualRemotePath = IBardCommon.Paths.IBardVisualRemotePath;

namespace iBardWpfClient.ViewModels.Modals.Actions
{
    [MultipleVM]
    internal class VersioningVM : WindowViewModel
    {
        /// <summary>
        /// Cached versioning flag: OnOpen writes it straight from the service, and the setter
        /// changes it only after the matching service call has run.
        /// </summary>
        private bool _isVersioned;
        private bool _unavailableActionPerformed;
        private string _fileName;
        private System.Windows.Media.Imaging.BitmapSource _icon;
        private string _iBardPath;
        private ICommand _changePlanCommand;
        private ICommand _downloadVersionCommand;
        private ICommand _removeVersionCommand;
        private RelayCommand _removeAllVersionsCommand;
        private VersionsListVM _versions;

        private IBardVisualRemotePath _remotePath;
        private CurtainController _curtainController;
        private VersioningService _versioningService;
        
        /// <summary>
        /// Called by Unity after construction. The callback given to the curtain controller sets
        /// UnavailableActionPerformed, which raises a change notification the view can react to.
        /// </summary>
        [Unity.InjectionMethod]
        public void Inject(VersioningService versioningService, CurtainControllersFactory curtainControllersFactory)
        {
            _versioningService = versioningService;
            _curtainController = curtainControllersFactory.CreateCurtainController(
                () => UnavailableActionPerformed = true);
        }
        
        /// <summary>
        /// Plain auto-property with no change notification; the download and remove commands read
        /// it both to decide whether they can run and when they run.
        /// </summary>
        public VersionEntryVM SelectedVersion { get; set; }
        
        // ------------------------ Props -------------------

        public string FileName
        {
            get { return _fileName; }
            set { Set(() => FileName, ref _fileName, value); }
        }

        public string IBardPath
        {
            get { return _iBardPath; }
            set { Set(() => IBardPath, ref _iBardPath, value); }
        }

        public System.Windows.Media.Imaging.BitmapSource Icon
        {
            get { return _icon; }
            set { Set(() => Icon, ref _icon, value); }
        }

        public VersionsListVM Versions
        {
            get { return _versions; }
            set { Set(() => Versions, ref _versions, value); }
        }

        public bool IsVersioned
        {
            get { return _isVersioned; }
            set
            {
                // Returning on an unchanged value keeps a repeated binding write from calling the
                // service a second time.
                if (value == _isVersioned) return;
                
                // The field becomes true only inside the action handed to the curtain controller,
                // so if the controller does not run that action the flag stays false.
                if (value)
                    _curtainController.PerformPotientallyUnavailableAction(
                        () => _versioningService.IsVersioningAvailableAccordingToTariff(),
                        () =>
                        {
                            _versioningService.EnableVersioning(_remotePath);
                            _isVersioned = true;
                        });
                else
                {
                    // Disabling needs no tariff check: the service call runs first and the field
                    // is cleared after it.
                    _versioningService.DisableVersioning(_remotePath);
                    _isVersioned = false;
                }
            }
        }

        /// <summary>
        /// Written by the background work in OnOpen through the private setter; its change is
        /// raised in the completion callback.
        /// </summary>
        public bool IsVersioningAvailable { get; private set; }

        public bool UnavailableActionPerformed
        {
            get { return _unavailableActionPerformed; }
            set { Set(() => UnavailableActionPerformed, ref _unavailableActionPerformed, value); }
        }

        // ------------------------ Commands -------------------

        public ICommand DownloadVersionCommand
        {
            get
            {
                // LazyInit builds the command on the first get and keeps it in the field. The null
                // check inside the action still guards the case where the command runs without a
                // selection.
                return this.LazyInit(ref _downloadVersionCommand,
                                     () => new RelayCommand(() =>
                                     {
                                         if (SelectedVersion == null)
                                         {
                                             return;
                                         }
                                         
                                         // The path is rebuilt from IBardPath and FileName at call
                                         // time, in the same way OnOpen builds _remotePath.
                                         _versioningService.DownloadVersion(IBardVisualRemotePath.Wrap(IBardPath).Combine(FileName), SelectedVersion.FileVersionData);
                                     },
                                                           () => SelectedVersion != null));
            }
        }

        public ICommand RemoveVersionCommand
        {
            get
            {
                return this.LazyInit(ref _removeVersionCommand,
                                     () => new RelayCommand(() =>
                                     {
                                         if (SelectedVersion == null)
                                         {
                                             return;
                                         }
                                         
                                         
                                         // The service removes the version first, then the same
                                         // entry is dropped from the local list so the view
                                         // updates without a reload.
                                         _versioningService.RemoveVersion(IBardVisualRemotePath.Wrap(IBardPath).Combine(FileName), SelectedVersion.FileVersionData);
                                         _versions.RemoveInternal(SelectedVersion);
                                     },
                                                           () => SelectedVersion != null));
            }
        }

        public ICommand RemoveAllVersionsCommand
        {
            get
            {
                // Can run only once a version list has been loaded and holds at least one entry;
                // after the list is cleared, the handler raises CanExecuteChanged so the command
                // turns off.
                return this.LazyInit(ref _removeAllVersionsCommand,
                                     () => new RelayCommand(() =>
                                     {
                                        // The handler is attached before RemoveAllVersions runs and
                                        // detaches itself when the event fires, so handlers do not
                                        // pile up on the service. The list is cleared when the event
                                        // fires, marshalled to the UI thread by GUICommons.Invoke.
                                        System.EventHandler removed = null;
                                        removed = (s,e) =>
                                                  {
                                                      _versioningService.AllVersionsRemoved -= removed;
                                                      GUICommons.Invoke(
                                                                                    () =>
                                                                                    {
                                                                                        _versions.ClearItemsInternal();
                                                                                        _removeAllVersionsCommand.RaiseCanExecuteChanged();
                                                                                    });
                                                  };
                                        _versioningService.AllVersionsRemoved += removed;
                                        // Uses the path stored by OnOpen, not one rebuilt from
                                        // IBardPath and FileName.
                                        _versioningService.RemoveAllVersions(_remotePath);
                                     },
                                                           () => _versions != null && _versions.Count > 0));
            }
        }
        
        public ICommand ChangePlanCommand
        {
            get
            {
                // The change-plan action is left entirely to the curtain controller.
                return this.LazyInit(ref _changePlanCommand,
                                     () => new RelayCommand(() => _curtainController.ChangePlanAction()));
            }
        }

        protected override void OnOpen()
        {
            base.OnOpen();

            // The first delegate does the loading, and the second raises notifications for values
            // that were written without them, the field _isVersioned and the private setter of
            // IsVersioningAvailable.
            PerformBackgroundBusyOperation(
                () =>
                {
                    // Without a path nothing loads: _remotePath and Versions stay null, which
                    // keeps RemoveAllVersionsCommand disabled.
                    if(IBardPath == null) return;
                    
                    _remotePath = IBardVisualRemotePath.Wrap(IBardPath).Combine(FileName);

                    IsVersioningAvailable = _versioningService.IsVersioningAvailableAccordingToPrivileges(_remotePath);
                    // The field is read from the service without the setter, so loading does not
                    // run the user's enable action; the setter's tariff check stays for the user.
                    _isVersioned = _versioningService.IsVersioned(_remotePath);
                    Versions = new VersionsListVM(_versioningService.GetVersionsByPath(_remotePath));

                },
                () =>
                {
                    RaisePropertyChanged(() => IsVersioningAvailable);
                    RaisePropertyChanged(() => IsVersioned);
                    RaisePropertyChanged(() => Versions);
                });
        }
    }
}
