// Stand-in for the maker's crash recovery contracts (IBardCoreStructure.CrashRecovery) named by transfer tasks.
namespace IBardCoreStructure.CrashRecovery
{
    /// <summary>What is kept of an unfinished transfer so that it can resume after a crash.</summary>
    public interface ICrashRecoveryInfo
    {
    }

    public interface ICrashRecoveryInfoHandle
    {
    }

    public interface ICrashRecoveryManager
    {
    }
}
