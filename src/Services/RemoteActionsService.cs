/*
 * Turns the choices from a remote-action wizard into work on the service facade: new backup tasks,
 * two-way synchronization tasks, or an immediate copy to the remote store. Each DoAction call
 * resolves the facade from the container. Where tasks are created, the remote target folder is
 * opened as a disposable handle for as long as the tasks are being added. One overload registers a
 * network-location backup and reads SMB credentials from the wizard object. The other works on
 * local root paths that ConvertToLocalPaths has converted first.
 */
using System;
using ServiceClientCommon;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using iBardWpfClient.Common.Helpers;
using iBardWpfClient.ViewModels.Items.Tree;
using iBardWpfClient.ViewModels.Windows;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Models.Tree;
using iBardWpfClient.Services.General;
using Utils;
using System.Collections.Generic;
using System.Linq;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.Common.Remoting;
using iBardWpfClient.ViewModels.Wizards.NetworkBackupVM;

namespace iBardWpfClient.Services
{
	public class RemoteActionsService : ServiceBase
	{
		public void DoAction(IRemoteActionInfo info, IBardLocalPath sourceLocation)
		{
			IServiceFacade serviceFacade = ModelContainer.Resolve<IServiceFacade>();
			// The cast needs info to be a SmbBackupWizardObject. Any other implementation throws
			// InvalidCastException here, before the action is even checked.
			var smbObj = (SmbBackupWizardObject)(object)info;

			if (info.RemoteAction == RemoteContentAction.Backup)
			{
				using (IFileSystemHandle remoteFolder = serviceFacade.UserQueriesFacade.ObtainFileSystemHandle(IBardVisualRemotePath.Wrap(info.ResultSelectedPath)))
				{
					NewNetworkLocationBackupParams parms = new NewNetworkLocationBackupParams(
						info.EncryptionType, info.CompressPackages,
						info.ForceVSS, info.SelectedScheduleId, info.SelectedFilterId, true, smbObj.UseCredentials, smbObj.UserName, smbObj.Password);
					serviceFacade.TaskManagementFacade.AddNetworkLocationBackupTask(remoteFolder, sourceLocation, parms, WpfGuiProvider.CurrentContext);
				}
			}
		}
		public void DoAction(IRemoteActionInfo info, string[] roots, TreeContext treeContext, bool synchronizeContent = false)
		{
			IServiceFacade serviceFacade = ModelContainer.Resolve<IServiceFacade>();
            // Roots that cannot be wrapped are dropped, so localRoots can be shorter than roots,
            // or empty.
            IBardLocalPath[] localRoots = ConvertToLocalPaths(roots);

			if (info.RemoteAction == RemoteContentAction.Backup)
			{
				using (IFileSystemHandle remoteFolder = serviceFacade.UserQueriesFacade.ObtainFileSystemHandle(IBardVisualRemotePath.Wrap(info.ResultSelectedPath)))
				{
                        NewFilesBackupParams parms = new NewFilesBackupParams(info.EncryptionType, info.CompressPackages,
						info.ForceVSS, info.SelectedScheduleId, info.SelectedFilterId, true);
					serviceFacade.TaskManagementFacade.AddFilesBackupTasks(remoteFolder, parms, WpfGuiProvider.CurrentContext, localRoots);
				}
			}
			else if (info.RemoteAction == RemoteContentAction.TwoWaySynchronization)
			{
				using (IFileSystemHandle remoteFolder = serviceFacade.UserQueriesFacade.ObtainFileSystemHandle(IBardVisualRemotePath.Wrap(info.ResultSelectedPath)))
				{
					// Unlike backup, two-way synchronization passes null as the schedule id
					// instead of the selected schedule.
					NewFilesBackupParams parms = new NewFilesBackupParams(info.EncryptionType, info.CompressPackages, info.ForceVSS, null, info.SelectedFilterId, true);
					serviceFacade.TaskManagementFacade.AddFilesTwoWaySynchronizationTasks(remoteFolder, parms, WpfGuiProvider.CurrentContext, synchronizeContent, localRoots);

                    // After the tasks are added, each root that already has a node in the
                    // synchronization database is synchronized at once. Roots without a node are
                    // skipped.
                    foreach (var localPath in localRoots)
                    {
                        var node = serviceFacade.SynchronizationDatabase.GetRootNode(localPath);
                        if (node != null)
                        {
                            serviceFacade.UserActionsFacade.SynchronizeNow(localPath, WpfGuiProvider.CurrentContext);
                        }
                    }
				}
			}
			else if (info.RemoteAction == RemoteContentAction.Copy)
			{
				// With no valid roots, the copy is skipped silently.
				if (localRoots.Length == 0)
				{
					return;
				}
				serviceFacade.UserActionsFacade.CopyToIBard(
					IBardVisualRemotePath.Wrap(info.ResultSelectedPath),
					localRoots,
					AddItemEffect.Overwrite,
					new RemoteFileDescription(info.EncryptionType, info.CompressPackages),
					info.ForceVSS,
					WpfGuiProvider.CurrentContext);


				// When a tree context is given, green-colored roots are removed from the tree
				// after the copy.
				if (treeContext != null)
				{
					treeContext.TreeModel.RemoveAllRoots(NodeColor.Green);
				}
			}
			else
			{
				throw new ArgumentException("Unknown action");
			}
		}

		/// <summary>
		/// Wraps each string as a local path. A failure is logged and reported with a generic error
		/// box, and the loop moves on to the next path. Three bad paths therefore give three boxes
		/// and a shorter result array.
		/// </summary>
		static IBardLocalPath[] ConvertToLocalPaths(string[] roots)
		{
			var localRoots = new List<IBardLocalPath>();
			foreach (string path in roots)
			{
				try
				{
					localRoots.Add(IBardLocalPath.Wrap(path));
				}
				catch (Exception ex)
				{
					Logger.WriteException(ex);
					MessageBoxHelper.ShowUnknownError();
				}
			}
			return localRoots.ToArray();
		}
	}
}
