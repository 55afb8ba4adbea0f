// Stand-in for the maker's status types shared by the service's subsystems (IBardCoreStructure.FunctionalSubsystems.CommonTypes).
namespace IBardCoreStructure.FunctionalSubsystems.CommonTypes
{
    /// <summary>What the client is doing, in a word for the user.</summary>
    public enum VerbalStatus
    {
        Ok,
        Transfering
    }

    /// <summary>Which part of the client set a verbal status.</summary>
    public enum VerbalStatusOrigin
    {
        TransferManager
    }
}
