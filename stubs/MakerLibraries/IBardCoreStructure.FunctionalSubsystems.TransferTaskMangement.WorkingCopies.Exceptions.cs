// Stand-in for the maker's exception raised when shadow copies (VSS) cannot be used for locked files.
using System;

namespace IBardCoreStructure.FunctionalSubsystems.TransferTaskMangement.WorkingCopies.Exceptions
{
    [Serializable]
    public class VSSSupportLoadingException : Exception
    {
    }
}
