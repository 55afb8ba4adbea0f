/*
 * Creates the three page view models and hands each the same DBBackupViewModelsBridge, built
 * around the connection view model, so the databases and schedule pages read the server and
 * credentials currently entered there. AsList returns them in the order connection, databases,
 * schedule.
 */
using System.Collections.Generic;
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Wizards.DBBackup
{
    public class DBBackupVMsContainer
    {
        public DBBackupConnectionVM ConnectionVM { get; private set; }
        public DBBackupDatabasesVM DatabasesVm { get; private set; }
        public DBBackupScheduleVM ScheduleVm { get; private set; }

        public DBBackupVMsContainer()
        {
            CreateBrandNewViewModels();
        }

        private void CreateBrandNewViewModels()
        {
            ConnectionVM = new DBBackupConnectionVM();
            DatabasesVm = new DBBackupDatabasesVM();
            ScheduleVm = new DBBackupScheduleVM();


            var bridge = new DBBackupViewModelsBridge(ConnectionVM);
            ConnectionVM.VMBridge = bridge;
            DatabasesVm.VMBridge = bridge;
            ScheduleVm.VMBridge = bridge;
        }

        public List<BaseViewModel> AsList()
        {
            return new List<BaseViewModel> { ConnectionVM, DatabasesVm, ScheduleVm };
        }
    }
}
