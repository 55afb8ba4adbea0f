/*
 * Removes backup tasks by type: a database backup task is handed to SqlBackupFeature for removal,
 * while synchronization roots and database server tasks are accepted with no action here.
 */
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.HighLevelLogic;
using ServiceClientCommon;
using Utils;

namespace iBardWpfClient.Common.Visitors
{
    public class RemoveTaskVisitor : BackupTaskVisitor
    {
        /// <summary>
        /// Injected through setters only; SqlBackupFeature must be set before a database backup
        /// task is visited.
        /// </summary>
        public ISQLServerBackupFeature SqlBackupFeature { private get; set; }
        public IUserActionsFacade UserActionsFacade { private get; set; }
        public IServiceFacade ServiceFacade { private get; set; }

        public bool Visit(IDatabaseBackupTask task)
        {
            SqlBackupFeature.RemoveDatabaseBackupTask(task);
            return true;
        }

        public bool Visit(ISynchronizationRoot task)
        {
            return true;
        }

        public bool Visit(IDatabaseServerTask task)
        {
            return true;
        }
    }
}
