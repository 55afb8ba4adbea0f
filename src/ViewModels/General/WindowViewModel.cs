using System;
using System.Threading;
using System.Windows.Threading;

namespace iBardWpfClient.ViewModels.General
{
    /// <summary>
    /// View model of a window or dialog. WindowVMConnector shows the window on Opened and hides it
    /// on Closed; OpenDialog shows it modally and returns when it is closed.
    /// </summary>
    public class WindowViewModel : BaseViewModel
    {
        // A System.Windows.WindowState, kept as object so that the class names no WPF type in its
        // fields and properties: it loads, and the container can build it up, where WPF is missing.
        private object _windowState;
        private bool _showActivated = true;
        private bool? _dialogResult;
        private bool _isBusy;

        public WindowViewModel()
        {
            RebindOnOpen = true;
        }

        /// <summary>
        /// Set during OnFirstOpen or OnOpen to stop this open; the next open shows the window
        /// again, and so does any open after Close.
        /// </summary>
        protected bool CancelOpen { get; set; }

        /// <summary>
        /// Whether a window that is shown again reads every property anew.
        /// </summary>
        public bool RebindOnOpen { get; protected set; }

        public bool ShowAsDialog { get; private set; }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set { Set(() => DialogResult, ref _dialogResult, value); }
        }

        public object WindowState
        {
            get { return _windowState ?? NormalWindowState(); }
            set
            {
                if (!Equals(_windowState, value))
                {
                    _windowState = value;
                    RaisePropertyChanged("WindowState");
                }
            }
        }

        public bool ShowActivated
        {
            get { return _showActivated; }
            set { Set(() => ShowActivated, ref _showActivated, value); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(() => IsBusy, ref _isBusy, value); }
        }

        private static object NormalWindowState()
        {
            return System.Windows.WindowState.Normal;
        }

        public override void Open()
        {
            ShowAsDialog = false;
            base.Open();
        }

        /// <summary>
        /// Shows the window modally; returns once it is closed, with DialogResult set.
        /// </summary>
        public void OpenDialog()
        {
            DialogResult = null;
            ShowAsDialog = true;
            base.Open();
        }

        /// <summary>
        /// Runs the open action on the dispatcher's thread and blocks the calling thread until the
        /// view model is closed.
        /// </summary>
        public void OpenAndWaitForClose(Action openAction, Dispatcher dispatcher)
        {
            using (var closed = new ManualResetEvent(false))
            {
                EventHandler onClosed = (sender, args) => closed.Set();
                Closed += onClosed;
                try
                {
                    dispatcher.BeginInvoke(openAction);
                    closed.WaitOne();
                }
                finally
                {
                    Closed -= onClosed;
                }
            }
        }

        protected override bool IsOpenCancelled()
        {
            bool cancelled = CancelOpen;
            CancelOpen = false;
            return cancelled;
        }

        public override void Close()
        {
            CancelOpen = false;
            base.Close();
        }

        protected void PerformBackgroundBusyOperation(Action operation, Action callback = null)
        {
            IsBusy = true;
            PerformBackgroundOperation(operation, () =>
            {
                IsBusy = false;
                if (callback != null)
                {
                    callback();
                }
            });
        }
    }
}
