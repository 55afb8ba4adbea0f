/*
 * A settings menu entry that carries a Tag string and builds a settings-specific command, so the
 * tag reaches the settings workspace.
 */
using iBardWpfClient.ViewModels.Windows;

namespace iBardWpfClient.ViewModels.Items.Menu
{
    public class SettingsSubItemVM : MenuSubitemVM
    {
        public string Tag { get; set; }

        public override void SetExecutiveCommand(MainWindowVM mainWindowVM)
        {
            this.Command = new SelectSettingsViewCommand(mainWindowVM, this, ViewModelName,
                PreOpenModelName, OpenWorkspace);
        }
    }
}
