using System.Collections.Generic;
using System.Linq;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;

namespace iBardWpfClient.Common.Commands
{
    public class DisableBackupCommand : RemoteFileCommand
    {
        /// <summary>
        /// Removes the backup tasks whose remote folder is one of the selected elements. The
        /// command fails when no task has such a folder.
        /// </summary>
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            var paths = objects.Select(handle => handle.GetRemotePath()).ToList();
            List<IBackupTask> tasks = SynchronizationDatabase.GetRootElements()
                .Where(root => paths.Contains(root.TargetRemotePath))
                .Cast<IBackupTask>()
                .ToList();

            if (tasks.Count == 0)
            {
                return new Result(false);
            }

            TasksFacade.RemoveBackupTasks(tasks, iBardWpfClient.Common.Remoting.WpfGuiProvider.CurrentContext);
            return new Result(true);
        }

        /// <summary>
        /// Every selected item is backed up and the clicked one may be changed.
        /// </summary>
        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            return (desc.ClickedItemDesc != null) && (desc.AllItemsDesc.IsSynchronized == true) && desc.ClickedItemDesc.IsWritable;
        }
    }
}
