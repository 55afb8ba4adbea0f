using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Helpers;
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Dialogs
{
    /// <summary>
    /// A notice with a link to a web page; following the link opens the browser and closes the
    /// notice.
    /// </summary>
    public class ModalWithWWWRedirectionVM : WindowViewModel
    {
        private string _redirectionUrl;
        private ICommand _redirectCommand;
        private ICommand _closeCommand;

        public string RedirectionUrl
        {
            get { return _redirectionUrl; }
            private set { Set(() => RedirectionUrl, ref _redirectionUrl, value); }
        }

        public ICommand RedirectCommand
        {
            get
            {
                return LazyInit(ref _redirectCommand, () => new RelayCommand(() =>
                {
                    ProcessHelper.OpenBrowser(RedirectionUrl);
                    Close();
                }));
            }
        }

        public ICommand CloseCommand
        {
            get { return LazyInit(ref _closeCommand, () => new RelayCommand(Close)); }
        }

        /// <summary>
        /// The login was refused until the account's regulations are accepted on the page at
        /// redirectionUrl.
        /// </summary>
        public void PrepareMissingArsRegulationsDialog(string redirectionUrl)
        {
            RedirectionUrl = redirectionUrl;
        }
    }
}
