// Stand-in for the maker's kinds of local element and the handling of locked files (IBardCoreStructure.FunctionalSubsystems.WorkingCopies).
namespace IBardCoreStructure.FunctionalSubsystems.WorkingCopies
{
    public enum LocalElementStatus
    {
        /// <summary>Nothing exists at the path.</summary>
        NotSet,
        File,
        Folder
    }

    /// <summary>What a backup does with a file that another program has locked.</summary>
    public enum LockedFilesAction
    {
        Skip,
        UseVss
    }
}
