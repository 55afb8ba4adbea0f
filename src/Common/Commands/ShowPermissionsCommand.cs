using System.Collections.Generic;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;

namespace iBardWpfClient.Common.Commands
{
    public class ShowPermissionsCommand : RemoteFileCommand
    {
        /// <summary>
        /// The service opens the permissions form of the element through the GUI provider.
        /// </summary>
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            foreach (var handle in objects)
            {
                UserActionsFacade.ShowPermissions(handle.GetInternalPath(), iBardWpfClient.Common.Remoting.WpfGuiProvider.CurrentContext);
            }
            return new Result(true);
        }

        /// <summary>
        /// A single writable element of the user's own tree, other than its root.
        /// </summary>
        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            return (desc.Count == 1) && (desc.ClickedItemDesc != null) && desc.ClickedItemDesc.IsWritable &&
                !desc.ClickedItemDesc.IsUserRoot && !desc.ClickedItemDesc.IsSharedWithMeElement;
        }
    }
}
