/*
 * Calls the facade's ShareFile for each selected element with the current WPF GUI context and
 * reports success after the loop. CanExecuteInternal limits the command to one item.
 */
using System.Collections.Generic;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic;
using Language;
using IBardCoreStructure.HighLevelLogic.GUI;
using iBardWpfClient.ViewModels.Helpers ;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using GalaSoft.MvvmLight.Threading;

using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.RemoteCommunication; 

namespace iBardWpfClient.Common.Commands
{
    public class ShowSharingPropertiesCommand : RemoteFileCommand
    {
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            foreach (var handle in objects)
            {
              UserActionsFacade.ShareFile(handle.GetInternalPath(), iBardWpfClient.Common.Remoting.WpfGuiProvider.CurrentContext);
            }
            return new Result(true);
        }

        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            // Requires exactly one clicked item that can be downloaded and is not
            // IsSharedWithMeElement.
            return (desc.ClickedItemDesc != null) && (desc.Count == 1) && (desc.ClickedItemDesc.CanBeDownloaded) && !desc.ClickedItemDesc.IsSharedWithMeElement;
        }
    }

}
