using IBardCommon.Paths;

namespace iBardWpfClient.Models.Tree
{
    /// <summary>
    /// A view of a tree node that follows the state of the PathNode of its path.
    /// </summary>
    public interface IAttachableNode : INodeState
    {
        /// <summary>
        /// Null for a node that stands above the drives (My Computer).
        /// </summary>
        IBardLocalPath Path { get; }
    }
}
