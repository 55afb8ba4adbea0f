/*
 * Shows user data as a tree rooted at a UserRootNode, listing the opened folder's children wrapped
 * as RemoteNodeInfo items for the data view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Themes.ViewModels.Tree;
using Themes.ViewModels;
using System.Windows;
using TaskStatus = System.Threading.Tasks.TaskStatus;
using GalaSoft.MvvmLight.CommandWpf;
using ServiceClientCommon;
using iBardWpfClient.ViewModels.Items.Tree;
using iBardWpfClient.Infrastructure.Helpers;

namespace iBardWpfClient.ViewModels.Workspaces.Data
{
	[MultipleVM]
	public class DataInIBardVM : DataInIBardBaseVM
	{
		public override void SetRootFolder()
		{
			rootFolder = new UserRootNode(NodesHelper);
		}

		protected override IList GetCurrentNodeContent()
		{
			// Returns null when no node is open; otherwise snapshots the opened folder's SubNodes
			// into a list before wrapping each with a null second argument.
			if (NodesHelper.CurrentlyOpendNode == null)
				return null;
			var subNodesCopy = new List<ITreeNode>(OpenedFolder.SubNodes.ToList());
			var returnValue = subNodesCopy.Select(node => new RemoteNodeInfo(node, null)).ToList();
			return returnValue;
		}

		public override DataViewType ViewType
		{
			get { return DataViewType.DataInIBard; }
		}
	}
}
