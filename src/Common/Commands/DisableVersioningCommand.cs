/*
 * Turns version control off for each selected element through the user actions facade, passing the
 * current WPF GUI context. It reports success once the loop finishes.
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

using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.RemoteCommunication; 

namespace iBardWpfClient.Common.Commands
{
    public class DisableVersioningCommand : RemoteFileCommand
    {
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            foreach (var handle in objects)
            {
                UserActionsFacade.TurnOffVersionControl(handle.GetInternalPath(), iBardWpfClient.Common.Remoting.WpfGuiProvider.CurrentContext);
            }
            return new Result(true);
        }

        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            // Enabled for a writable clicked item when IsVersioned for the whole selection is true
            // or null. Because of the null case, a group whose flag is null also offers this
            // command.
            return (desc.ClickedItemDesc != null) && ((desc.AllItemsDesc.IsVersioned == null) || (desc.AllItemsDesc.IsVersioned.Value))&& desc.ClickedItemDesc.IsWritable;
            
        }
    }

}
