/*
 * Starts an immediate run of a task by visiting it. Database backup tasks go to the SQL backup
 * feature, synchronization roots go to the synchronization manager, and database server tasks do
 * nothing. Each Visit returns true.
 */
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using iBardWpfClient.Common.Remoting;
using IBardCoreStructure.HighLevelLogic.BGSynchronizationManagement;

namespace iBardWpfClient.Common.Visitors
{
	public class BackupNowTaskVisitor : BackupTaskVisitor
	{
		public bool Visit(IDatabaseBackupTask task)
		{
			SqlBackupFeature.SynchronizeNow(task.Server, task.DatabaseName, null, WpfGuiProvider.CurrentContext);
			return true;
		}

		public bool Visit(IDatabaseServerTask task)
		{
			return true;
		}

		public bool Visit(ISynchronizationRoot task)
		{
			BackgroudSynchronization.SynchronizeNow(WpfGuiProvider.CurrentContext, task.LocalPath, SyncNowMode.NoMessageBox);
			return true;
		}

		/// <summary>
		/// Both properties are assigned from outside and must be set before the matching Visit
		/// runs.
		/// </summary>
		public ISQLServerBackupFeature SqlBackupFeature { get; set; }
		public ISynchronizationManager BackgroudSynchronization { get; set; }
	}
}
