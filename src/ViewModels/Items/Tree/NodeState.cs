namespace iBardWpfClient.ViewModels.Items.Tree
{
    /// <summary>
    /// Whether a local tree node has read its children yet.
    /// </summary>
    public enum NodeState
    {
        NeedsChildren,
        ChildrenLoaded
    }
}
