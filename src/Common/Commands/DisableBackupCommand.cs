using System.Collections.Generic;
using System.Linq;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;

namespace iBardWpfClient.Common.Commands
{
    public class DisableBackupCommand : RemoteFileCommand
    {
        /// <summary>
        /// Removes the backup tasks that back up the selected elements: a task whose local file or
        /// folder is the local copy of an element or lies above it. The command fails when no task
        /// backs them up.
        /// </summary>
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            var localPaths = objects.Select(handle => UserQueriesFacade.GetSynchronizedElement(handle.GetRemotePath()))
                .Where(element => element != null)
                .Select(element => element.LocalPath)
                .ToList();
            List<IBackupTask> tasks = SynchronizationDatabase.GetRootElements()
                .Where(root => localPaths.Any(local => root.LocalPath == local || root.LocalPath.IsAncestorOf(local)))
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
