namespace iBardWpfClient.ViewModels.Modals.Actions
{
    /// <summary>
    /// What the name dialog does with the name it is given.
    /// </summary>
    public enum RenameOrAddFileVMOperation
    {
        Rename,
        AddFolder
    }
}
