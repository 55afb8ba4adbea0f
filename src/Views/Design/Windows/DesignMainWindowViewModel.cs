/*
 * Design-time main window model that loads the category menu from a XAML resource dictionary
 * instead of the container, enables every category and item, and expands the first category so the
 * designer shows a filled menu.
 */
using System.Linq;
using System.Windows;
using iBardWpfClient.ViewModels.Helpers.Collections;
using iBardWpfClient.ViewModels.Windows;

namespace iBardWpfClient.Views.Design.Windows
{
    public class DesignMainWindowViewModel : MainWindowVM
    {
        /// <summary>
        /// Hides the base CategoriesList, so bindings through this type see the loaded collection;
        /// base methods still read the base property, which resolves from ViewContainer.
        /// </summary>
        public new Categories CategoriesList { get; set; }

        public DesignMainWindowViewModel()
        {
            Workspaces.LoadingWorkspaceVisible = false;
            var rd = new ResourceDictionary();

            rd.Source = new System.Uri("/clientApp;component/WPF_View/Workspace/Data/MainWindowMenuItems.xaml",
                                        System.UriKind.RelativeOrAbsolute);

            CategoriesList = (Categories) rd["CategoriesList"];

            foreach (var item in CategoriesList)
            {
                item.IsEnabled = true;
            }

            foreach (var item in CategoriesList.SelectMany(x => x.MenuItems))
            {
                item.IsEnabled = true;
            }

            // Index 0 needs the loaded list to have at least one category.
            CategoriesList[0].IsExpanded = true;
        }
    }
}
