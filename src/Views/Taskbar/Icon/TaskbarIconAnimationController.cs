using H.NotifyIcon;

namespace iBardWpfClient.Views.Taskbar.Icon
{
    using System.Drawing;



    /// <summary>
    /// Shows each frame on the tray icon that was passed in.
    /// </summary>
    public class TaskbarIconAnimationController : AnimationController
    {
        #region Members

        private readonly TaskbarIcon _taskbarIcon;

        #endregion

        #region Constructors

        public TaskbarIconAnimationController(TaskbarIcon taskbarIcon)
        {
            _taskbarIcon = taskbarIcon;
        }
        #endregion

        #region Overriden Methods

        /// <summary>
        /// Called from the animating thread, not the UI thread, for each frame and for the final
        /// still icon; the icon is set on the tray icon's thread without waiting, since that thread
        /// may be the one waiting in StopAnimation.
        /// </summary>
        public override void OnIconChanged(Icon icon)
        {
            _taskbarIcon.Dispatcher.BeginInvoke(new System.Action(() => _taskbarIcon.Icon = icon));
        }

        #endregion
    }
}
