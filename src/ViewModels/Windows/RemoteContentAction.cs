namespace iBardWpfClient.ViewModels.Windows
{
    /// <summary>
    /// What the remote folder picker is opened for.
    /// </summary>
    public enum RemoteContentAction
    {
        Backup,
        Copy,
        TwoWaySynchronization,
        FolderSelectionOnly,
        FolderAndFileSelection,
        FolderAndFileSelectionWithFilters
    }
}
