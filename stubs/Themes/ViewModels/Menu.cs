// Stand-in for the maker's Themes.ViewModels.Menu: the contracts of the side menu's categories and entries.
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;

namespace Themes.ViewModels.Menu
{
    public interface ICategoryVM : INotifyPropertyChanged
    {
        string DisplayName { get; set; }

        bool IsEnabled { get; set; }

        bool IsVisible { get; set; }

        Geometry MenuImage { get; set; }

        bool IsExpanded { get; set; }

        ICommand ExpandCommand { get; }

        int SelectedIndex { get; set; }
    }

    public interface IMenuSubitemVM : INotifyPropertyChanged
    {
        string DisplayName { get; set; }

        bool IsEnabled { get; set; }

        bool IsVisible { get; set; }

        Geometry MenuImage { get; set; }

        bool IsOpened { get; set; }

        ICommand Command { get; set; }

        string ToolTip { get; set; }

        string ToolTipOnDisabled { get; set; }
    }
}
