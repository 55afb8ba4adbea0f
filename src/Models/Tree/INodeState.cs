namespace iBardWpfClient.Models.Tree
{
    /// <summary>
    /// The selection state of a node of the folder-selection tree. PathNode copies every property
    /// of this interface onto the nodes attached to it.
    /// </summary>
    public interface INodeState
    {
        NodeFill State { get; set; }

        NodeColor Color { get; set; }

        bool IsRoot { get; set; }

        bool IsContent { get; set; }
    }
}
