/*
 * Restores each selected element into one folder the user picks. The path from the GUI provider is
 * wrapped as a local path, and each element is restored there under its own remote file name.
 */
using System.Collections.Generic;
using Language;

using IBardCoreStructure.HighLevelLogic.Exceptions;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCommon.Paths;
using IBardCommon.Paths.LocalPaths;

using GalaSoft.MvvmLight.Threading;

namespace iBardWpfClient.Common.Commands
{
    public class RecoverToSpecifiedLocationCommand : RemoteFileCommand
    {
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {

            // A null path means no folder was chosen, so the loop is skipped and nothing is
            // restored.
            var path = GuiProvider.GetPathToRestoreTo();
            if (path != null)
            {
                foreach (var handle in objects)
                {

                    var localPath = IBardLocalPath.Wrap(path);
                    // Only a mounted local path is accepted. Otherwise a message is shown and that
                    // element is skipped. The check runs per element, so the message appears once
                    // for each selected element.
                    if (!(localPath is MountedLocalPath))
                    {
                        GuiProvider.ShowMessage(Resource.CannotRestoreToNetworkLocation);
                        continue;
                    }
                    UserActionsFacade.Restore(handle.GetRemotePath(), (MountedLocalPath)localPath, handle.GetRemotePath().GetFileName(), iBardWpfClient.Common.Remoting.WpfGuiProvider.CurrentContext);
                }
            }
            // Succeeded is true even when no path was chosen or every element was skipped.
            return new Result(true);
        }


        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            // Needs only a non-null, true CanBeDownloaded flag for the whole selection. The
            // original-location command also requires synchronization.
            return (desc.AllItemsDesc != null) && (desc.AllItemsDesc.CanBeDownloaded != null) && (desc.AllItemsDesc.CanBeDownloaded.Value);
                        
        }
    }
}
