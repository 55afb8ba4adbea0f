/*
 * Extends Application with a lookup of its first open MainWindow.
 */
using System.Windows;
using System.Linq;
using iBardWpfClient.Views.Windows;

namespace iBardWpfClient.Views.Helpers
{
    public static class ApplicationExt
    {
        /// <summary>
        /// Current main window
        /// </summary>
        public static Window GetMainWindow(this Application app)
        {
            // A null app, or no MainWindow among Windows, yields null.
            if (app != null)
                return app.Windows.OfType<MainWindow>().FirstOrDefault();
            return null;
        }
    }
}
