/*
 * Centers a child window over a parent window using both windows' actual sizes.
 */
using System.Windows;

namespace iBardWpfClient.Views.Helpers
{
    public static class WindowExt
    {
        /// <summary>
        /// child window is centered to parent
        /// </summary>
        public static void CenterChild(this Window window, Window child)
        {
            if (window == null)
                return;

            // A minimized parent leaves the child where it is.
            if ((window.WindowState == WindowState.Maximized) ||
                (window.WindowState == WindowState.Normal))
            {
                // Example: parent Left 100, width 800, child width 200 gives Left 400.
                child.Left = window.Left + (0.5 * window.ActualWidth) - (0.5 * child.ActualWidth);
                child.Top = window.Top + (0.5 * window.ActualHeight) - (0.5 * child.ActualHeight);
            }
        }
    }
}
