/*
 * Holds the state a menu entry exposes to bindings: a display name kept as a WPF dependency
 * property, and visible and enabled flags that raise PropertyChanged. Subclasses call
 * OnPropertyChanged for their own properties and can check names with VerifyPropertyName in debug
 * builds.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;

namespace iBardWpfClient.ViewModels.Items.Menu
{
    public class MenuItemBase : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered without default metadata, so DisplayName starts as null; WPF tells bindings
        /// about changes itself, without PropertyChanged.
        /// </summary>
        public static DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName", typeof(string), typeof(MenuItemBase));
        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }
        /// <summary>
        /// Starts false and raises no PropertyChanged, so bindings don't see later changes.
        /// </summary>
        public bool IsAvailableInUnloggedState
        {
            get { return _isAvailableInUnloggedState; }
            set { _isAvailableInUnloggedState = value; }
        }

        /// <summary>
        /// Entries start visible and disabled; both setters raise PropertyChanged on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        private bool _isVisible = true;
        public bool IsVisible
        {
            get { return _isVisible; }
            set 
            { 
                _isVisible = value; 
                OnPropertyChanged("IsVisible"); 
            }
        }

        private bool _isEnabled = false;
        private bool _isAvailableInUnloggedState;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set 
            { 
                _isEnabled = value; 
                OnPropertyChanged("IsEnabled"); 
            }
        }

        #region INotifyPropertyChanged Members


        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, e);
            }
        }

        #endregion
        private bool _throwOnInvalidPropertyName = true;

        /// <summary>
        /// Calls to this method are removed from builds without DEBUG; in debug builds, a name that
        /// TypeDescriptor can't find throws unless a subclass overrides ThrowOnInvalidPropertyName
        /// to return false.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        protected void VerifyPropertyName(string propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                var msg = "Invalid property name: " + propertyName;

                if (ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        protected virtual bool ThrowOnInvalidPropertyName
        {
            get { return _throwOnInvalidPropertyName; }
            private set { _throwOnInvalidPropertyName = value; }
        }
    }
}
