/*
 * Gates the database backup wizard on LoadSMO succeeding. Both getters call LoadSMO on every
 * request. On failure they show a localized error built with a link from LinksService and return
 * null; otherwise they resolve a wizard view model from the container. OpenDialog opens the result
 * as a dialog. The loader registered under FAKE_PROPERTY opens it through Open, and OnOpen resets
 * the binding set and requests that key.
 */
using System;
using ServiceClientCommon;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using Unity;
using Microsoft.Win32;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using WpfUtil.LongBindingCache;

namespace iBardWpfClient.ViewModels.Wizards.DBBackup
{
    public class DBBackupWizardActionVM : BaseViewModel
    {
        /// <summary>
        /// Set only by Inject, and both getters dereference it, so injection must happen before any
        /// call.
        /// </summary>
        private ISQLServerBackupFeature _backupFeature;

        public DBBackupWizardActionVM()
        {
            LongBindingSet.RegisterPropertyToLoad(
                "FAKE_PROPERTY",
                () =>
                    {
                        var vm = ValidateAndGetWindowVM();
                        if (vm != null)
                            vm.Open();
                        // The loader yields no value and is used only for its side effect.
                        return null;
                    });
        }

        [InjectionMethod]
        public void Inject(IServiceFacade serviceFacade)
        {
            _backupFeature = serviceFacade.SQLServerBackup;
        }

        #region commands

        public void OpenDialog()
        {
            var vm = ValidateAndGetWindowVM();
            if(vm != null)
                vm.OpenDialog();
        }
        #endregion

        #region properties

        public DBBackupWizardVM ValidateAndGetWindowVM()
        {
            if (!_backupFeature.SQLServerInfo.LoadSMO())
            {
                OnSMOLoadFailed();
                return null;
            }
            return VMContainer.Resolve<DBBackupWizardVM>();
        }

        /// <summary>
        /// Makes the same check as ValidateAndGetWindowVM but resolves the control subtype, so
        /// callers must handle null.
        /// </summary>
        public DBBackupControlWizardVM ValidateAndGetWizardVM()
        {
            if (!_backupFeature.SQLServerInfo.LoadSMO())
            {
                OnSMOLoadFailed();
                return null;
            }
            return VMContainer.Resolve<DBBackupControlWizardVM>();
        }
        
        #endregion

        protected override void OnOpen()
        {
            LongBindingSet.Reset();
            LongBindingSet.Value("FAKE_PROPERTY", true);
        }

        private static void OnSMOLoadFailed()
        {
            LinksService linksService = ModelContainer.Resolve<LinksService>();
            string message = String.Format(Language.Resource.SQLServerAdditionsNotAvailable,
                                            linksService.LinkUrls.ToSQLServerAdditionsLinksURL);
            MessageBoxHelper.ShowError(message);
        }        
    }
}
