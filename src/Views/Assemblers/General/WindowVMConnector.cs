/*
 * Links window view models to WPF windows: a holder per view model creates its window lazily when
 * the view model raises Opened, and hides or closes it when the view model raises Closed. Holders
 * are stored in one of two sets chosen by Mode, one for connections made during initialization and
 * one for those made after login. ClearAfterLoginData empties only the second set. HolderList and
 * VmToWindowDictionary present both sets as fresh merged copies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using iBardWpfClient.Ex;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.Lifecycle;
using iBardWpfClient.ViewModels.Windows;
using iBardWpfClient.Views.Dialogs;
using iBardWpfClient.Views.Helpers;
using WpfUtil.Helpers;
using iBardWpfClient.Infrastructure.Helpers;
using Utils;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Views.Windows;

namespace iBardWpfClient.Views.Assemblers.General {
    public class WindowVMConnector : IDisposable {

        /// <summary>
        /// Decides which set DoConnect stores a new holder in; within this class only
        /// SetToAfterLoginMode changes it.
        /// </summary>
        ContainerMode _mode;

        /// <summary>
        /// Sets with suffix 0 take holders connected in Initialization mode and suffix 1 those in
        /// AfterLogin mode; dictionary values are the holders, stored as object and cast back when
        /// read.
        /// </summary>
        private readonly Dictionary<WindowViewModel, Object> _vmToWindowDictionary0 = new Dictionary<WindowViewModel, Object>();
        private readonly List<IHolder> _holdersList0 = new List<IHolder>();
        private readonly Dictionary<WindowViewModel, Object> _vmToWindowDictionary1 = new Dictionary<WindowViewModel, Object>();
        private readonly List<IHolder> _holdersList1 = new List<IHolder>();
        bool _disposed;
        internal void CloseWindows() {
            // HolderList is a snapshot, so holders that remove themselves from the connector while
            // closing do not break this loop.
            GUICommons.Invoke(() => {
                foreach (IHolder holder in HolderList) {
                    holder.Close();
                }
            });
        }

        public void ClearAfterLoginData() {
            _holdersList1.Clear();
            _vmToWindowDictionary1.Clear();
        }

        public void SetToAfterLoginMode() {
            Mode = ContainerMode.AfterLogin;
        }

        #region rgion connect
        /// <summary>
        /// Every overload ends in DoConnect; when unloadOnClose is not given it is false, so the
        /// window is hidden on close and reused on the next open.
        /// </summary>
        public void Connect<WindowType>(WindowViewModel viewModel) where WindowType : Window, new() {
            Connect<WindowType>(viewModel, (Action<WindowType>)null);
        }

        public void Connect<WindowType>(WindowViewModel viewModel, Action<WindowType> initAction) where WindowType : Window, new() {
            DoConnect(viewModel, initAction, false);
        }

        public void Connect<WindowType>(WindowViewModel viewModel, Action<WindowType> initAction, bool unloadOnClose) where WindowType : Window, new() {
            DoConnect(viewModel, initAction, unloadOnClose);
        }

        public void Connect<WindowType>(WindowViewModel viewModel, bool unloadOnClose) where WindowType : Window, new() {
            DoConnect<WindowType>(viewModel, null, unloadOnClose);
        }

        public void DoConnect<WindowType>(WindowViewModel viewModel, Action<WindowType> initAction, bool unloadOnClose) where WindowType : Window, new() {
            InternalHolder<WindowType> holder = new InternalHolder<WindowType>(viewModel, initAction, unloadOnClose, this);
            // The holder is injected and subscribed to the view model before it is stored, so any
            // later Opened creates its window.
            ViewContainer.BuildUp(holder);
            holder.AddEvents();
            switch (_mode) {
                case ContainerMode.Initialization:
                    Add(_vmToWindowDictionary0, _holdersList0, viewModel, holder);
                    break;
                case ContainerMode.AfterLogin:
                    Add(_vmToWindowDictionary1, _holdersList1, viewModel, holder);
                    break;
            }
        }

        private void Add<WindowType>(Dictionary<WindowViewModel, Object> vmToWindowDictionary, List<IHolder> holdersList, WindowViewModel viewModel, InternalHolder<WindowType> holder) where WindowType : Window, new() {
            // Connecting the same view model again replaces the earlier holder, which is dropped
            // from the list and disposed, so only the new one stays subscribed.
            holdersList.Add(holder);
            // Only the dictionary of the current mode is checked, so the same view model connected
            // in the other mode keeps its older holder as well.
            if (vmToWindowDictionary.ContainsKey(viewModel)) {
                IHolder earlierHolder = (IHolder)vmToWindowDictionary[viewModel];
                holdersList.Remove(earlierHolder);
                earlierHolder.Dispose();
                vmToWindowDictionary.Remove(viewModel);
            }
            vmToWindowDictionary.Add(viewModel, holder);
        }

        #endregion

        public IDictionary<WindowViewModel, Object> VmToWindowDictionary {
            get {
                // Builds a new dictionary on each read; if one view model had different holders in
                // both sets, ToDictionary would throw ArgumentException on the duplicate key.
                return _vmToWindowDictionary0.Union(_vmToWindowDictionary1).ToDictionary(pair => pair.Key, pair => pair.Value);
            }
        }

        public IList<IHolder> HolderList {
            get {
                // A new list on each read with duplicates removed, so callers can change the
                // connector's own lists while iterating it.
                return _holdersList0.Union(_holdersList1).ToList();
            }
        }

        public Window MainWindow {
            get {
                MainWindowVM mainWindowVm = VMContainer.Resolve<MainWindowVM>();
                object o;
                // Yields null when the main view model was never connected or its window has not
                // been created yet, for example before its first Opened.
                VmToWindowDictionary.TryGetValue(mainWindowVm, out o);
                if (o != null) {
                    // The cast assumes the main view model was connected with MainWindow as its
                    // window type; any other type throws InvalidCastException.
                    InternalHolder<MainWindow> mainWindowHolder = (InternalHolder<MainWindow>)o;
                    return mainWindowHolder.Window;
                }
                return null;
            }
        }


        public ContainerMode Mode{
            get{
                return _mode; 
            }
            private set { 
                _mode=value; 
            }
        }

        public void Dispose() {
            if (_disposed) {
                return;
            }
            // Each view model is removed from both dictionaries and its holder disposed on the GUI
            // thread; a second Dispose call returns early.
            GUICommons.Invoke(() => {
                foreach (IHolder holder in HolderList) {
                    _vmToWindowDictionary0.Remove(holder.ViewModel);
                    _vmToWindowDictionary1.Remove(holder.ViewModel);
                    holder.Dispose();
                }
            });
            _disposed = true;
        }

        /// <summary>
        /// Owns one view model's window; it listens to the view model's Opened and Closed and to
        /// the window's Closing, keeping the view model's state and the window in step.
        /// </summary>
        private class InternalHolder<WindowType> : IHolder, IClosable, IDisposable where WindowType : Window, new() {
            private readonly Action<WindowType> _initAction;
            private WindowType _window;
            private WindowViewModel _viewModel;
            private readonly bool _unloadOnClose;
            /// <summary>
            /// Blocks re-entry between the two close paths: window Closing calls the view model's
            /// Close, whose Closed event would otherwise close the window again, and the reverse.
            /// </summary>
            private bool _viewModelClosing;
            private readonly WindowVMConnector _connector;

            public InternalHolder(WindowViewModel viewModel, Action<WindowType> initAction, bool unloadOnClose, WindowVMConnector connector)
                : this(viewModel, connector) {
                _initAction = initAction;
                _unloadOnClose = unloadOnClose;
            }

            public InternalHolder(WindowViewModel viewModel, WindowVMConnector connector) {
                _viewModel = viewModel;
                _connector = connector;
            }

            public void AddEvents() {
                _viewModel.Opened += Opened;
                _viewModel.Closed += Closed;
                _viewModel.Closed += ClearUnneededViewModels;
            }

            public void Opened(object sender, EventArgs eventArgs) {
                Application.Current.Dispatcher.Invoke((Action)(() => {
                    bool alreadyCreated = true;
                    // On first open the window gets the view model as DataContext, two-way
                    // bindings of WindowState and ShowActivated to view model properties with the
                    // same names, the Closing hook, and then the optional init action; later opens
                    // reuse the hidden window and centre it on the main window.
                    if (_window == null) {
                        _window = new WindowType { DataContext = _viewModel };
                        _window.SetBinding(Window.WindowStateProperty,
                            new Binding(Window.WindowStateProperty.Name) { Mode = BindingMode.TwoWay });
                        _window.SetBinding(Window.ShowActivatedProperty,
                            new Binding(Window.ShowActivatedProperty.Name) { Mode = BindingMode.TwoWay });
                        _window.Closing += _window_Closing;
                        if (_initAction != null) {
                            _initAction(_window);
                        }
                        alreadyCreated = false;
                    } else {
                        WindowExt.CenterChild(_connector.MainWindow, _window);
                    }
                    if (_viewModel.ShowAsDialog) {
                        // ShowDialog blocks until the window closes; if setting the owner or
                        // showing fails, the error is logged and the window is hidden first,
                        // because ShowDialog throws on a window that is already visible.
                        try {
                            _window.Owner = _connector.MainWindow;
                            _window.ShowDialog();
                        } catch (Exception ex) {
                            Logger.WriteException(ex);
                            _window.Hide();
                            _window.ShowDialog();
                        }
                    } else {
                        // Only a reused, non-modal window is refreshed by raising a property
                        // change for every property when RebindOnOpen is set.
                        if (alreadyCreated && _viewModel.RebindOnOpen) {
                            _viewModel.RaisePropertyChangeForEach();
                        }
                        GUICommons.ShowAndActivate(_window);
                    }
                }));
            }

            private void _window_Closing(object sender, CancelEventArgs e) {
                // Trace with unloadOnClose false: the user closes the window, the close is
                // cancelled, the flag is set and the view model is closed, and its Closed event
                // then hides the window. With true, _window is cleared so Closed returns early and
                // the next Opened builds a new window.
                if (!_unloadOnClose) {
                    e.Cancel = true;
                } else {
                    _window = null;
                }
                if (!_viewModelClosing) {
                    _viewModelClosing = true;
                    _viewModel.Close();
                    _viewModelClosing = false;
                }
            }

            public void Closed(object sender, EventArgs eventArgs) {
                GUICommons.Invoke(() => {
                    if (_window == null) {
                        return;
                    }
                    // A close started by the view model sets the flag so that _window_Closing does
                    // not call back into the view model's Close.
                    if (_unloadOnClose) {
                        if (!_viewModelClosing) {
                            _viewModelClosing = true;
                            _window.Close();
                            _viewModelClosing = false;
                            _window = null;
                        }
                    } else {
                        _window.Hide();
                    }
                });
            }

            private void ClearUnneededViewModels(object sender, EventArgs e) {
                // Closed instances of MultipleVM view models that unload on close are removed from
                // both sets and disposed, so per-instance holders do not pile up; this handler was
                // subscribed after Closed and so runs after it.
                if (_unloadOnClose && Attribute.IsDefined(_viewModel.GetType(), typeof(MultipleVMAttribute), true)) {
                    _connector._holdersList0.Remove(this);
                    _connector._holdersList1.Remove(this);
                    _connector._vmToWindowDictionary0.Remove(_viewModel);
                    _connector._vmToWindowDictionary1.Remove(_viewModel);
                    Dispose();
                }
            }

            public Window Window {
                get {
                    return _window;
                }
            }

            public WindowViewModel ViewModel {
                get {
                    return _viewModel;
                }
            }

            public void Dispose() {
                if (_window != null) {
                    // Closing is unhooked first, so this close is neither cancelled nor passed
                    // back to the view model.
                    _window.Closing -= _window_Closing;
                    _window.Close();
                    _window = null;
                }
                if (_viewModel != null) {
                    _viewModel.Opened -= Opened;
                    _viewModel.Closed -= Closed;
                    _viewModel.Closed -= ClearUnneededViewModels;
                    _viewModel = null;
                }
            }

            public void Close() {
                if (_window != null) {
                    // Goes through _window_Closing, so for a holder that does not unload on close,
                    // this turns into a hide carried out via the view model.
                    _window.Close();
                }
            }
        }
    }
}
