namespace iBardWpfClient.Models.Tree
{
    /// <summary>
    /// Colour of a node in the local tree of the backup wizard.
    /// </summary>
    public enum NodeColor
    {
        Unknown,
        Black,
        Green
    }
}
