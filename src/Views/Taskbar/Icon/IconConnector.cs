using System;
using H.NotifyIcon;
using iBardWpfClient.ViewModels.Taskbar.Icon;
using Themes.Resources.Items;

namespace iBardWpfClient.Views.Taskbar.Icon
{
    /// <summary>
    /// Shows an icon state's image on the tray icon whenever its view model is set, and plays the
    /// animation of an animated state between its start and stop.
    /// </summary>
    public class IconConnector
    {
        private readonly AnimationController _animationController;
        private readonly TaskbarIcon _taskbarIcon;

        public IconConnector(AnimationController animationController, TaskbarIcon taskbarIcon)
        {
            _animationController = animationController;
            _taskbarIcon = taskbarIcon;
        }

        public void Connect(IconVM iconVM, Themes.Resources.Items.Icon icon)
        {
            // The icon is a dependency property of the tray icon, so it is set on that icon's thread.
            iconVM.Setted += (sender, args) =>
                _taskbarIcon.Dispatcher.BeginInvoke(new Action(() => _taskbarIcon.Icon = icon.StaticIcon));

            var animatedIconVM = iconVM as AnimatedIconVM;
            var animatedIcon = icon as AnimatedIcon;
            if (animatedIconVM != null && animatedIcon != null)
            {
                animatedIconVM.AnimationStarted += (sender, args) => _animationController.StartAnimation(animatedIcon, null);
                animatedIconVM.AnimationStopped += (sender, args) => _animationController.StopAnimation();
            }
        }
    }
}
