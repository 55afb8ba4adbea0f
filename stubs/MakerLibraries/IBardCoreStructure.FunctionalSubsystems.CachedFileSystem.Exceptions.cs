// Stand-in for the maker's exceptions of the cached remote file system.
using System;
using System.Runtime.Serialization;

namespace IBardCoreStructure.FunctionalSubsystems.CachedFileSystem.Exceptions
{
    [Serializable]
    public class CannotRetrieveFolderDataException : Exception
    {
        public CannotRetrieveFolderDataException(string message) : base(message) { }

        public CannotRetrieveFolderDataException(string message, Exception inner) : base(message, inner) { }

        protected CannotRetrieveFolderDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
