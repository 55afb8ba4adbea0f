/*
 * Two toggle buttons each empty their matching pattern text box when checked. The files/folders
 * toggle clears FilesFoldersPatternTextBox, and the server toggle clears ServerPatternTextBox.
 */
using System.Windows;
using System.Windows.Controls;

namespace iBardWpfClient.Views.Items
{
    /// <summary>
    /// Interaction logic for FilterViewControl.xaml
    /// </summary>
    public partial class FilterViewControl : UserControl
    {
        public FilterViewControl()
        {
            this.InitializeComponent();
        }

        private void FilesFoldersToggleButtonOnChecked(object sender, RoutedEventArgs e)
        {
            this.FilesFoldersPatternTextBox.Text = string.Empty;
        }

        private void ServerNoFilterToggleButtonOnChecked(object sender, RoutedEventArgs e)
        {
            this.ServerPatternTextBox.Text = string.Empty;
        }
    }
}
