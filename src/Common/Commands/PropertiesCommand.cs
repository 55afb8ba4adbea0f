using System.Collections.Generic;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;

namespace iBardWpfClient.Common.Commands
{
    public class PropertiesCommand : RemoteFileCommand
    {
        /// <summary>
        /// The service reads the element and opens its properties form through the GUI provider.
        /// </summary>
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            foreach (var handle in objects)
            {
                UserActionsFacade.ShowProperties(handle.GetInternalPath(), iBardWpfClient.Common.Remoting.WpfGuiProvider.CurrentContext);
            }
            return new Result(true);
        }

        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            return (desc.Count == 1) && (desc.ClickedItemDesc != null);
        }
    }
}
