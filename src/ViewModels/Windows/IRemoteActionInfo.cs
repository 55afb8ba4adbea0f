using IBardCoreStructure.FunctionalSubsystems.Crypt;

namespace iBardWpfClient.ViewModels.Windows
{
    /// <summary>
    /// What the user chose for a backup, two-way synchronization or copy into a remote folder;
    /// RemoteActionsService turns it into tasks.
    /// </summary>
    public interface IRemoteActionInfo
    {
        RemoteContentAction RemoteAction { get; }

        /// <summary>
        /// The remote folder chosen as the target.
        /// </summary>
        string ResultSelectedPath { get; }

        bool CompressPackages { get; }

        EncryptionType EncryptionType { get; }

        bool ForceVSS { get; }

        long SelectedScheduleId { get; }

        long SelectedFilterId { get; }
    }
}
