/*
 * Turns version control on for each selected element through the user actions facade with the
 * current WPF GUI context, and reports success after the loop.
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
    public class EnableVersioningCommand : RemoteFileCommand
    {
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            foreach (var handle in objects)
            {
                UserActionsFacade.TurnOnVersionControl(handle.GetInternalPath(), iBardWpfClient.Common.Remoting.WpfGuiProvider.CurrentContext);
            }
            return new Result(true);

        }

        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            // Mirrors the disable command's check: enabled when IsVersioned is null or false and
            // the clicked item is writable. A selection with a null flag therefore offers both
            // commands.
            return (desc.ClickedItemDesc != null) && ((desc.AllItemsDesc.IsVersioned == null) || !desc.AllItemsDesc.IsVersioned.Value) && desc.ClickedItemDesc.IsWritable;   
        }
    }
}
