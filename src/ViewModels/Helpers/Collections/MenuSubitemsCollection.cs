/*
 * Two observable collections of menu subitem view models that add nothing to ObservableCollection
 * beyond giving menu and settings lists their own types.
 */
using System.Collections.ObjectModel;
using iBardWpfClient.ViewModels.Items.Menu;
using WpfUtil.Collections;

namespace iBardWpfClient.ViewModels.Helpers.Collections
{
    class MenuSubitemsCollection : ObservableCollection<MenuSubitemVM>
    {
        public MenuSubitemsCollection()
        {
        }
    }

    class SettingsSubitemsCollection : ObservableCollection<MenuSubitemVM>
    {
        public SettingsSubitemsCollection()
        {
        }
    }
}
