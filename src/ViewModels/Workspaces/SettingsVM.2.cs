using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using IBardCoreStructure;
using System.Timers;
using System.Windows.Controls.Primitives;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.ViewModels.Items.Admin;
using iBardWpfClient.ViewModels.Items.QueueApproval;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Commands;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.Windows;
using iBardWpfClient.ViewModels.Items.Settings;

namespace iBardWpfClient.ViewModels.Workspaces
{
    /// <summary>
    /// Workspace for the settings view; which settings to show arrives through Tag, set by
    /// SelectSettingsViewCommand before the workspace is switched in.
    /// </summary>
    public class SettingsVM : WorkspaceVM
    {
        /// <summary>
        /// Copied from the SettingsSubItemVM that opened this workspace; null when opened by any
        /// other command.
        /// </summary>
        public string Tag { get; set; }
    }
}
