using System.Windows;
using iBardWpfClient.ViewModels.Modals;

namespace iBardWpfClient.Views.Modals
{
    /// <summary>
    /// The password box takes no binding: it is filled when the dialog shows a task and written
    /// back to the task as it is typed.
    /// </summary>
    public partial class ConfigureSQLServerModal : Window
    {
        public ConfigureSQLServerModal()
        {
            InitializeComponent();
            IsVisibleChanged += (sender, args) =>
            {
                var viewModel = DataContext as ConfigureSQLServerVM;
                if (IsVisible && viewModel != null && viewModel.SQLServerVM != null)
                    PasswordBox.Password = viewModel.SQLServerVM.Password ?? string.Empty;
            };
        }

        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ConfigureSQLServerVM;
            if (viewModel != null && viewModel.SQLServerVM != null)
                viewModel.SQLServerVM.Password = PasswordBox.Password;
        }
    }
}
