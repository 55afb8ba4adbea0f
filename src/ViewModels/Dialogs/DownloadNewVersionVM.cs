using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items;
using Unity;

namespace iBardWpfClient.ViewModels.Dialogs
{
    /// <summary>
    /// Dialog shown when the service refuses this client as expired: it hosts the new-version
    /// panel, which checks for the new version, downloads it and starts its installation.
    /// </summary>
    internal class DownloadNewVersionVM : WindowViewModel
    {
        [InjectionMethod]
        public void Inject(NewVersionPanelVM newVersionPanelVM)
        {
            NewVersionPanelVM = newVersionPanelVM;
        }

        public NewVersionPanelVM NewVersionPanelVM { get; private set; }

        /// <summary>
        /// The panel is open, and listens to the updater, only while the dialog is open.
        /// </summary>
        protected override void OnOpen()
        {
            base.OnOpen();
            NewVersionPanelVM.Open();
        }

        protected override void OnClose()
        {
            NewVersionPanelVM.Close();
            base.OnClose();
        }
    }
}
