using iBardWpfClient.Models.Tree;
using IBardCoreStructure.HighLevelLogic;

namespace iBardWpfClient.ViewModels.Items.Tree
{
    /// <summary>
    /// What the nodes of one local tree share: the selection model (none in a read-only tree) and
    /// the queries facade.
    /// </summary>
    public class TreeContext
    {
        public TreeModel TreeModel { get; set; }

        public IUserQueriesFacade UserQueriesFacade { get; set; }
    }
}
