/*
 * Menu command for settings entries. Before the workspace switch, it copies the menu entry's Tag
 * into the settings view model, so the settings view knows which entry opened it.
 */
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items.Menu;
using iBardWpfClient.ViewModels.Workspaces;
using GalaSoft.MvvmLight.CommandWpf;
using Utils;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.Services;
using System.Windows;
using iBardWpfClient.ViewModels.Windows;

namespace iBardWpfClient.ViewModels.Windows
{
    class SelectSettingsViewCommand : SelectViewCommand
    {
        public SelectSettingsViewCommand(MainWindowVM mainVM, MenuSubitemVM subItem, string viewModelType,
            string preOpenModelType, bool openWorkspace)
           : base(mainVM, subItem, viewModelType, preOpenModelType, openWorkspace)
        {

        }

        /// <summary>
        /// Both casts throw InvalidCastException unless the workspace is a SettingsVM and the
        /// subitem is a SettingsSubItemVM. SettingsSubItemVM.SetExecutiveCommand ensures the
        /// subitem type.
        /// </summary>
        protected override void OnBeforeModelSwitch(BaseViewModel workspaceModel)
        {
            ((SettingsVM)workspaceModel).Tag = ((SettingsSubItemVM)subItem).Tag;
        }
    }
}
