// Stand-in for the maker's exception raised when shadow copies (VSS) cannot be used for locked files.
using System;
using System.Runtime.Serialization;

namespace IBardCoreStructure.FunctionalSubsystems.TransferTaskMangement.WorkingCopies.Exceptions
{
    [Serializable]
    public class VSSSupportLoadingException : Exception
    {
        public VSSSupportLoadingException(string message) : base(message) { }

        public VSSSupportLoadingException(string message, Exception inner) : base(message, inner) { }

        protected VSSSupportLoadingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
