using System.Collections;
using System.Collections.Generic;
using System.Linq;
using iBardWpfClient.ViewModels.Common.Tree;
using iBardWpfClient.ViewModels.Utilities;
using Unity;
using Themes.ViewModels.Tree;
using iBardWpfClient.ViewModels.Workspaces.Data.DataDetail;
using iBardWpfClient.Common.Archives;
using iBardWpfClient.Utilities;
using Themes.ViewModels;
using System.Windows;
using TaskStatus = System.Threading.Tasks.TaskStatus;
using GalaSoft.MvvmLight.Command;
using ServiceClientCommon;
using iBardWpfClient.Actions.GUI.DataInIBard;
using iBardWpfClient.Actions.GUI.DataInIBard.DataTreeStructure;
using iBardWpfClient.Common.Helpers.Enumerables;
using iBardWpfClient.ViewModels.Common;
using iBardWpfClient.ViewModels.Common.GUI;
using iBardWpfClient.ViewModels.Items.Tree;
using iBardWpfClient.ViewModels.Utilities.Helpers;
using iBardWpfClient.ViewModels.Utilities.Tasks;
using iBardWpfClient.Infrastructure.Helpers;

namespace iBardWpfClient.ViewModels.Workspaces.Data
{
	/// <summary>
	/// Lists the stored online data starting from a UserRootNode.
	/// </summary>
	[MultipleVM]
	public class DataInIBardVM : DataInIBardBaseVM
	{
		public override void SetRootFolder()
		{
			rootFolder = new UserRootNode(NodesHelper);
		}

		/// <summary>
		/// Returns null when no node is open. Otherwise it wraps a snapshot of the opened folder's
		/// sub nodes, so later changes to SubNodes do not alter the returned list.
		/// </summary>
		protected override IList GetCurrentNodeContent()
		{
			if (NodesHelper.CurrentlyOpendNode == null)
				return null;
			var subNodesCopy = new List<ITreeNode>(OpenedFolder.SubNodes.ToList());
			var returnValue = subNodesCopy.Select(node => new RemoteNodeInfo(node)).ToList();
			return returnValue;
		}

		public override DataViewType ViewType
		{
			get { return DataViewType.DataInIBard; }
		}
	}
}
