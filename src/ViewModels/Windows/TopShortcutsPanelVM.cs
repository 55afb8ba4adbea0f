using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Windows
{
    /// <summary>
    /// The main window's top shortcuts panel; its buttons run the main window's own commands
    /// (data and help tabs), so the panel holds no state of its own.
    /// </summary>
    public class TopShortcutsPanelVM : BaseViewModel
    {
    }
}
