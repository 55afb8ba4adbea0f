using System;
using System.Threading;
using GalaSoft.MvvmLight;
using iBardWpfClient.Views.Helpers;
using Utils;
using WpfUtil.Interactiviti;

namespace iBardWpfClient.ViewModels.Helpers
{
    /// <summary>
    /// Runs a command on a pool thread so the view stays responsive. Command can execute while
    /// CanExecute is true and no earlier run is still going.
    /// </summary>
    public class BackgroundCommandVM : ObservableObject
    {
        private readonly DelegateCommand<object> _command;
        private bool _canExecute = true;
        private bool _isRunning;

        public BackgroundCommandVM(DelegateCommand<object> command)
        {
            _command = command;
            Command = new DelegateCommand<object>(Execute);
        }

        /// <summary>
        /// The command for the view to bind.
        /// </summary>
        public DelegateCommand<object> Command { get; private set; }

        public bool CanExecute
        {
            get { return _canExecute; }
            set
            {
                Set(() => CanExecute, ref _canExecute, value);
                UpdateCommand();
            }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            private set
            {
                Set(() => IsRunning, ref _isRunning, value);
                UpdateCommand();
            }
        }

        private void Execute(object parameter)
        {
            IsRunning = true;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    _command.Execute(parameter);
                }
                catch (Exception ex)
                {
                    Logger.WriteException(ex);
                }
                finally
                {
                    IsRunning = false;
                }
            });
        }

        /// <summary>
        /// The enabled state is changed on the GUI thread, whichever thread set the value.
        /// </summary>
        private void UpdateCommand()
        {
            bool canExecute = _canExecute && !_isRunning;
            DispatcherExt.Invoke(() => Command.CanExecuteProp = canExecute);
        }
    }
}
