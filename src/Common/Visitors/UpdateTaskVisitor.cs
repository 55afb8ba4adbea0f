/*
 * Writes a task's edited settings back to storage by type. Database backup tasks and database
 * server tasks go through the SQL Server backup configuration, and only when that feature is
 * enabled. Synchronization roots are written to the synchronization database.
 */
using System;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using ServiceClientCommon;
using Utils;

namespace iBardWpfClient.Common.Visitors
{
    public class UpdateTaskVisitor : BackupTaskVisitor
    {
        public ISynchronizationDatabase SynchronizationDatabase { private get; set; }
        public ISQLServerBackupFeature SQLServerBackupFeature { private get; set; }
        public IServiceFacade ServiceFacade { private get; set; }

        public bool Visit(IDatabaseBackupTask task)
        {
            // When the feature is disabled the task is skipped, but true is still returned.
            if (SQLServerBackupFeature.Enabled)
            {
                SQLServerBackupFeature.BackupConfiguration.UpdateTaskData(task);
                SQLServerBackupFeature.BackupConfiguration.SetCompression(task, task.Compression);
            }
            return true;
        }

        public bool Visit(IDatabaseServerTask task)
        {
            if (SQLServerBackupFeature.Enabled)
                SQLServerBackupFeature.BackupConfiguration.UpdateServerBackupTask(task);
            return true;
        }

        public bool Visit(ISynchronizationRoot task)
        {
            try
            {
                // The four updates run in this order; if one throws, the later ones are not
                // applied and the earlier ones are not undone.
                SynchronizationDatabase.SetFilter(task, task.FilterID);
                SynchronizationDatabase.UpdateCompression(task, task.Compression);
                SynchronizationDatabase.UpdateForceVSS(task, task.ForceVSS);
                SynchronizationDatabase.UpdateTaskDatabaseID(task, task.DatabaseID);
            }
            catch (Exception e)
            {
                Logger.WriteException(e);
                // Logs the exception, then rethrows it with its stack intact, so the caller still
                // sees the failure.
                throw;
            }
            return true;
        }
    }
}
