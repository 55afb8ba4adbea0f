/*
 * Subscribes to LoginService's successful-login event and, on each such event, hands the work to
 * GUICommons.Invoke. That work registers sixteen view model types in VMContainer and has
 * ViewContainer pair each one with its window type. A window type may serve more than one view
 * model: BackupNotificationsModal serves two and WizardWindow serves three. Inject must have run
 * before Assembly, or the subscription meets a null service.
 */
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services.Lifecycle;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.ViewModels.Modals.Actions;
using iBardWpfClient.ViewModels.Modals.Actions.FileProperties;
using iBardWpfClient.ViewModels.Wizards;
using iBardWpfClient.ViewModels.Wizards.DBBackup;
using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;
using iBardWpfClient.ViewModels.Wizards.NetworkBackupVM;
using iBardWpfClient.Views.Assemblers.General;
using iBardWpfClient.Views.Modals;
using iBardWpfClient.Views.Modals.Actions;
using iBardWpfClient.Views.Wizards;
using Unity;
using WpfUtil.Helpers;

namespace iBardWpfClient.Views.Assemblers.Lifecycle
{
    /// <summary>
    /// The windows whose view models need the logged-in session's services. At every successful
    /// login, after AfterLoginService has registered those services and before the GUI's
    /// AfterLoginVM runs, their view models are registered and their windows connected; both
    /// belong to the after-login set, which is dropped at logout.
    /// </summary>
    public class AfterLoginAssembler : BaseAssembler
    {
        private LoginService _loginService;

        [InjectionMethod]
        public void Inject(LoginService loginService)
        {
            _loginService = loginService;
        }

        public override void Assembly()
        {
            // The handler stays subscribed, so the whole set is registered and assembled again at
            // every later login, not just the first.
            _loginService.LogingSuccessful += (sender, args) => GUICommons.Invoke(AssemblyAfterLoginWindows);
        }

        private static void AssemblyAfterLoginWindows()
        {
            RegisterAndAssembly<ShareFileModal, ShareFileVM>();
            RegisterAndAssembly<GenerateCypherKeyModal, GenerateCypherKeyVM>();
            RegisterAndAssembly<LoadCypherKeyModal, LoadCypherKeyVM>();
            RegisterAndAssembly<WelcomeModal, WelcomeVM>();
            RegisterAndAssembly<PropertiesModal, PropertiesVM>();
            RegisterAndAssembly<VersioningModal, VersioningVM>();
            RegisterAndAssembly<FilePermissionsModal, FilePermissionsVM>();
            RegisterAndAssembly<ConfigureSQLServerModal, ConfigureSQLServerVM>();
            // Both notification view models share one window type, and each pair is registered and
            // assembled on its own.
            RegisterAndAssembly<BackupNotificationsModal, FileBackupNotificationsVM>();
            RegisterAndAssembly<BackupNotificationsModal, DatabaseBackupNotificationsVM>();
            RegisterAndAssembly<BackupWizardWindow, BackupWizardVM>();
            // Three wizard view models use the generic WizardWindow, and each is assembled as a
            // separate pair.
            RegisterAndAssembly<WizardWindow, FilesBackupWizardVM>();
            RegisterAndAssembly<WizardWindow, NetworkBackupWizardVM>();
            RegisterAndAssembly<WizardWindow, DBBackupWizardVM>();
            RegisterAndAssembly<ScheduleEditModal, ScheduleEditVM>();
            RegisterAndAssembly<FilterForEditModal, FilterForEditVM>();
        }

        /// <summary>
        /// Each view model is registered as its own concrete type. Registration comes first so the
        /// view model is already in VMContainer when ViewContainer pairs it with its window.
        /// </summary>
        private static void RegisterAndAssembly<Wnd, WndVM>()
            where Wnd : System.Windows.Window, new()
            where WndVM : ViewModels.General.WindowViewModel, new()
        {
            VMContainer.RegisterViewModel<WndVM, WndVM>();
            ViewContainer.AssemblyWindowAndVM<Wnd, WndVM>();
        }
    }
}
