/*
 * Dialog view model that packs logs through a reporting service and lets the user show the
 * resulting file in Windows Explorer. PrepareLogs must run before the dialog is used, because it
 * stores the pack path and file name that LogPackName and OpenLocalizations read. The injected
 * links service supplies the help URL exposed as EmailAdress.
 */
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using iBardWpfClient.Helpers;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Dialogs
{
    internal class OpenLogsLocalizationsVM : WindowViewModel
    {
        #region Fields

        private string _pathLogPack;
        private string _nameLogPack;
        private ICommand _openLocalizationsCommand;
        private IReportingService _reportingService;
        private LinksService _linksService;

        #endregion

        #region Constructors

        [InjectionMethod]
        public void Inject(LinksService linksService)
        {
            _linksService = linksService;
        }

        #endregion

        #region Properties

        public ICommand OpenLocalizationsCommand
        {
            get
            {
                return this.LazyInit(ref _openLocalizationsCommand,
                                     () => new RelayCommand(OpenLocalizations));
            }
        }

        public string EmailAdress
        {
            get { return _linksService.LinkUrls.HelpURL; }
        }

        public string LogPackName
        {
            get { return _nameLogPack; }
        }


        public void OpenLocalizations()
        {
            // Explorer's /select switch opens the containing folder with the pack file
            // highlighted. The path is wrapped in quotes so any spaces in it stay inside a single
            // argument.
            Process.Start("explorer.exe", @"/select," + "\"" + _pathLogPack + "\"");
        }

        public void PrepareLogs(IReportingService reportingService)
        {
            _reportingService = reportingService;
            _pathLogPack = _reportingService.PrepareLogsPack();
            _nameLogPack = Path.GetFileName(_pathLogPack);
        }
        #endregion

    }
}
