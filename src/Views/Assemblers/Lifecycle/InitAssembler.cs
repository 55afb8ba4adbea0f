/*
 * Builds the application's startup view layer in one GUICommons.Invoke call. It registers and runs
 * the app, taskbar icon and after-login assemblers through ViewContainer and connects each dialog
 * and window type to its view model type, in the order written. It then registers the Categories
 * object from the application resources as an instance.
 */
using System;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.Views.Dialogs;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers.Collections;
using iBardWpfClient.Views.Taskbar.Icon.Asemblers;
using iBardWpfClient.ViewModels.Windows;
using iBardWpfClient.Views.Windows;
using WpfUtil.Helpers;
using System.Windows;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.ViewModels.Modals.Actions;
using iBardWpfClient.Views.Modals.Actions;

namespace iBardWpfClient.Views.Assemblers.Lifecycle {
    public class InitAssembler {
        public void Assembly() {
            GUICommons.Invoke(() => {
                ViewContainer
                    .SimpleRegisterAndRunAssembler<AppAssembler>();
                ViewContainer
                    .AssemblyWindowAndVM<NewVersionInfoDialog, NewVersionVM>();
                ViewContainer
                    .AssemblyWindowAndVM<DownloadNewVersionDialog, DownloadNewVersionVM>();
                ViewContainer
                    .AssemblyWindowAndVM<OpenLogsLocalizationsDialog, OpenLogsLocalizationsVM>();
                ViewContainer
                    .SimpleRegisterAndRunAssembler<TaskbarIconAssembler>();
                ViewContainer
                    .AssemblyWindowAndVM<LoginWindow, LoginWindowVM>();
                ViewContainer
                    .AssemblyWindowAndVM<MainWindow, MainWindowVM>();
                ViewContainer
                    .SimpleRegisterAndRunAssembler<AfterLoginAssembler>();
                ViewContainer
                    .AssemblyWindowAndVM<RenameFileModal, RenameOrAddFileVM>((Action<RenameFileModal>)null);
                ViewContainer
                    .AssemblyWindowAndVM<FilesOverwriteQueryDialog, FilesOverwriteQueryVM>();
                ViewContainer
                    .AssemblyWindowAndVM<FileExceedsQuotaDialog, FileExceedsQuotaDialogVM>();
                ViewContainer.AssemblyWindowAndVM<OverwriteBlockingElementsInfoDialog, OverwriteBlockingElementsInfoVM>();
                ViewContainer.AssemblyWindowAndVM<RemoteLogoutDialog, RemoteLogoutVM>();
                ViewContainer.AssemblyWindowAndVM<AnotherProcessUseAPIDialog, AnotherProcessUseAPIVM>();
                ViewContainer.AssemblyWindowAndVM<RemoteContentWindow, RemoteContentWindowVM>();
                ViewContainer.AssemblyWindowAndVM<MessagesDialog, MessagesVM>();
                RegisterCategoriesList();
            });
        }

        private static void RegisterCategoriesList() {
            // catList is null when the CategoriesList resource is missing or is not a Categories
            // object, and that null is registered as it is.
            Categories catList =
                    Application.Current.Resources["CategoriesList"] as Categories;
            ViewContainer.RegisterInstance(catList);
        }
    }
}
