/*
 * Opens the previous versions view for each selected element through the user actions facade with
 * the current WPF GUI context. Success is reported after the loop.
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

namespace iBardWpfClient.Common.Commands
{
    public class ShowPreviousVersionsCommand : RemoteFileCommand
    {
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            foreach (var handle in objects)
            {
                UserActionsFacade.ShowPreviousVersions(handle.GetInternalPath(), iBardWpfClient.Common.Remoting.WpfGuiProvider.CurrentContext);
            }
            return new Result(true);
        }

        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            // Enabled only for exactly one clicked item that is not a folder, not
            // IsTwoWayOrDescendant and not IsSharedWithMeElement.
            return (desc.Count == 1) && (desc.ClickedItemDesc != null) && !desc.ClickedItemDesc.IsFolder && !desc.ClickedItemDesc.IsTwoWayOrDescendant && !desc.ClickedItemDesc.IsSharedWithMeElement;            
        }
    }
}
