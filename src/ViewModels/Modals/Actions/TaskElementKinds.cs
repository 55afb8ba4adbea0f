namespace iBardWpfClient.ViewModels.Modals.Actions
{
    /// <summary>
    /// Kinds of element a task backs up; FileOrFolder when the kind is not known.
    /// </summary>
    [System.Flags]
    public enum TaskElementKinds
    {
        File = 1,
        Folder = 2,
        FileOrFolder = File | Folder,
        Database = 4
    }
}
