/*
 * Sets up the tray icon stored in this resource dictionary under the key "TaskbarIcon". The icon
 * gets the main application icon and one shared popup. The popup is then attached or detached
 * whenever the taskbar icon view model raises ShowPopupChanged. That subscription is removed again
 * when the application exits.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using H.NotifyIcon;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Taskbar.Icon;
using iBardWpfClient.Views.Helpers;
using Themes.Resources.Items;

namespace iBardWpfClient.Views.Taskbar.Icon
{
    /// <summary>
    /// Interaction logic for TaskbarIcon.xaml
    /// </summary>
    public partial class TaskbarIconDictionary : ResourceDictionary
    {
        private readonly TaskbarIconPopup popup = new TaskbarIconPopup();

        public TaskbarIconDictionary()
        {
            // InitializeComponent must run first, because the icon setup reads the "TaskbarIcon"
            // resource that it loads.
            this.InitializeComponent();

            this.CodeBehindInitTaskbarIcon();

            VMContainer.Resolve<TaskbarIconVM>().ShowPopupChanged += this.TaskbarIconDictionary_ShowPopupChanged;

            Application.Current.Exit += this.Application_Exit;
        }

        [SuppressMessage("Microsoft.Usage", "CA1806")]
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            VMContainer.Resolve<TaskbarIconVM>().ShowPopupChanged -= this.TaskbarIconDictionary_ShowPopupChanged;
        }

        private void TaskbarIconDictionary_ShowPopupChanged(object sender, IBardCoreStructure.HighLevelLogic.ValueChangedEventArgs<bool> e)
        {
            // The TrayPopup swap runs through DispatcherExt.Invoke. A new value of true attaches
            // the shared popup, and false sets null so the icon shows no popup.
            DispatcherExt.Invoke(new Action(delegate
                {
                    var taskbarIcon = this["TaskbarIcon"] as TaskbarIcon;
                    taskbarIcon.TrayPopup = e.NewValue ? this.popup : null;
                }));
        }

        #region CodeBehind init stuff

        private void CodeBehindInitTaskbarIcon()
        {
            var taskbarIcon = (TaskbarIcon)this["TaskbarIcon"];
            taskbarIcon.Icon = ((Themes.Resources.Items.Icon)IconsStorage.MainIcon).StaticIcon;
            taskbarIcon.TrayPopup = this.popup;
        }

        #endregion

        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Closing is invoked on the popup's own dispatcher.
            DispatcherExt.Invoke(this.popup.Dispatcher, new Action(() => this.popup.IsOpen = false), null);
        }

        private void TaskbarIcon_MouseEnter(object sender, MouseEventArgs e)
        {
        }
    }
}
