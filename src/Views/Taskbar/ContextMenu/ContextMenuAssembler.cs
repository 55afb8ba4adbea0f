/*
 * Builds the tray context menu in code, with three items bound by path to ContextMenuVM's commands
 * and visibility flags, then registers the menu instance in ViewContainer. Inject must run before
 * Assembly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Taskbar.ContextMenu;
using iBardWpfClient.Views.Assemblers.General;
using Unity;

namespace iBardWpfClient.Views.Taskbar.ContextMenu
{
    /// <summary>
    /// Builds the tray icon's context menu over ContextMenuVM and registers it, so that
    /// TaskbarIconAssembler resolves this instance for the icon.
    /// </summary>
    public class ContextMenuAssembler : BaseAssembler
    {
        private ContextMenuVM _contextMenuVM;

        [InjectionMethod]
        public void Inject(ContextMenuVM contextMenuVM)
        {
            _contextMenuVM = contextMenuVM;
        }

        public override void Assembly()
        {
            // The items inherit this DataContext, so their path bindings resolve against the view
            // model.
            var contextMenu = new System.Windows.Controls.ContextMenu { DataContext = _contextMenuVM };
            contextMenu.Items.Add(CreateItem("Log in", "LoginCommand", "IsLoginVisible"));
            contextMenu.Items.Add(CreateItem("Log out", "LogoutCommand", "IsLogoutVisible"));
            // Passing null skips the visibility binding, so Exit is always shown.
            contextMenu.Items.Add(CreateItem("Exit", "ExitCommand", null));
            ViewContainer.RegisterInstance(contextMenu);
        }

        private static MenuItem CreateItem(string header, string commandPath, string visiblePath)
        {
            var item = new MenuItem { Header = header };
            item.SetBinding(MenuItem.CommandProperty, new Binding(commandPath));
            if (visiblePath != null)
            {
                // True shows the item, while false collapses it so it takes no space in the menu.
                item.SetBinding(UIElement.VisibilityProperty, new Binding(visiblePath) { Converter = new BooleanToVisibilityConverter() });
            }
            return item;
        }
    }
}
