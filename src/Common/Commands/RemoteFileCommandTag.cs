namespace iBardWpfClient.Common.Commands
{
    /// <summary>
    /// Names the commands held by RemoteFileCommands, one per toolbar button and context menu entry
    /// of the remote files view.
    /// </summary>
    public enum RemoteFileCommandTag
    {
        UploadFile,
        Download,
        AddFolder,
        Properties,
        ShowPreviousVersions,
        EnableVersioning,
        DisableVersioning,
        RemoveAllPreviousVersions,
        Rename,
        Delete,
        ShowSharingProperties,
        DisableBackup,
        ShowPermissions,
        RecoverToOrginalLocation,
        RecoverToSpecifiedLocation
    }
}
