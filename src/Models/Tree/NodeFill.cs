namespace iBardWpfClient.Models.Tree
{
    /// <summary>
    /// How much of a node's subtree is selected.
    /// </summary>
    public enum NodeFill
    {
        Null,
        Part,
        Full
    }
}
