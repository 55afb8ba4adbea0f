// Stand-in for the maker's exceptions of the service's subsystems (IBardCoreStructure.FunctionalSubsystems.Exceptions).
using System;
using System.Runtime.Serialization;

namespace IBardCoreStructure.FunctionalSubsystems.Exceptions
{
    /// <summary>No remote element has the path or id asked for.</summary>
    [Serializable]
    public class FileSystemElementNotFoundException : Exception
    {
        public FileSystemElementNotFoundException(string message) : base(message) { }

        protected FileSystemElementNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
