/*
 * Adds a new subfolder under one selected folder. ExecuteInternal asks the GUI provider for a
 * name. If the dialog returns one, it creates the folder unencrypted through the user actions
 * facade and returns the name as the result state. CanExecuteInternal enables the command only for
 * a real, writable, unsynchronized parent folder.
 */
namespace iBardWpfClient.Common.Commands
{
    using System;
    using System.Collections.Generic;
    using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
    using IBardCoreStructure.FunctionalSubsystems.Crypt;
    using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
    using IBardCoreStructure.HighLevelLogic;
    using IBardCoreStructure.HighLevelLogic.Exceptions;
    using IBardCoreStructure.HighLevelLogic.GUI;
    using IBardCoreStructure.RemoteCommunication;
    using IBardCommon.Paths.LocalPaths;
    using IBardCommon.Paths;

    using Language;

    public class AddFolderCommand : RemoteFileCommand
    {
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            try
            {
                // Only one target handle is accepted. More than one throws, and the base class
                // logs the exception and shows it as an error.
                if (objects.Count > 1)
                {
                    throw new NotSupportedException("AddFolderCommand doesn't support adding folders in multiple places");
                }

                var parentHandle = objects[0];
                var name = GuiProvider.ShowAddElementDialog();
                // A null name means the dialog was dismissed, so nothing is created and the result
                // is unsuccessful.
                if (name != null)
                {
                    UserActionsFacade.CreateFolder(parentHandle.GetInternalPath(), name, EncryptionType.None);
                    return new Result(true, name);
                }

                return new Result(false);
            }
            catch (FileSystemElementException)
            {
                throw;
            }
        }

        protected override bool CanExecuteInternal(RemoteFileGroupDescriptor desc)
        {
            return desc.ParentFolderDesc.IsFolder && !desc.ParentFolderDesc.IsVirtualFolder && desc.ParentFolderDesc.IsWritable && !desc.ParentFolderDesc.IsSynchronized;
        }
    }
}
