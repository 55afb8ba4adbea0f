using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using GalaSoft.MvvmLight;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Views.Helpers;
using Unity;
using Utils;
using WpfUtil.LongBindingCache;

namespace iBardWpfClient.ViewModels.General
{
    /// <summary>
    /// Base of the client's view models: the open and close cycle with its hooks, background
    /// operations, and validation rules whose messages are kept in ErrorCollection.
    /// </summary>
    public class BaseViewModel : ViewModelBase, IDataErrorInfo
    {
        private readonly Dictionary<string, Func<bool, string>> _validationRules = new Dictionary<string, Func<bool, string>>();
        private readonly HashSet<string> _validatedOnce = new HashSet<string>();
        private readonly ErrorCollection _errorCollection = new ErrorCollection();
        private bool _validationInitialized;
        private bool _firstOpenDone;
        private bool _isOpened;
        private bool _isVisible;
        private bool _errorVisibility;
        private int _pendingOperations;

        public BaseViewModel()
        {
            LongBindingSet = new LongBindingSet(name => RaisePropertyChanged(name));
            LongBindingSet.AllDataLoaded += (sender, args) => RaiseEvent(AllDataLoaded);
        }

        public event EventHandler Opened;
        public event EventHandler Closed;
        public event EventHandler Validated;

        /// <summary>
        /// Raised once the view model is open and no background operation started by it is
        /// still running.
        /// </summary>
        public event EventHandler AllDataLoaded;

        public bool IsOpened
        {
            get { return _isOpened; }
            private set { Set(() => IsOpened, ref _isOpened, value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { Set(() => IsVisible, ref _isVisible, value); }
        }

        public bool ErrorVisibility
        {
            get { return _errorVisibility; }
            set { Set(() => ErrorVisibility, ref _errorVisibility, value); }
        }

        /// <summary>
        /// Values of this view model that load in the background; AllDataLoaded is raised again
        /// when they are loaded.
        /// </summary>
        protected LongBindingSet LongBindingSet { get; private set; }

        public ErrorCollection ErrorCollection
        {
            get { return _errorCollection; }
        }

        public bool HasError
        {
            get { return _errorCollection.HasError; }
        }

        #region Open and close

        public virtual void Open()
        {
            if (!_firstOpenDone)
            {
                _firstOpenDone = true;
                OnFirstOpen();
            }
            OnOpen();
            if (IsOpenCancelled())
            {
                return;
            }
            IsOpened = true;
            RaiseEvent(Opened);
            OnOpened();
            if (Interlocked.CompareExchange(ref _pendingOperations, 0, 0) == 0)
            {
                RaiseEvent(AllDataLoaded);
            }
        }

        public virtual void Close()
        {
            OnClose();
            IsOpened = false;
            RaiseEvent(Closed);
        }

        /// <summary>
        /// Asked after OnOpen; a true answer stops the open before Opened is raised.
        /// </summary>
        protected virtual bool IsOpenCancelled()
        {
            return false;
        }

        protected virtual void OnFirstOpen()
        {
        }

        protected virtual void OnOpen()
        {
        }

        protected virtual void OnOpened()
        {
        }

        protected virtual void OnClose()
        {
        }

        #endregion

        #region Registration

        /// <summary>
        /// Called by VMContainer once the view model is registered.
        /// </summary>
        public void RaiseRegister()
        {
            OnRegister();
        }

        protected virtual void OnRegister()
        {
        }

        /// <summary>
        /// Creates a view model of the given type and lets the container inject it. A null type
        /// gives null unless throwWhenTypeIsNull is set.
        /// </summary>
        public static BaseViewModel InstantiateAndBuildVMByType(Type type, bool throwWhenTypeIsNull = true)
        {
            if (type == null)
            {
                if (throwWhenTypeIsNull)
                {
                    throw new ArgumentNullException("type");
                }
                return null;
            }
            var viewModel = (BaseViewModel)Activator.CreateInstance(type, true);
            VMContainer.Instance.BuildUp(type, viewModel);
            return viewModel;
        }

        #endregion

        #region Helpers

        protected T LazyInit<T>(ref T field, Func<T> factory) where T : class
        {
            return field ?? (field = factory());
        }

        /// <summary>
        /// Raises PropertyChanged for every public property, so bindings read all values again.
        /// </summary>
        public void RaisePropertyChangeForEach()
        {
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.GetIndexParameters().Length == 0))
            {
                RaisePropertyChanged(property.Name);
            }
        }

        /// <summary>
        /// Runs the operation on a pool thread, then the callback through the dispatcher.
        /// AllDataLoaded waits for every operation started before it is raised.
        /// </summary>
        protected void PerformBackgroundOperation(Action operation, Action callback = null)
        {
            Interlocked.Increment(ref _pendingOperations);
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    operation();
                    if (callback != null)
                    {
                        DispatcherExt.Invoke(callback);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteException(ex);
                }
                finally
                {
                    if (Interlocked.Decrement(ref _pendingOperations) == 0 && IsOpened)
                    {
                        RaiseEvent(AllDataLoaded);
                    }
                }
            });
        }

        private void RaiseEvent(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Validation

        protected virtual void InitValidation()
        {
        }

        protected void AddValidationGroup(string group)
        {
            _errorCollection.AddGroup(group);
        }

        protected void AddValidationRule(string propertyName, Func<string> rule)
        {
            AddValidationRule(null, propertyName, first => rule());
        }

        protected void AddValidationRule(string group, string propertyName, Func<string> rule)
        {
            AddValidationRule(group, propertyName, first => rule());
        }

        /// <summary>
        /// The rule is told whether this is the first time its property is checked.
        /// </summary>
        protected void AddValidationRule(string group, string propertyName, Func<bool, string> rule)
        {
            _validationRules[propertyName] = rule;
            if (group != null)
            {
                _errorCollection.AddToGroup(group, propertyName);
            }
        }

        /// <summary>
        /// Checks every rule, keeps the messages in ErrorCollection and raises Validated.
        /// </summary>
        public bool Validate()
        {
            EnsureValidationInitialized();
            foreach (string propertyName in _validationRules.Keys.ToList())
            {
                CheckRule(propertyName);
            }
            RaisePropertyChanged(() => HasError);
            OnValidated();
            return !HasError;
        }

        protected void OnValidated(EventArgs args = null)
        {
            var handler = Validated;
            if (handler != null)
            {
                handler(this, args ?? EventArgs.Empty);
            }
        }

        public virtual string this[string columnName]
        {
            get
            {
                EnsureValidationInitialized();
                string message = CheckRule(columnName);
                OnValidated();
                return message;
            }
        }

        public string Error
        {
            get { return _errorCollection.HasError ? _errorCollection.FirstError : null; }
        }

        private string CheckRule(string propertyName)
        {
            Func<bool, string> rule;
            if (!_validationRules.TryGetValue(propertyName, out rule))
            {
                return null;
            }
            string message = rule(_validatedOnce.Add(propertyName));
            if (string.IsNullOrEmpty(message))
            {
                _errorCollection.RemoveError(propertyName);
            }
            else
            {
                _errorCollection.AddError(propertyName, message);
            }
            return message;
        }

        private void EnsureValidationInitialized()
        {
            if (!_validationInitialized)
            {
                _validationInitialized = true;
                InitValidation();
            }
        }

        #endregion
    }
}
