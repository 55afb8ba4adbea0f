/*
 * Shows the program named in ApplicationName and turns each button into a Result value, which the
 * caller reads after the dialog closes.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCoreStructure.HighLevelLogic.GUI;
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Dialogs
{
    /// <summary>
    /// Asks whether another program may use the client's API: not at all, this once, or always.
    /// Closing the dialog otherwise leaves it untrusted.
    /// </summary>
    public class AnotherProcessUseAPIVM : WindowViewModel
    {
        private string _applicationName;
        private ICommand _denyCommand;
        private ICommand _trustOnceCommand;
        /// <summary>
        /// Each command is made on first use and reused after that, so bindings always get the same
        /// instance.
        /// </summary>
        private ICommand _trustCommand;

        public string ApplicationName
        {
            get { return _applicationName; }
            set { Set(() => ApplicationName, ref _applicationName, value); }
        }

        public ApplicationTrustLevel Result { get; private set; }

        public ICommand DenyCommand
        {
            get { return LazyInit(ref _denyCommand, () => new RelayCommand(() => Answer(ApplicationTrustLevel.Untrusted))); }
        }

        public ICommand TrustOnceCommand
        {
            get { return LazyInit(ref _trustOnceCommand, () => new RelayCommand(() => Answer(ApplicationTrustLevel.TrustedOnce))); }
        }

        public ICommand TrustCommand
        {
            get { return LazyInit(ref _trustCommand, () => new RelayCommand(() => Answer(ApplicationTrustLevel.Trusted))); }
        }

        protected override void OnOpen()
        {
            // Reset on every open, so an answer from an earlier showing never carries over.
            Result = ApplicationTrustLevel.Untrusted;
        }

        private void Answer(ApplicationTrustLevel result)
        {
            // Set before Close so that Closed handlers and the caller of OpenDialog already see
            // the answer.
            Result = result;
            Close();
        }
    }
}
