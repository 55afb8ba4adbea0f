/*
 * Help tab model. It exposes the help and FAQ addresses from LinksService and hosts the log
 * reporting and new-version panels, opening and closing them together with itself. Its
 * dependencies arrive through the Unity injection method, which must run before OnOpen.
 */
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using Unity;
using iBardWpfClient.ViewModels.Items;
using System.Windows.Controls;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.ViewModels.Helpers;

namespace iBardWpfClient.ViewModels.Workspaces
{
    internal class HelpVM : BaseViewModel
    {
        #region Fields

        private LinksService _linksService;
        private NewVersionPanelVM _versionPanelVM;

        #endregion Fields

        #region MVVM

        #region Properties

        public ReportingLogFilesVM ReportLogFilesVM
        {
            get;
            private set;
        }

        public NewVersionPanelVM NewVersionPanelVM
        {
            get
            {
                return _versionPanelVM;
            }
            set
            {
                // OnOpen and OnClose act on whichever panel this holds at that moment.
                Set(() => NewVersionPanelVM, ref _versionPanelVM, value);
            }
        }

        public string HelpEmailLink
        {
            get
            {
                // Prefixes the mailto: scheme, so a hyperlink bound to it opens a new message to
                // the help address.
                return string.Format("mailto:{0}", _linksService.LinkUrls.HelpURL);
            }
        }

        public string HelpEmail
        {
            get
            {
                return _linksService.LinkUrls.HelpURL;
            }
        }

        public string FaqEmail
        {
            get
            {
                return _linksService.LinkUrls.FAQURL;
            }
        }

        #endregion Properties

        #endregion MVVM

        #region Logic

        protected override void OnOpen()
        {
            ReportLogFilesVM.Open();
            _versionPanelVM.Open();
            // The panel is opened before it registers and closed before it unregisters, and the
            // children start and stop before the base calls.
            _versionPanelVM.Register();
            base.OnOpen();
        }

        protected override void OnClose()
        {
            ReportLogFilesVM.Close();
            _versionPanelVM.Close();
            _versionPanelVM.UnRegister();
            base.OnClose();
        }

        #endregion Logic

        #region Injection

        [InjectionMethod]
        public void Inject(ReportingLogFilesVM logs, LinksService linksService, NewVersionPanelVM versionVM)
        {
            // The log view model has a private setter, so this is the only place in the class that
            // assigns it.
            this.ReportLogFilesVM = logs;
            _linksService = linksService;
            _versionPanelVM = versionVM;
        }

        #endregion Injection
    }
}
