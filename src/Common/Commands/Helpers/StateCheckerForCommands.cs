using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.HighLevelLogic;

namespace iBardWpfClient.Common.Commands.Helpers
{
    /// <summary>
    /// Answers questions about the state of the element at IdPath that commands ask before they
    /// act.
    /// </summary>
    public class StateCheckerForCommands
    {
        private readonly IUserQueriesFacade _userQueriesFacade;

        public StateCheckerForCommands(IUserQueriesFacade userQueriesFacade)
        {
            _userQueriesFacade = userQueriesFacade;
        }

        public InternalPath IdPath { get; set; }

        /// <summary>
        /// True when the element or anything below it is backed up from this computer.
        /// </summary>
        public bool IsSynchronized()
        {
            IBardVisualRemotePath remotePath;
            using (IFileSystemHandle handle = _userQueriesFacade.ObtainFileSystemHandle(IdPath))
            {
                remotePath = handle.GetRemotePath();
            }
            return _userQueriesFacade.IsSynchronized(remotePath) || _userQueriesFacade.HasSynchronizedChildren(remotePath);
        }
    }
}
