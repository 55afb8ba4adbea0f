/*
 * Tree helper that lists only the visible subdirectories of a remote folder and never lists files.
 */
using System.Collections.Generic;
using System.Linq;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.HighLevelLogic;

namespace iBardWpfClient.ViewModels.Items.Tree
{
	class RemoteNodesFoldersTreeHelper : RemoteNodesAbstractTreeHelper
	{
		public RemoteNodesFoldersTreeHelper(IUserQueriesFacade uqf) : base(uqf) { }

		public override void GetViewChildren(IBardVisualRemotePath path, out List<IDirectory> directories, out List<IFile> files)
		{
			IDirectory directory = GetDirectoryContent(path);

			if (directory != null)
			{
				directories = directory.Subdirectories.Where(f => f.IsVisible).ToList();
			}
			else
			{
				// A folder whose content cannot be obtained yields null rather than an empty list.
				directories = null;
			}

			// Files are always returned as null, so this tree shows folders only.
			files = null;
		}
	}
}
