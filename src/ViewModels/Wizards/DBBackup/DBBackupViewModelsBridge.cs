using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using iBardWpfClient.Infrastructure;
using ServiceClientCommon;

namespace iBardWpfClient.ViewModels.Wizards.DBBackup
{
    /// <summary>
    /// Shared by the three wizard pages so the database and schedule pages read the server,
    /// credentials and backup feature from the connection page.
    /// </summary>
    public class DBBackupViewModelsBridge
    {

        public DBBackupViewModelsBridge(DBBackupConnectionVM cvm)
        {
            _connectionVM = cvm;
            // Resolved once when the bridge is created; every page then uses this same feature
            // instance.
            _sqlServerBackupFeature = ModelContainer.Resolve<IServiceFacade>().SQLServerBackup;
        }

        /// <summary>
        /// Name of the server selected in ConnectionVm
        /// </summary>
        public string SelectedSQLServer
        {
            // Read live from the connection page on each access, so later edits there are seen
            // without any copying.
            get { return _connectionVM.SelectedServer; }
        }

        /// <summary>
        /// Login of the server selected in ConnectionVM
        /// </summary>
        public string ServerLogin
        {
            get { return _connectionVM.Login; }
        }

        /// <summary>
        /// Password of the server selected in ConnectionVM
        /// </summary>
        public string ServerPassword
        {
            get { return _connectionVM.Password; }
        }
        /// <summary>
        /// Authentication type of the selected server
        /// </summary>
        public AuthenticationType AuthenticationType
        {
            get { return _connectionVM.AuthenticationType; }
        }

        public ISQLServerBackupFeature SQLBackupFeature
        {
            get { return _sqlServerBackupFeature; }
        }

        private readonly DBBackupConnectionVM _connectionVM;
        private readonly ISQLServerBackupFeature _sqlServerBackupFeature;

    }
}
