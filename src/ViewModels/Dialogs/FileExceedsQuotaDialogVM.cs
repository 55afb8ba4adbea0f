/*
 * Shows FileName and maps the three buttons to IgnoreRetryCancelResult values, which the caller
 * reads from Result once the dialog is closed.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCoreStructure.HighLevelLogic.GUI;
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Dialogs
{
    /// <summary>
    /// Tells that a file does not fit in the account's space and asks whether to skip it, try
    /// again or cancel. Closing the dialog otherwise answers Cancel.
    /// </summary>
    public class FileExceedsQuotaDialogVM : WindowViewModel
    {
        private string _fileName;
        private ICommand _ignoreCommand;
        private ICommand _retryCommand;
        /// <summary>
        /// Each command is created on its first get and kept for the life of the view model.
        /// </summary>
        private ICommand _cancelCommand;

        public string FileName
        {
            get { return _fileName; }
            set { Set(() => FileName, ref _fileName, value); }
        }

        public IgnoreRetryCancelResult Result { get; private set; }

        public ICommand IgnoreCommand
        {
            get { return LazyInit(ref _ignoreCommand, () => new RelayCommand(() => Answer(IgnoreRetryCancelResult.Ignore))); }
        }

        public ICommand RetryCommand
        {
            get { return LazyInit(ref _retryCommand, () => new RelayCommand(() => Answer(IgnoreRetryCancelResult.Retry))); }
        }

        public ICommand CancelCommand
        {
            get { return LazyInit(ref _cancelCommand, () => new RelayCommand(() => Answer(IgnoreRetryCancelResult.Cancel))); }
        }

        protected override void OnOpen()
        {
            // Each open starts from Cancel again, so a reused dialog does not report the previous
            // file's answer.
            Result = IgnoreRetryCancelResult.Cancel;
        }

        private void Answer(IgnoreRetryCancelResult result)
        {
            // The answer is stored before Close raises Closed, so whoever waits on the close reads
            // it.
            Result = result;
            Close();
        }
    }
}
