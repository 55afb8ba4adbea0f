/*
 * Menu entry view model holding a target view model name, an optional pre-open model name and a
 * workspace flag. SetExecutiveCommand turns these into a SelectViewCommand. Visibility and open
 * state notify bindings of changes. The tooltips are dependency properties, so the base type must
 * be a dependency object.
 */
using iBardWpfClient.ViewModels.Windows;
using System.Windows.Input;

namespace iBardWpfClient.ViewModels.Items.Menu
{
    public class MenuSubitemVM : MenuItemBase, Themes.ViewModels.Menu.IMenuSubitemVM
    {
        private string _viewModelName;
        private string _preViewModelName;
        private bool _isVisible;
        /// <summary>
        /// Defaults to true. Its value is copied into the command, so it must be set before
        /// SetExecutiveCommand.
        /// </summary>
        private bool _openWorkspace = true;

        /// <summary>
        /// Starts true. The setter raises a notification on every assignment, even when the value
        /// does not change.
        /// </summary>
        private bool isOpened = true;
        public bool IsOpened
        {
            get
            {
                return isOpened;
            }
            set
            {
                isOpened = value;
                this.OnPropertyChanged("IsOpened");
            }
        }

        public bool OpenWorkspace
        {
            get { return _openWorkspace; }
            set { _openWorkspace = value; }
        }

        public MenuSubitemVM()
            :base()
        {
            // Goes through the setter, so a change notification is raised during construction.
            IsVisible = true;
        }

        public System.Windows.Media.Geometry MenuImage { get; set; }
             

        /// <summary>
        /// A plain field without change notification. It is read only when SetExecutiveCommand
        /// builds the command, so later changes do not reach an existing command.
        /// </summary>
        public string ViewModelName
        {
            get
            {
                return _viewModelName;
            }

            set
            {
                _viewModelName = value;
            }
        }

        public string PreOpenModelName
        {
            get
            {
                return _preViewModelName;
            }

            set
            {
                _preViewModelName = value;
            }
        }

        /// <summary>
        /// Replaced on each SetExecutiveCommand call, without raising a change notification.
        /// </summary>
        public ICommand Command { get;
         set; }

        public bool IsVisible
        {
            get { return _isVisible; }

            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Stored through GetValue and SetValue, so it supports binding and styling; the default is
        /// null.
        /// </summary>
        public static System.Windows.DependencyProperty ToolTipProperty =
            System.Windows.DependencyProperty.Register("ToolTip"
            , typeof(string)
            , typeof(MenuSubitemVM)
            , new System.Windows.FrameworkPropertyMetadata((string)null
            , (OnToolTipChanged))
            );

        private static void OnToolTipChanged(System.Windows.DependencyObject d,
               System.Windows.DependencyPropertyChangedEventArgs e)
        {
        }

        public string ToolTip
        {
            get
            {
                return (string)GetValue(ToolTipProperty);
            }
            set
            {
                SetValue(ToolTipProperty, value);
            }
        }
        
        /// <summary>
        /// Derived entries override this to supply a different command type built from the same
        /// arguments.
        /// </summary>
        public virtual void SetExecutiveCommand(MainWindowVM mainWindowVM)
        {
            this.Command = new SelectViewCommand(mainWindowVM, this, ViewModelName,
                PreOpenModelName, OpenWorkspace);
        }

        /// <summary>
        /// A separate text for the disabled state, stored like ToolTip; the default is null.
        /// </summary>
        public static System.Windows.DependencyProperty ToolTipOnDisabledProperty =
            System.Windows.DependencyProperty.Register("ToolTipOnDisabled"
            , typeof(string)
            , typeof(MenuSubitemVM)
            , new System.Windows.FrameworkPropertyMetadata((string)null
            , (OnToolTipOnDisabledChanged))
            );

        private static void OnToolTipOnDisabledChanged(System.Windows.DependencyObject d,
               System.Windows.DependencyPropertyChangedEventArgs e)
        {
        }

        public string ToolTipOnDisabled
        {
            get
            {
                return (string)GetValue(ToolTipOnDisabledProperty);
            }
            set
            {
                SetValue(ToolTipOnDisabledProperty, value);
            }
        }

    }
}
