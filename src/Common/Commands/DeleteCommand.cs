/*
 * Deletes the selected remote elements after a yes/no confirmation. BeginExecuteInternal builds
 * the warning text and asks the user. The base class runs ExecuteInternal only when that result is
 * true, and ExecuteInternal then deletes each handle's element through the user actions facade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic;
using Language;
using IBardCoreStructure.HighLevelLogic.GUI;
using iBardWpfClient.ViewModels.Helpers;

namespace iBardWpfClient.Common.Commands
{
    public class DeleteCommand : RemoteFileCommand
    {

        protected override Result BeginExecuteInternal(IList<IFileSystemHandle> objects)
        {
            try
            {
                // The checker is pointed at the first handle's path, so the synchronized warning
                // reflects only that element.
                _checker.IdPath = objects[0].GetInternalPath();

                // A single element gets its name in the message, while several get a generic
                // warning.
                string wa = (objects.Count > 1) ?
                    Resource.MoreFilesRemovalWarning :
                    String.Format(Resource.FileRemovalWarning, objects.FirstOrDefault().GetElement().Name);
                if (_checker.IsSynchronized())
                {
                    wa = wa + Environment.NewLine + Resource.ElementIsSynchronizedWarning;
                }


                YesNoDialogResult result = MessageBoxHelper.ShowYesNoDialog(wa);

                return (result == YesNoDialogResult.Yes) ? new Result(true) : new Result(false);
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed result that carries it, so the base class stops
                // before anything is deleted.
                return new Result(false, ex);
            }
        }

        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            foreach (var handle in objects)
            {
                this.UserActionsFacade.DeleteFromIBard(new FolderChildrenIdsGroup(handle.GetInternalPath()), iBardWpfClient.Common.Remoting.WpfGuiProvider.CurrentContext);
            }

            return new Result(true);
        }

        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            // Enabled only for a writable clicked item when IsUserRoot is non-null and false. A
            // null IsUserRoot disables the command, while a null IsSpecial does not.
            if (desc.AllItemsDesc == null) return false;

            bool f2, f3;
            f2 = (desc.AllItemsDesc.IsUserRoot != null) && (desc.AllItemsDesc.IsUserRoot.Value != true);
            f3 = (desc.AllItemsDesc.IsSpecial != null) && (desc.AllItemsDesc.IsSpecial.Value == true);      
            return (desc.ClickedItemDesc.IsWritable) && (f2 != false) && (desc.ClickedItemDesc.IsWritable) && !f3;
        }
    }

}
