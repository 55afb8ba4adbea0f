/*
 * Shows the encryption key state on the security settings page and offers commands to generate,
 * load or forget a key and to change plan. KeyStatus and IsKeyPathRemembered are rebuilt from
 * SettingsService after injection, on every open, after ForgetKey and whenever the service raises
 * SettingsChanged. Generating or loading a key goes through a curtain controller, which is given
 * the encryption availability check and the dialog to open; the controller's callback sets
 * UnavailableActionPerformed. OnOpen also grays the header while encryption is reported as
 * unavailable.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.General;
using Language;
using WpfUtil.Helpers;
using Unity;
using ServiceClientCommon;
using WpfUtil.Interactiviti;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.Modals;

namespace iBardWpfClient.ViewModels.Workspaces.Settings
{
    class SecuritySettingsVM : BaseViewModel
    {
        #region Fields private

        private bool _keyPathRemembered;
        /// <summary>
        /// Stays empty until Inject calls UpdateKeyStatus.
        /// </summary>
        private string _keyStatus = string.Empty;
        private bool _unavailableActionPerformed;
        private ICommand _changePlanCommand;
        private ICommand _generateKeyCommand;
        private ICommand _loadKeyCommand;
        private ICommand _forgetKeyCommand;
        private bool _isEncryptionAvailable = true;
        private Brush _foregroundHeaderBrush = Brushes.Black;
        /// <summary>
        /// Created in Inject with a callback that sets UnavailableActionPerformed; the generate,
        /// load and change-plan commands all go through it.
        /// </summary>
        private CurtainController _curtainController;

        #endregion


        #region Fields internal

        private IServiceFacade _serviceFacade;
        private SettingsService _settingsService;
         
        #endregion


        #region Inject

        /// <summary>
        /// The SettingsChanged handler keeps KeyStatus in step with settings changes made outside
        /// this view model.
        /// </summary>
        [InjectionMethod]
        public void Inject(SettingsService settingsService, IServiceFacade serviceFacade, CurtainControllersFactory curtainControllersFactory)
        {
            _serviceFacade = serviceFacade;
            _settingsService = settingsService;
            _curtainController = curtainControllersFactory.CreateCurtainController(() =>{ UnavailableActionPerformed = true; });

            UpdateKeyStatus();
            _settingsService.SettingsChanged += (param0, param1) => UpdateKeyStatus();
        }

        #endregion


        #region Properties pulic

        public string KeyStatus
        {
            get { return _keyStatus; }
            set { Set(() => KeyStatus, ref _keyStatus, value); }
        }

        public Brush ForegroundHeaderBrush
        {
            get { return _foregroundHeaderBrush; }
            set { Set(() => ForegroundHeaderBrush, ref _foregroundHeaderBrush, value); }
        }

        public bool IsKeyPathRemembered
        {
            get { return _keyPathRemembered; }
            set { Set(() => IsKeyPathRemembered, ref _keyPathRemembered, value); }
        }

        public bool UnavailableActionPerformed
        {
            get { return _unavailableActionPerformed; }
            set { Set(() => UnavailableActionPerformed, ref _unavailableActionPerformed, value); }
        }

        /// <summary>
        /// Private, so only OnOpen reads and writes it; it decides the header brush.
        /// </summary>
        private bool IsEncryptionAvailable
        {
            get { return _isEncryptionAvailable; }
            set { Set(() => IsEncryptionAvailable, ref _isEncryptionAvailable, value); }
        }

                   
        #endregion


        #region Command

        public ICommand GenerateKeyCommand
        {
            get
            {
                return this.LazyInit(ref _generateKeyCommand, (() => new RelayCommand(() =>
                {
                    // The availability check is passed as a delegate, so it is evaluated inside
                    // the controller when the command runs, not when the command is created.
                    _curtainController.PerformPotientallyUnavailableAction(
                        () => _serviceFacade.AvailableFeatures.EncryptionAvailable,
                        () => VMContainer.Resolve<GenerateCypherKeyVM>().OpenDialog() 
                    );
                })));
            }
        }

        public ICommand LoadKeyCommand
        {
            get
            {
                return this.LazyInit(ref _loadKeyCommand, (() => new RelayCommand(() =>
                {
                    _curtainController.PerformPotientallyUnavailableAction(
                        () => _serviceFacade.AvailableFeatures.EncryptionAvailable, 
                        () => VMContainer.Resolve<LoadCypherKeyVM>().OpenDialog()
                    );
                })));
            }
        }

        /// <summary>
        /// Runs directly, without the availability check, so a key can be forgotten even while
        /// encryption is unavailable.
        /// </summary>
        public ICommand ForgetKeyCommand
        {
            get { return this.LazyInit(ref _forgetKeyCommand, () => new RelayCommand(ForgetKey)); }
        }

        public ICommand ChangePlanCommand
        {
            get { return this.LazyInit(ref _changePlanCommand, () => new RelayCommand(() => _curtainController.ChangePlanAction())); }
        }

        #endregion


        #region Overrided method internal

        protected override void OnOpen()
        {
            base.OnOpen();

            ErrorVisibility = false;
            // Availability is checked again on every open: the header is gray while the feature is
            // unavailable and black again once it is available.
            IsEncryptionAvailable = _serviceFacade.AvailableFeatures.EncryptionAvailable;
            if(!IsEncryptionAvailable)
            {
                ForegroundHeaderBrush = Brushes.Gray;
            }
            else
            {
                ForegroundHeaderBrush = Brushes.Black;
            }

            UpdateKeyStatus();
        }

        #endregion


        #region Methods privates

        /// <summary>
        /// Joins two texts with a comma: the key-set text, then the path-remembered text. Each of
        /// the four combinations of the two flags therefore gets its own status.
        /// </summary>
        private void UpdateKeyStatus()
        {
            var status = "";
            if (_settingsService.IsCryptoKeySet)
            {
                status += Language.Resource.AOF_IsKeySetTrue + ", ";
            }
            else
            {
                status += Language.Resource.AOF_IsKeySetFalse + ", ";
            }

            if (_settingsService.IsCryptoKeyRemembered)
            {
                status += Language.Resource.AOF_IsPathToKeyRememberedTrue;
            }
            else
            {
                status += Language.Resource.AOF_IsPathToKeyRememberedFalse;   
            }

            KeyStatus = status;
            IsKeyPathRemembered = _settingsService.IsCryptoKeyRemembered;
        }

        /// <summary>
        /// Refreshes immediately rather than waiting for SettingsChanged.
        /// </summary>
        private void ForgetKey()
        {
            _settingsService.ForgetCryptoKey();
            UpdateKeyStatus();
        }

        #endregion
    }
}
