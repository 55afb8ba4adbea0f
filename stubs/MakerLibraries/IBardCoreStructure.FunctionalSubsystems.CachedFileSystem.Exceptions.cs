// Stand-in for the maker's exceptions of the cached remote file system.
using System;

namespace IBardCoreStructure.FunctionalSubsystems.CachedFileSystem.Exceptions
{
    [Serializable]
    public class CannotRetrieveFolderDataException : Exception
    {
    }
}
