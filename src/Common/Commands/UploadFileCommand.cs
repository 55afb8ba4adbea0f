/*
 * Uploads files the user picks in a standard open dialog into one selected remote folder. Each
 * chosen file name is wrapped as a local path, and the whole set goes in one CopyToIBard call,
 * unencrypted. CanExecuteInternal uses the same parent-folder test as adding a folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic;
using Microsoft.Win32;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCommon.Paths.LocalPaths;

using IBardCommon.Paths;

namespace iBardWpfClient.Common.Commands
{
    public class UploadFileCommand : RemoteFileCommand
    {
        protected override Result ExecuteInternal(IList<IFileSystemHandle> objects)
        {
            try
            {

                // Only one target folder is accepted. More than one throws, and the base class
                // logs the exception and shows it.
                if (objects.Count > 1)
                {
                    throw new NotSupportedException("UploadFileCommand doesn't support uploading files in multiple places");
                }

                var parentHandle = objects[0];


                var dialog = new OpenFileDialog();                
                dialog.Multiselect = true;
                // ShowDialog returns a nullable bool. Only true, meaning files were confirmed,
                // starts an upload, while false or null gives an unsuccessful result.
                bool? result = dialog.ShowDialog();

                if (result == true)
                {

                    // The array matches FileNames one to one. For example, three picked files give
                    // three wrapped paths in the same order.
                    var paths = new IBardLocalPath[dialog.FileNames.Count()];
                    for (int i = 0; i < paths.Length; ++i)
                    {
                        paths[i] = IBardLocalPath.Wrap(dialog.FileNames[i]);
                    }

                    // Unlike the other commands, the context here is InteractiveGui rather than
                    // the WPF provider's current context.
                    UserActionsFacade.CopyToIBard(parentHandle.GetRemotePath(), paths, AddItemEffect.ItemsAdded, new RemoteFileDescription(EncryptionType.None, false, false), false, GuiProviderContext.InteractiveGui, null);
                    return new Result(true);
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
