/*
 * Restores each selected element to its original location, identified by its remote path and using
 * the current WPF GUI context. It reports success after the loop.
 */
using System.Collections.Generic;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic;
using Language;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using GalaSoft.MvvmLight.Threading;

namespace iBardWpfClient.Common.Commands
{
    public class RecoverToOrginalLocationCommand : RemoteFileCommand
    {
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            foreach (var handle in objects)
            {
                UserActionsFacade.Restore(handle.GetRemotePath(), iBardWpfClient.Common.Remoting.WpfGuiProvider.CurrentContext);
            }
            return new Result(true);

        }

        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            // Requires non-null flags for the whole selection saying it can be downloaded and is
            // synchronized. A null in either flag disables the command.
            return (desc.AllItemsDesc != null) && (desc.AllItemsDesc.CanBeDownloaded != null) && (desc.AllItemsDesc.CanBeDownloaded.Value) && (desc.AllItemsDesc.IsSynchronized != null) && (desc.AllItemsDesc.IsSynchronized.Value);
        }
    }
}
