/*
 * Picks the item data template for the file lists from the view type of the enclosing tab's view
 * model. This lets one list markup show own files, files shared by the user, or files shared with
 * the user.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WpfUtil.Helpers;
using iBardWpfClient.ViewModels.Workspaces.Data;

namespace iBardWpfClient.Views.Workspaces
{
    /// <summary>
    /// Template selector switching data templates in Files DataGrid or ListBox
    /// </summary>
    public class FilesViewTemplateSelector:DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item, or a container that isn't a FrameworkElement, returns null and leaves
            // WPF's default template choice in place.
            if (item == null)
                return null;

            var itemAsFrameworkElement = container as FrameworkElement;

            if (itemAsFrameworkElement == null)
                return null;

            // The template is resolved from the DataInIBardTab ancestor, so FindResource searches
            // that tab's resources and then upward, and throws when a key is not found.
            var filesTabAsUiElement = itemAsFrameworkElement.GetAscestor<DataInIBardTab>();

            var filesTab = filesTabAsUiElement.DataContext as DataInIBardBaseVM;

            if (filesTab == null) return null;

            switch (filesTab.ViewType)
            {
                case DataViewType.DataInIBard: return filesTabAsUiElement.FindResource("MyFilesDataTemplate") as DataTemplate;
                case DataViewType.SharedByMe: return filesTabAsUiElement.FindResource("FilesSharedByMeDataTemplate") as DataTemplate;
                case DataViewType.SharedWithMe: return filesTabAsUiElement.FindResource("FilesSharedWithMeDataTemplate") as DataTemplate;
                // Any view type other than the three listed throws instead of returning a
                // template.
                default: throw new ArgumentOutOfRangeException("Invalid ViewType");
            }
        }
    }
}
