// Stand-in for Ookii.Dialogs.Wpf: the folder browser dialog, handed on to WinForms' FolderBrowserDialog.
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    /// <summary>
    /// Lets the user pick a folder. SelectedPath is the starting folder before ShowDialog and the
    /// chosen one after it returns true.
    /// </summary>
    public class VistaFolderBrowserDialog
    {
        public string Description { get; set; }

        public string SelectedPath { get; set; }

        /// <summary>
        /// True when the user confirmed a folder; false when the dialog was cancelled.
        /// </summary>
        public bool? ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Description, SelectedPath = SelectedPath })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
