/*
 * Holds the six settings page view models and ties their lifetime to this workspace. Unity
 * supplies all six pages in a single method-injection call. Each page is exposed through a
 * property whose private setter goes through Set. OnOpen and OnClose forward to every page in the
 * same fixed order, starting with general settings. Inject must have run before the workspace
 * opens, because the forwarding calls use the properties without a null check.
 */
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Workspaces.Settings;
using Unity;

namespace iBardWpfClient.ViewModels.Workspaces
{
    /// <summary>
    /// Workspace for the settings view; which settings to show arrives through Tag, set by
    /// SelectSettingsViewCommand before the workspace is switched in.
    /// Groups the six settings pages; opening or closing this workspace opens or closes every page
    /// with it.
    /// </summary>
    internal class SettingsVM : BaseViewModel
    {
        /// <summary>
        /// Unity calls this after construction because of the InjectionMethod attribute. Each
        /// assignment goes through a property setter rather than straight to the field.
        /// </summary>
        [InjectionMethod]
        public void Inject(ConnectionSettingsVM connectionSettingsVM, BackupSettingsVM backupSettingsVM,
            NotificationsSettingsVM notificationsSettingsVM, GeneralSettingsVM generalSettingsVM,
            ProxySettingsVM proxySettingsVM, SecuritySettingsVM securitySettingsVM)
        {
            ConnectionSettings = connectionSettingsVM;
            BackupSettings = backupSettingsVM;
            NotificationsSettings = notificationsSettingsVM;
            GeneralSettings = generalSettingsVM;
            ProxySettings = proxySettingsVM;
            SecuritySettings = securitySettingsVM;
        }

        /// <summary>
        /// The lambda passed to Set names the property being changed, so it must match the property
        /// it sits in.
        /// </summary>
        public ConnectionSettingsVM ConnectionSettings { get { return _connectionSettingsVM; } private set => Set(() => ConnectionSettings, ref _connectionSettingsVM, value); }
        public BackupSettingsVM BackupSettings { get { return _backupSettingsVM; } private set => Set(() => BackupSettings, ref _backupSettingsVM, value); }
        public NotificationsSettingsVM NotificationsSettings { get { return _notificationsSettings; } private set => Set(() => NotificationsSettings, ref _notificationsSettings, value); }
        public GeneralSettingsVM GeneralSettings { get { return _generalSettingsVM; } private set => Set(() => GeneralSettings, ref _generalSettingsVM, value); }
        public SecuritySettingsVM SecuritySettings { get { return _securitySettingsVM; } private set => Set(() => SecuritySettings, ref _securitySettingsVM, value); }
        public ProxySettingsVM ProxySettings { get { return _proxySettingsVM; } private set => Set(() => ProxySettings, ref _proxySettingsVM, value); }

        /// <summary>
        /// The value goes through Set like the page properties, so the view can respond when a
        /// different settings selection is passed in.
        /// </summary>
        public string Tag
        {
            get => _tag;
            set => Set(() => Tag, ref _tag, value);
        }

        /// <summary>
        /// Opening this workspace opens general settings first and security settings last.
        /// </summary>
        protected override void OnOpen()
        {
            GeneralSettings.Open();
            ConnectionSettings.Open();
            BackupSettings.Open();
            NotificationsSettings.Open();
            ProxySettings.Open();
            SecuritySettings.Open();
        }

        protected override void OnClose()
        {
            // Pages close in the same order they opened, not in reverse.
            GeneralSettings.Close();
            ConnectionSettings.Close();
            BackupSettings.Close();
            NotificationsSettings.Close();
            ProxySettings.Close();
            SecuritySettings.Close();
        }

        private string _tag;
        private ConnectionSettingsVM _connectionSettingsVM;
        private BackupSettingsVM _backupSettingsVM;
        private NotificationsSettingsVM _notificationsSettings;
        private GeneralSettingsVM _generalSettingsVM;
        private SecuritySettingsVM _securitySettingsVM;
        private ProxySettingsVM _proxySettingsVM;
    }
}
