using System.Collections.Generic;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCommon.Paths;
using IBardCommon.Paths.LocalPaths;
using Language;

namespace iBardWpfClient.Common.Commands
{
    public class DownloadCommand : RemoteFileCommand
    {
        /// <summary>
        /// Asks once for a local folder, starting where the first item is kept on this computer, and
        /// downloads every item into it under its remote name. A cancelled dialog fails the command.
        /// </summary>
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            var path = GuiProvider.GetPathToRestoreTo(objects[0].GetRemotePath());
            if (path == null)
            {
                return new Result(false);
            }

            var localPath = IBardLocalPath.Wrap(path);
            // Only a folder of a mounted drive can take the download.
            if (!(localPath is MountedLocalPath))
            {
                GuiProvider.ShowMessage(Resource.CannotRestoreToNetworkLocation);
                return new Result(false);
            }

            foreach (var handle in objects)
            {
                UserActionsFacade.Restore(handle.GetRemotePath(), (MountedLocalPath)localPath, handle.GetRemotePath().GetFileName(), iBardWpfClient.Common.Remoting.WpfGuiProvider.CurrentContext);
            }
            return new Result(true);
        }

        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            return (desc.AllItemsDesc != null) && (desc.AllItemsDesc.CanBeDownloaded == true);
        }
    }
}
