namespace iBardWpfClient.ViewModels.Items
{
    /// <summary>
    /// What saving the sharing form does with one user's sharing.
    /// </summary>
    public enum ShareAction
    {
        None,
        Add,
        Change,
        Delete
    }
}
