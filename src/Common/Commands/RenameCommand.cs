/*
 * Renames one remote element. It asks the GUI provider for a new name, starting from the current
 * one, validates it as a remote path part, and renames through the user actions facade. An invalid
 * name or a failed rename throws, and the base class logs the exception and shows it.
 */
using System;
using System.Collections.Generic;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic;
using Language;
using IBardCoreStructure.HighLevelLogic.GUI;

using IBardCommon.Paths;
using IBardCommon.Paths.LocalPaths;

namespace iBardWpfClient.Common.Commands
{
    public class RenameCommand : RemoteFileCommand
    {
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            try
            {
                // Group renaming is refused here, and CanExecuteInternal also requires a count of
                // exactly one.
                if (objects.Count > 1)
                {
                    throw new NotImplementedException("RenameCommand doesn't support group file renaming.");
                }

                var handle = objects[0];
                var oldName = handle.GetElement().Name;

                // Null means the dialog was cancelled, which gives an unsuccessful result with
                // null state.
                var newName = GuiProvider.ShowRenameElementDialog(oldName);
                if (newName != null)
                {
                    // The empty string is rejected explicitly before the path-part check runs.
                    if (newName == "" || !IBardVisualRemotePath.IsRemotePathPartValid(newName))
                    {
                        throw new InvalidFolderNameException(newName ?? "(null)");
                    }
                    else
                    {
                        var parentPath = handle.GetInternalPath();
                        // The first argument is passed as null. A false return is turned into an
                        // exception carrying the RenameFailed text.
                        bool renamedRemotely = UserActionsFacade.RenameWithIBardWithGui(null, parentPath, newName, iBardWpfClient.Common.Remoting.WpfGuiProvider.CurrentContext);
                        if (!renamedRemotely)
                        {
                            throw new InvalidOperationException(Resource.RenameFailed);
                        }


                        return new Result(true, newName);
                    }
                }

                return new Result(false, newName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            // Enabled only for a single clicked item that is writable and is not the user root,
            // not synchronized and not a special folder.
            return (desc.ClickedItemDesc != null) &&
                (desc.Count == 1) &&
                !desc.ClickedItemDesc.IsUserRoot &&
                desc.ClickedItemDesc.IsWritable &&
                !desc.ClickedItemDesc.IsSynchronized && !desc.ClickedItemDesc.IsSpecialFolder;
        }
    
    }


}
