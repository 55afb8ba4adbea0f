/*
 * Shows the name of the element that exists already and maps its five buttons onto
 * FilesSequenceUserQueryResult values, which are read from Result after the dialog closes.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCoreStructure.HighLevelLogic.GUI;
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Dialogs
{
    /// <summary>
    /// Asks what to do with an element that exists already: overwrite or skip it, or the same for
    /// all the rest, or cancel. Closing the dialog otherwise answers Cancel.
    /// </summary>
    public class FilesOverwriteQueryVM : WindowViewModel
    {
        private string _fileName;
        private ICommand _overwriteCommand;
        private ICommand _overwriteAllCommand;
        private ICommand _skipCommand;
        private ICommand _skipAllCommand;
        /// <summary>
        /// All five commands are created on their first get and cached in these fields; each one
        /// only records its answer and closes the dialog.
        /// </summary>
        private ICommand _cancelCommand;

        public string FileName
        {
            get { return _fileName; }
            set { Set(() => FileName, ref _fileName, value); }
        }

        public FilesSequenceUserQueryResult Result { get; private set; }

        public ICommand OverwriteCommand
        {
            get { return LazyInit(ref _overwriteCommand, () => new RelayCommand(() => Answer(FilesSequenceUserQueryResult.Overwrite))); }
        }

        public ICommand OverwriteAllCommand
        {
            // OverwriteAll and SkipAll differ from Overwrite and Skip only in the value stored;
            // the view model keeps no memory of them between showings.
            get { return LazyInit(ref _overwriteAllCommand, () => new RelayCommand(() => Answer(FilesSequenceUserQueryResult.OverwriteAll))); }
        }

        public ICommand SkipCommand
        {
            get { return LazyInit(ref _skipCommand, () => new RelayCommand(() => Answer(FilesSequenceUserQueryResult.Skip))); }
        }

        public ICommand SkipAllCommand
        {
            get { return LazyInit(ref _skipAllCommand, () => new RelayCommand(() => Answer(FilesSequenceUserQueryResult.SkipAll))); }
        }

        public ICommand CancelCommand
        {
            get { return LazyInit(ref _cancelCommand, () => new RelayCommand(() => Answer(FilesSequenceUserQueryResult.Cancel))); }
        }

        protected override void OnOpen()
        {
            // Reset on each open, so a dialog shown again starts from Cancel rather than from the
            // last choice.
            Result = FilesSequenceUserQueryResult.Cancel;
        }

        private void Answer(FilesSequenceUserQueryResult result)
        {
            // Stored before Close so the value is in place when Closed is raised.
            Result = result;
            Close();
        }
    }
}
