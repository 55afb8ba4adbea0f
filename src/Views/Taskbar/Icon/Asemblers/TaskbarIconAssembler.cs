/*
 * Builds the tray icon from a shared resource dictionary and wires it to its view model, popup,
 * animation and context menu. Unity injects the view model through Inject, and Assembly needs it
 * because it binds and opens that view model. Assembly runs the context menu assembler, then binds
 * the icon and its popup to the view model. It then creates the animation controller and
 * IconConnector, maps each icon view model to its icon, opens the view model and finally attaches
 * the context menu resolved from the container.
 */
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Taskbar.Icon;
using iBardWpfClient.Views.Assemblers.General;
using iBardWpfClient.Views.Taskbar.ContextMenu;
using Unity;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Resources;
using H.NotifyIcon;
using Microsoft.CSharp.RuntimeBinder;
using ContextMenu = System.Windows.Controls.ContextMenu;

namespace iBardWpfClient.Views.Taskbar.Icon.Asemblers
{
    public class TaskbarIconAssembler : BaseAssembler
    {
        #region Members

        private TaskbarIconVM _taskbarIconVM;
        private TaskbarIcon _taskbarIcon;
        private UIElement _taskbarPopup;
        private AnimationController _animationController;
        private IconConnector _iconConnector;
        private System.Windows.Controls.ContextMenu _contextMenu;
        
        #endregion

        #region Contructor

        /// <summary>
        /// One dictionary instance is shared by every assembler of this type, so each Assembly call
        /// takes the TaskbarIcon resource from the same dictionary.
        /// </summary>
        static TaskbarIconAssembler()
        {
            _taskbarIconDictionary = new TaskbarIconDictionary();
        }
        
        #endregion

        #region Overriden Methods

        public override void Assembly()
        {
           
            //context menu
            ViewContainer.SimpleRegisterAndRunAssembler<ContextMenuAssembler>();



            // The cast throws if the resource under this key is not a TaskbarIcon.
            _taskbarIcon = (TaskbarIcon)_taskbarIconDictionary["TaskbarIcon"];
            ViewContainer.RegisterInstance(_taskbarIcon);
            _taskbarIcon.DataContext = _taskbarIconVM;
            // The icon lives in a resource dictionary, outside any visual tree, so it is created
            // here rather than on load.
            _taskbarIcon.ForceCreate(false);

            _taskbarPopup = _taskbarIcon.TrayPopup;
            Popup popup = _taskbarPopup as Popup;

            // The Closed event and DataContext set below need the tray popup to be a Popup, so
            // anything else stops assembly here.
            if (popup == null)
                throw new Exception("Error while creating popup");

            _taskbarIcon.PreviewTrayPopupOpen += (o, e) =>
            {
            };

            // The popup's DataContext is set again each time the tray popup opens.
            _taskbarIcon.TrayPopupOpen += delegate
            {
                popup.DataContext = _taskbarIconVM;
            };
            
            popup.Closed += delegate
            {
                if(popup == null)
                {
                    throw new ArgumentNullException(@"_taskbarIconVM");
                }

                _taskbarIconVM.PopupClosed();
            };

            _animationController = new TaskbarIconAnimationController(_taskbarIcon);
            // The connector is handed both the controller and the tray icon, and is registered so
            // other views can resolve it.
            _iconConnector = new IconConnector(_animationController, _taskbarIcon);

            ViewContainer.RegisterInstance(_iconConnector);

            // Needs _iconConnector set above, since the IconConnector property used inside returns
            // that field.
            ConnectIconVMsWithIcons();
            
            _taskbarIconVM.Open();

            _contextMenu = ViewContainer.Instance.Resolve<System.Windows.Controls.ContextMenu>();

            _taskbarIcon.ContextMenu = _contextMenu;
        }

        private void ConnectIconVMsWithIcons()
        {
            IconConnector.Connect(IconVMsStorage.DisabledIconVM, IconsStorage.DisabledIcon);
            IconConnector.Connect(IconVMsStorage.LogingInProgressIconVM, IconsStorage.LogingInProgressIcon);
            IconConnector.Connect(IconVMsStorage.MainIconVM, IconsStorage.MainIcon);
        }


        void TaskbarIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reads the view model from the DataContext that Assembly set on the icon, and runs
            // its left-click command with no parameter.
            TaskbarIcon icon = (TaskbarIcon)sender;
            TaskbarIconVM taskbarIconVM = (TaskbarIconVM)icon.DataContext;
            ICommand onLeftClick = taskbarIconVM.OnLeftClickCommand;

            onLeftClick.Execute(null);
        }

        #endregion



        [InjectionMethod]
        public void Inject(TaskbarIconVM taskbarIconVM)
        {
            _taskbarIconVM = taskbarIconVM;
        }

        #region Private Attributes
        private static readonly TaskbarIconDictionary _taskbarIconDictionary;
        #endregion

        #region Properties

        /// <summary>
        /// Null until Assembly has run.
        /// </summary>
        public IconConnector IconConnector
        {
            get { return _iconConnector; }
        }


        #endregion
    }
}
