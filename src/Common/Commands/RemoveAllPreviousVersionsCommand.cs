/*
 * Deletes all previous versions of each selected element through the user actions facade with the
 * current WPF GUI context, and reports success after the loop.
 */
using System.Collections.Generic;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic;
using Language;
using IBardCoreStructure.HighLevelLogic.GUI;
using iBardWpfClient.Common.Remoting;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using GalaSoft.MvvmLight.Threading;
using iBardWpfClient.ViewModels.Helpers ;

using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.RemoteCommunication; 

namespace iBardWpfClient.Common.Commands
{
    public class RemoveAllPreviousVersionsCommand : RemoteFileCommand
    {
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            foreach (var handle in objects)
            {
                UserActionsFacade.DeleteAllPreviousVersions(handle.GetInternalPath(), iBardWpfClient.Common.Remoting.WpfGuiProvider.CurrentContext);
            }
            return new Result(true);
        }

        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            // Uses the same condition as disabling versioning: a writable clicked item and an
            // IsVersioned flag that is true or null.
            return (desc.ClickedItemDesc != null) && ((desc.AllItemsDesc.IsVersioned == null) || (desc.AllItemsDesc.IsVersioned.Value)) && desc.ClickedItemDesc.IsWritable;
                        
        }
    }

}
