using System.IO;
using System.Linq;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.HighLevelLogic;
using iBardWpfClient.Infrastructure;
using ServiceClientCommon;

namespace iBardWpfClient.Common.Commands
{
    /// <summary>
    /// What the commands need to know of one remote element, read once when the descriptor is
    /// built. The element of a path given alone is looked up, so a missing element throws
    /// FileSystemElementNotFoundException here.
    /// </summary>
    public class RemoteFileDescriptor
    {
        public RemoteFileDescriptor(IUserQueriesFacade userQueriesFacade, IBardVisualRemotePath remotePath)
            : this(userQueriesFacade, remotePath, GetElement(userQueriesFacade, remotePath))
        {
        }

        public RemoteFileDescriptor(IUserQueriesFacade userQueriesFacade, IBardVisualRemotePath remotePath, IFileSystemElement element)
        {
            IBardVisualRemotePath userRoot;
            using (IFileSystemHandle rootHandle = userQueriesFacade.GetUserRootHandle())
            {
                userRoot = rootHandle.GetRemotePath();
            }

            var file = element as IFile;
            IsFolder = element is IDirectory;
            IsVirtualFolder = IsFolder && element.IsVirtualElement;
            IsWritable = element.HasWritePrivilege;
            IsSynchronized = element.IsSynchronized;
            IsVersioned = element.IsVersioned;
            IsUserRoot = remotePath == userRoot;
            // Elements of other users that were shared with this one lie outside the user's root.
            IsSharedWithMeElement = !IsUserRoot && !userRoot.IsAncestorOf(remotePath);
            // Folders the service keeps for itself are marked as system folders.
            IsSpecialFolder = IsFolder && (element.Attributes & FileAttributes.System) != 0;
            CanBeDownloaded = !element.IsVirtualElement && (file == null || !file.IsDamaged);
            IsTwoWayOrDescendant = ModelContainer.Resolve<IServiceFacade>().SynchronizationDatabase.GetRootElements()
                .Any(root => root.TwoWaySync && (root.TargetRemotePath == remotePath || root.TargetRemotePath.IsAncestorOf(remotePath)));
        }

        public bool IsFolder { get; private set; }

        /// <summary>
        /// A folder that only groups other elements and can't hold new ones.
        /// </summary>
        public bool IsVirtualFolder { get; private set; }

        public bool IsWritable { get; private set; }

        public bool IsSynchronized { get; private set; }

        public bool IsVersioned { get; private set; }

        public bool IsUserRoot { get; private set; }

        public bool IsSharedWithMeElement { get; private set; }

        public bool IsSpecialFolder { get; private set; }

        public bool CanBeDownloaded { get; private set; }

        /// <summary>
        /// The element is the remote folder of a two-way synchronization or lies below one.
        /// </summary>
        public bool IsTwoWayOrDescendant { get; private set; }

        private static IFileSystemElement GetElement(IUserQueriesFacade userQueriesFacade, IBardVisualRemotePath remotePath)
        {
            using (IFileSystemHandle handle = userQueriesFacade.ObtainFileSystemHandle(remotePath))
            {
                return handle.GetElement();
            }
        }
    }
}
