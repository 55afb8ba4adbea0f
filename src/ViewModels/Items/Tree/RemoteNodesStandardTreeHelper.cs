/*
 * Gives each folder node the subfolders and files of its folder that are marked visible, dropping
 * hidden ones.
 */
using System.Collections.Generic;
using System.Linq;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.HighLevelLogic;

namespace iBardWpfClient.ViewModels.Items.Tree
{
	/// <summary>
	/// Shows the visible folders and files of each folder.
	/// </summary>
	class RemoteNodesStandardTreeHelper : RemoteNodesAbstractTreeHelper
	{
		public RemoteNodesStandardTreeHelper(IUserQueriesFacade uqf) : base(uqf) { }

		public override void GetViewChildren(IBardVisualRemotePath path, out List<IDirectory> directories, out List<IFile> files)
		{
			IDirectory directory = GetDirectoryContent(path);

			// For a path that is not a folder, both lists are null rather than empty, so
			// RemoteNode.LoadSubNodes adds no children for it.
			directories = directory == null ? null : directory.Subdirectories.Where(f => f.IsVisible).ToList();
			files = directory == null ? null : directory.Files.Where(f => f.IsVisible).ToList();
		}
	}
}
