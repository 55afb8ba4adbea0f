namespace iBardWpfClient.ViewModels.Workspaces.Data
{
    /// <summary>
    /// Which remote files a data workspace shows.
    /// </summary>
    public enum DataViewType
    {
        DataInIBard,
        SharedByMe,
        SharedWithMe
    }
}
