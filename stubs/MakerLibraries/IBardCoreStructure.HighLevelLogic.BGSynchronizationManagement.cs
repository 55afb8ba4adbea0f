// Stand-in for the maker's background synchronization manager contract.
using System;
using System.Collections.Generic;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.HighLevelLogic.GUI;

namespace IBardCoreStructure.HighLevelLogic.BGSynchronizationManagement
{
    public enum SynchronizationType
    {
        FetchNew,
        Full
    }

    [Flags]
    public enum SyncNowMode
    {
        Default = 0,
        Download = 1,
        NoMessageBox = 2
    }

    public interface ISynchronizationManager
    {
        /// <summary>The roots that the background synchronization looks after.</summary>
        ICollection<ISynchronizationRoot> GetAllTasks();

        void SynchronizeAllNow(GuiProviderContext context, SynchronizationType type, SyncNowMode mode);

        void SynchronizeNow(GuiProviderContext context, IBardLocalPath localPath, SyncNowMode mode);
    }
}
