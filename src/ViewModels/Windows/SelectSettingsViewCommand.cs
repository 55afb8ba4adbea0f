using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items.Menu;
using iBardWpfClient.ViewModels.Tasks;
using iBardWpfClient.ViewModels.Workspaces;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.ViewModels.Workspaces.Calendar;
using iBardWpfClient.ViewModels.Workspaces.QueueApproval;
using iBardWpfClient.ViewModels.Workspaces.ArsRegulations;
using Utils;
using iBardWpfClient.ViewModels.Workspaces.Chat;
using iBardWpfClient.Panels;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.ViewModels.Workspaces.Miscellaneous;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services.ArsRegulations;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.Services;
using static iBardWpfClient.ViewModels.Workspaces.MenuWorkspaceVM;
using System.Windows;
using iBardWpfClient.ViewModels.Windows;

namespace iBardWpfClient.ViewModels.Windows
{
    /// <summary>
    /// Menu command for settings entries that hands the entry's Tag on to the settings workspace
    /// before it is shown.
    /// </summary>
    class SelectSettingsViewCommand : SelectViewCommand
    {
        public SelectSettingsViewCommand(MainWindowVM mainVM, MenuSubitemVM subItem, string viewModelType,
            string preOpenModelType, bool openWorkspace)
           : base(mainVM, subItem, viewModelType, preOpenModelType, openWorkspace)
        {

        }

        /// <summary>
        /// The casts assume this command is only built by SettingsSubItemVM.SetExecutiveCommand and
        /// only for a SettingsVM workspace; any other subitem or view model type throws
        /// InvalidCastException here.
        /// </summary>
        protected override void OnBeforeModelSwitch(BaseViewModel workspaceModel)
        {
            ((SettingsVM)workspaceModel).Tag = ((SettingsSubItemVM)subItem).Tag;
        }
    }
}
