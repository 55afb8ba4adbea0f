// Stand-in for the background service: the remote files of a user (handles, listings, transfers, versions, sharing, permissions, avatars).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IBardCommon.Paths;
using IBardCommon.Paths.LocalPaths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.FunctionalSubsystems.Exceptions;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.RemoteCommunication.CSM;
using IBardHighLevel.UserActionsFacadeHelpers;

namespace StandInService
{
    public partial class ServiceData
    {
        /// <summary>The start of the public links that the service hands out.</summary>
        public string PublicLinkBase { get; private set; }

        /// <summary>The accounts' groups, sub-users, avatars and shares, and the base of the public links.</summary>
        private static void LoadFiles(ServiceData data, XElement service)
        {
            data.PublicLinkBase = (string)service.Element("links").Attribute("publicLinks");
            foreach (XElement element in service.Elements("account"))
            {
                Account account = data.FindAccount((string)element.Attribute("login"));
                account.Groups.AddRange(element.Elements("group").Select(group => (string)group.Attribute("name")));
                account.Subusers.AddRange(element.Elements("subuser").Select(subuser => (string)subuser.Attribute("login")));
                XElement avatar = element.Element("avatar");
                if (avatar != null)
                {
                    account.Avatar = new Avatar(Convert.FromBase64String(avatar.Value.Trim()), DateTime.Now);
                }
                foreach (XElement share in element.Elements("share"))
                {
                    account.Root.Find((string)share.Attribute("path")).Share((string)share.Attribute("with"), (bool?)share.Attribute("write") ?? false);
                }
            }
        }
    }

    public partial class Account
    {
        private readonly List<string> _groups = new List<string>();
        private readonly List<string> _subusers = new List<string>();

        public List<string> Groups { get { return _groups; } }
        public List<string> Subusers { get { return _subusers; } }
        public Avatar Avatar { get; set; }

        /// <summary>
        /// The remote element that a file task keeps its local file or folder in: the element of the
        /// same name in its remote folder, or the remote folder itself for a two-way synchronization.
        /// </summary>
        public static IBardVisualRemotePath BackedUpPath(SyncRoot root)
        {
            return root.TwoWaySync ? root.TargetRemotePath : root.TargetRemotePath.Combine(root.LocalPath.GetFileName() ?? string.Empty);
        }

        public List<SyncRoot> RootsNow()
        {
            lock (Roots) return Roots.ToList();
        }
    }

    /// <summary>What an account may do with an element: see it on the way to what is shared with it, read or change it.</summary>
    public enum ElementAccess
    {
        None,
        Path,
        Read,
        Write
    }

    public abstract partial class RemoteElement
    {
        private readonly Dictionary<string, SharingPrivileges> _shares = new Dictionary<string, SharingPrivileges>(StringComparer.OrdinalIgnoreCase);
        private List<string> _readGroups = new List<string>();
        private List<string> _writeGroups = new List<string>();

        public bool Removed { get; set; }
        public bool VersioningOff { get; set; }
        public SharingOutside Link { get; set; }

        /// <summary>The owner set with the permissions; by default the login of the account.</summary>
        public string PermissionsOwner { get; set; }

        public List<string> ReadGroups { get { lock (_shares) return _readGroups.ToList(); } set { lock (_shares) _readGroups = value.ToList(); } }
        public List<string> WriteGroups { get { lock (_shares) return _writeGroups.ToList(); } set { lock (_shares) _writeGroups = value.ToList(); } }

        /// <summary>Versions are kept unless this element or a folder above it turned versioning off.</summary>
        public bool IsVersioned
        {
            get { return !VersioningOff && (Parent == null || Parent.IsVersioned); }
        }

        public bool IsRemoved
        {
            get { return Removed || (Parent != null && Parent.IsRemoved); }
        }

        public List<SharingPrivileges> Shares
        {
            get { lock (_shares) return _shares.Values.ToList(); }
        }

        /// <summary>Shares the element with another account for reading, or for reading and writing.</summary>
        public void Share(string login, bool write)
        {
            lock (_shares) _shares[login] = new SharingPrivileges(login, true, write);
        }

        public bool Unshare(string login)
        {
            lock (_shares) return _shares.Remove(login);
        }

        public SharingPrivileges ShareOf(string login)
        {
            SharingPrivileges share;
            lock (_shares) return _shares.TryGetValue(login, out share) ? share : null;
        }

        /// <summary>
        /// The owner changes what is his; a share gives another account read or write access to the
        /// element and all below it. "/", the other accounts' roots and the folders leading to an
        /// element shared with the account are seen only as the path to it.
        /// </summary>
        public ElementAccess AccessOf(Account account)
        {
            if (Parent == null) return ElementAccess.Path;
            if (Owner == account) return ElementAccess.Write;
            for (RemoteElement element = this; element.Parent != null; element = element.Parent)
            {
                SharingPrivileges share = element.ShareOf(account.Login);
                if (share != null) return share.WritePrivilege ? ElementAccess.Write : ElementAccess.Read;
            }
            return Parent.Parent == null || SharedBelow(account.Login) ? ElementAccess.Path : ElementAccess.None;
        }

        private bool SharedBelow(string login)
        {
            var folder = this as RemoteFolder;
            return folder != null && folder.ChildrenNow().Any(child => child.ShareOf(login) != null || child.SharedBelow(login));
        }

        /// <summary>This element and every one below it.</summary>
        public IEnumerable<RemoteElement> Descendants()
        {
            var folder = this as RemoteFolder;
            return new[] { this }.Concat(folder == null ? Enumerable.Empty<RemoteElement>() : folder.ChildrenNow().SelectMany(child => child.Descendants()));
        }
    }

    public partial class RemoteFolder
    {
        public List<RemoteElement> ChildrenNow()
        {
            lock (Children) return Children.ToList();
        }
    }

    public partial class RemoteFile
    {
        /// <summary>Drops every version but the current one; true when there was one to drop.</summary>
        public bool DropPreviousVersions()
        {
            lock (Versions)
            {
                int previous = Versions.Count - 1;
                if (previous > 0) Versions.RemoveRange(0, previous);
                return previous > 0;
            }
        }
    }

    /// <summary>An element as one account sees it, handed to the client.</summary>
    public abstract class ElementData : ServiceObject, IFileSystemElement
    {
        protected ElementData(RemoteElement element, ElementAccess access, bool synchronized)
        {
            DatabaseId = element.Id;
            Name = element.Name;
            AdditionDate = element.Added;
            HasWritePrivilege = access == ElementAccess.Write;
            IsVersioned = element.IsVersioned;
            IsSynchronized = synchronized;
            IsVirtualElement = access == ElementAccess.Path;
            IsVisible = true;
        }

        public long DatabaseId { get; private set; }
        public string Name { get; private set; }
        public FileAttributes Attributes { get; protected set; }
        public DateTime? AdditionDate { get; private set; }
        public DateTime? LocalModificationDate { get; protected set; }
        public EncryptionType Encryption { get { return EncryptionType.None; } }
        public bool HasWritePrivilege { get; private set; }
        public bool IsVersioned { get; private set; }
        public bool IsSynchronized { get; private set; }
        public bool IsVirtualElement { get; private set; }
        public bool IsVisible { get; private set; }
    }

    public class DirectoryData : ElementData, IDirectory
    {
        public DirectoryData(RemoteFolder folder, ElementAccess access, bool synchronized, List<ElementData> children)
            : base(folder, access, synchronized)
        {
            Attributes = FileAttributes.Directory;
            LocalModificationDate = folder.Added;
            Subdirectories = children.OfType<IDirectory>().ToList();
            Files = children.OfType<IFile>().ToList();
        }

        public IEnumerable<IDirectory> Subdirectories { get; private set; }
        public IEnumerable<IFile> Files { get; private set; }
    }

    public class FileData : ElementData, IFile
    {
        public FileData(RemoteFile file, ElementAccess access, bool synchronized)
            : base(file, access, synchronized)
        {
            FileVersion current = file.Current;
            Attributes = FileAttributes.Normal;
            LocalModificationDate = current == null ? file.Added : current.Modified;
            Size = current == null ? 0 : current.Content.Length;
        }

        public long Size { get; private set; }
        public bool IsDamaged { get { return false; } }
    }

    /// <summary>A handle on one element for one user; it reads the element when asked.</summary>
    public class FileSystemHandle : ServiceObject, IFileSystemHandle
    {
        public FileSystemHandle(UserQueriesFacade queries, RemoteElement element)
        {
            Queries = queries;
            Element = element;
        }

        public UserQueriesFacade Queries { get; private set; }
        public RemoteElement Element { get; private set; }

        public IFileSystemElement GetElement()
        {
            return Queries.Describe(Queries.Check(Element), false);
        }

        public IDirectory GetContents(RefreshPriority priority = RefreshPriority.UseCache)
        {
            var contents = Queries.Describe(Queries.Check(Element), true) as IDirectory;
            if (contents == null) throw new FileSystemElementException(Element.FullPath + " is not a folder");
            return contents;
        }

        public InternalPath GetInternalPath()
        {
            return new InternalPath(Element.IdPath);
        }

        public IBardVisualRemotePath GetRemotePath()
        {
            return IBardVisualRemotePath.Wrap(Element.FullPath);
        }

        public void Dispose()
        {
        }
    }

    public class RemoteFileVersionData : ServiceObject, IRemoteFileVersionData
    {
        public RemoteFileVersionData(FileVersion version, bool isMain)
        {
            IsMainVersion = isMain;
            Size = version.Content.Length;
            LocalModificationDate = version.Modified;
            ServerCreationDate = version.Stored;
        }

        public bool IsMainVersion { get; private set; }
        public long Size { get; private set; }
        public DateTime LocalModificationDate { get; private set; }
        public DateTime ServerCreationDate { get; private set; }
    }

    public class SharingPrivileges : ServiceObject, ISharingPrivileges
    {
        public SharingPrivileges(string login, bool read, bool write)
        {
            UserLogin = login;
            ReadPrivilege = read || write;
            WritePrivilege = write;
        }

        public string UserLogin { get; private set; }
        public bool ReadPrivilege { get; private set; }
        public bool WritePrivilege { get; private set; }
    }

    public class SharingOutside : ServiceObject, ISharingOutside
    {
        public long SharingId { get; set; }
        public string SharingLink { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public bool IsPasswordSet { get; set; }
        public bool HasPasswordChanged { get; set; }
        public string Password { get; set; }

        /// <summary>What the client gets: the password stays in the service.</summary>
        public SharingOutside ForClient()
        {
            return new SharingOutside { SharingId = SharingId, SharingLink = SharingLink, ExpirationDate = ExpirationDate, IsPasswordSet = IsPasswordSet };
        }
    }

    public class FilePermissions : ServiceObject, IFilePermissions
    {
        public string Owner { get; set; }
        public ICollection<string> ReadGroups { get; set; }
        public ICollection<string> WriteGroups { get; set; }
    }

    public class SynchronizedElement : ServiceObject, ISynchronizedElement
    {
        public IBardLocalPath LocalPath { get; set; }
        public IBardVisualRemotePath RemotePath { get; set; }
    }

    /// <summary>The sharing of one element with other users, as the sharing dialog changes it.</summary>
    public class ShareElementActions : ServiceObject, IShareElementActions
    {
        private readonly UserActionsFacade _actions;
        private readonly RemoteElement _element;

        public ShareElementActions(UserActionsFacade actions, RemoteElement element)
        {
            _actions = actions;
            _element = element;
            SharingElement = actions.Queries.Describe(element, false);
        }

        public IBardVisualRemotePath RemotePath { get { return IBardVisualRemotePath.Wrap(_element.FullPath); } }
        public IFileSystemElement SharingElement { get; private set; }

        public void UnshareFileWithUser(string login)
        {
            if (_element.Unshare(login)) _actions.Report("shared no more with " + login + ": " + _element.FullPath);
        }

        public void UnshareFileWithAllUsers()
        {
            foreach (SharingPrivileges share in _element.Shares) UnshareFileWithUser(share.UserLogin);
        }
    }

    /// <summary>The user's answers to "overwrite?" during one transfer; an answer for all is not asked again.</summary>
    public class OverwriteQuestion
    {
        private readonly Func<string, FilesSequenceUserQueryResult> _ask;
        private bool? _all;

        public OverwriteQuestion(Func<string, FilesSequenceUserQueryResult> ask)
        {
            _ask = ask;
        }

        public bool Cancelled { get; private set; }

        public bool Allows(string name)
        {
            if (Cancelled) return false;
            if (_all.HasValue || _ask == null) return _all ?? true;
            switch (_ask(name))
            {
                case FilesSequenceUserQueryResult.Overwrite: return true;
                case FilesSequenceUserQueryResult.OverwriteAll: return (_all = true).Value;
                case FilesSequenceUserQueryResult.SkipAll: return (_all = false).Value;
                case FilesSequenceUserQueryResult.Cancel: Cancelled = true; return false;
                default: return false;
            }
        }
    }

    public partial class UserQueriesFacade
    {
        public RemoteFolder ServiceRoot
        {
            get { return Account.Root.Parent; }
        }

        /// <summary>The element at the path as this user may see it, or null.</summary>
        public RemoteElement Find(IBardVisualRemotePath path)
        {
            RemoteElement element = ServiceRoot.Find(path.FullPath);
            return element == null || element.AccessOf(Account) == ElementAccess.None ? null : element;
        }

        public RemoteElement Find(InternalPath path)
        {
            RemoteElement element = ServiceRoot;
            foreach (long id in path.Ids)
            {
                var folder = element as RemoteFolder;
                element = folder == null ? null : folder.ChildrenNow().FirstOrDefault(child => child.Id == id);
                if (element == null) return null;
            }
            return element.AccessOf(Account) == ElementAccess.None ? null : element;
        }

        public RemoteElement Check(RemoteElement element)
        {
            if (element == null || element.IsRemoved || element.AccessOf(Account) == ElementAccess.None)
                throw new FileSystemElementNotFoundException(element == null ? "The element was not found" : element.FullPath);
            return element;
        }

        /// <summary>The element as this user sees it; a folder with its children when asked.</summary>
        public ElementData Describe(RemoteElement element, bool withChildren)
        {
            ElementAccess access = element.AccessOf(Account);
            bool synchronized = SynchronizedRoot(element) != null;
            var folder = element as RemoteFolder;
            if (folder == null)
                return new FileData((RemoteFile)element, access, synchronized);
            var children = withChildren
                ? folder.ChildrenNow().Where(child => child.AccessOf(Account) != ElementAccess.None).Select(child => Describe(child, false)).ToList()
                : new List<ElementData>();
            return new DirectoryData(folder, access, synchronized, children);
        }

        /// <summary>The file task of this user that backs the element up (the element lies at or below what it keeps), or null.</summary>
        public SyncRoot SynchronizedRoot(RemoteElement element)
        {
            IBardVisualRemotePath path = IBardVisualRemotePath.Wrap(element.FullPath);
            return Account.RootsNow().FirstOrDefault(root => Account.BackedUpPath(root) == path || Account.BackedUpPath(root).IsAncestorOf(path));
        }

        public IBardLocalPath LocalPathOf(RemoteElement element)
        {
            SyncRoot root = SynchronizedRoot(element);
            if (root == null) return null;
            int depth = Account.BackedUpPath(root).PathElements.Count;
            string[] below = IBardVisualRemotePath.Wrap(element.FullPath).Elements.Skip(depth).ToArray();
            return IBardLocalPath.Wrap(below.Aggregate(root.LocalPath.FullPath, Path.Combine));
        }

        public IFileSystemHandle ObtainFileSystemHandle(IBardVisualRemotePath path)
        {
            return new FileSystemHandle(this, Check(Find(path)));
        }

        public IFileSystemHandle ObtainFileSystemHandle(InternalPath path)
        {
            return new FileSystemHandle(this, Check(Find(path)));
        }

        /// <summary>Null where nothing is found at the path.</summary>
        public IFileSystemHandle GetFileSystemHandle(IBardVisualRemotePath path)
        {
            RemoteElement element = Find(path);
            return element == null ? null : new FileSystemHandle(this, element);
        }

        public IFileSystemHandle GetUserRootHandle()
        {
            return new FileSystemHandle(this, Account.Root);
        }

        /// <summary>Oldest first; the last one is the file's content (the main version).</summary>
        public IEnumerable<IRemoteFileVersionData> GetFileVersions(IBardVisualRemotePath path, GuiProviderContext context)
        {
            var file = Check(Find(path)) as RemoteFile;
            if (file == null) return new List<IRemoteFileVersionData>();
            lock (file.Versions)
            {
                return file.Versions.Select((version, i) => (IRemoteFileVersionData)new RemoteFileVersionData(version, i == file.Versions.Count - 1)).ToList();
            }
        }

        public IBardLocalPath GetLocalPath(IBardVisualRemotePath path)
        {
            return LocalPathOf(Check(Find(path)));
        }

        public ISynchronizedElement GetSynchronizedElement(IBardVisualRemotePath path)
        {
            IBardLocalPath local = LocalPathOf(Check(Find(path)));
            return local == null ? null : new SynchronizedElement { LocalPath = local, RemotePath = path };
        }

        public string GetSynchronizedElementLocalPath(IBardVisualRemotePath path)
        {
            IBardLocalPath local = LocalPathOf(Check(Find(path)));
            return local == null ? null : local.FullPath;
        }

        public bool IsSynchronized(IBardVisualRemotePath path)
        {
            return SynchronizedRoot(Check(Find(path))) != null;
        }

        public bool HasSynchronizedChildren(IBardVisualRemotePath path)
        {
            return Account.RootsNow().Any(root => path.IsAncestorOf(Account.BackedUpPath(root)));
        }

        public IFilePermissions GetFilePermissions(IFileSystemHandle element)
        {
            RemoteElement remote = Check(Find(element.GetInternalPath()));
            return new FilePermissions
            {
                Owner = remote.PermissionsOwner ?? remote.Owner.Login,
                ReadGroups = remote.ReadGroups,
                WriteGroups = remote.WriteGroups
            };
        }

        public ICollection<string> GetAccountGroups()
        {
            lock (Account.Groups) return Account.Groups.ToList();
        }

        public ICollection<string> GetAccountSubusers()
        {
            lock (Account.Subusers) return Account.Subusers.ToList();
        }

        /// <summary>The account's groups are the service's own state: there is no server to read them again from.</summary>
        public void RefreshAccountGroups()
        {
        }

        /// <summary>As RefreshAccountGroups.</summary>
        public void RefreshAccountSubusers()
        {
        }
    }

    public partial class UserActionsFacade
    {
        public UserQueriesFacade Queries
        {
            get { return (UserQueriesFacade)Owner.UserQueriesFacade; }
        }

        public void Report(string line)
        {
            Owner.Administrator.Report(Account.Login + ": " + line);
        }

        /// <summary>
        /// Uploads the local files and folders into the remote folder. A file of the same name takes
        /// the upload as its new version, unless the user, asked through the GUI, skips it.
        /// </summary>
        public void CopyToIBard(IBardVisualRemotePath target, IBardLocalPath[] localPaths, AddItemEffect effect, RemoteFileDescription description, bool forceVss, GuiProviderContext context, Action copyEnqueued)
        {
            RemoteFolder folder = Writable<RemoteFolder>(Queries.Find(target));
            IGuiProvider gui = Owner.GuiDispatcher.GetGui(context);
            var question = new OverwriteQuestion(effect == AddItemEffect.Overwrite || gui == null ? null : (Func<string, FilesSequenceUserQueryResult>)gui.ShowFilesOverwriteQueryGui);
            if (copyEnqueued != null) copyEnqueued();
            int begun = ((TransferSession)Owner.UploadSession).Begin();
            foreach (IBardLocalPath local in localPaths)
            {
                Upload(folder, local.FullPath, question, begun);
            }
        }

        public void CreateFolder(InternalPath parent, string name, EncryptionType encryption)
        {
            AddFolder(Writable<RemoteFolder>(Queries.Find(parent)), name);
        }

        public void CreateFolder(IBardVisualRemotePath parent, string name, EncryptionType encryption, GuiProviderContext context)
        {
            AddFolder(Writable<RemoteFolder>(Queries.Find(parent)), name);
        }

        /// <summary>False where another element of the folder has the name already.</summary>
        public bool RenameWithIBardWithGui(IBardLocalPath localPath, InternalPath element, string newName, GuiProviderContext context)
        {
            RemoteElement remote = Writable<RemoteElement>(Queries.Find(element));
            if (remote == Account.Root) throw new FileSystemElementException(remote.FullPath);
            CheckName(newName);
            lock (remote.Parent.Children)
            {
                RemoteElement taken = remote.Parent.Child(newName);
                if (taken != null && taken != remote) return false;
                string old = remote.FullPath;
                remote.Name = newName;
                Report("renamed " + old + " to " + remote.FullPath);
            }
            return true;
        }

        public void DeleteFromIBard(FolderChildrenIdsGroup elements, GuiProviderContext context)
        {
            foreach (InternalPath path in elements.Children)
            {
                RemoteElement element = Writable<RemoteElement>(Queries.Find(path));
                if (element == Account.Root) throw new FileSystemElementException(element.FullPath);
                lock (element.Parent.Children) element.Parent.Children.Remove(element);
                element.Removed = true;
                Report("deleted " + element.FullPath);
            }
        }

        /// <summary>Writes the element back where it is backed up from on this computer.</summary>
        public void Restore(IBardVisualRemotePath element, GuiProviderContext context)
        {
            RemoteElement remote = Queries.Check(Queries.Find(element));
            IBardLocalPath local = Queries.LocalPathOf(remote);
            if (local == null) throw new FileSystemElementException(element.FullPath + " is not backed up from this computer");
            Download(remote, local.FullPath, context);
        }

        public void Restore(IBardVisualRemotePath element, MountedLocalPath targetFolder, string targetName, GuiProviderContext context)
        {
            Download(Queries.Check(Queries.Find(element)), Path.Combine(targetFolder.FullPath, targetName), context);
        }

        public void ShowProperties(InternalPath element, GuiProviderContext context)
        {
            RemoteElement remote = Queries.Check(Queries.Find(element));
            Gui(context).ShowFilePropertiesForm(IBardVisualRemotePath.Wrap(remote.FullPath), Queries.Describe(remote, false));
        }

        public void ShowPermissions(InternalPath element, GuiProviderContext context)
        {
            Gui(context).ShowPermissionsForm(new FileSystemHandle(Queries, Own(Queries.Find(element))));
        }

        public void ShowPreviousVersions(InternalPath element, GuiProviderContext context)
        {
            RemoteElement remote = Queries.Check(Queries.Find(element));
            var file = remote as RemoteFile;
            if (file == null) throw new FileSystemElementException(remote.FullPath + " is not a file");
            IBardVisualRemotePath path = IBardVisualRemotePath.Wrap(file.FullPath);
            var previous = Queries.GetFileVersions(path, context).Where(version => !version.IsMainVersion).ToList();
            Gui(context).ShowFilePropertiesForm(path, (IFile)Queries.Describe(file, false), previous);
        }

        /// <summary>Writes the version into the folder that the user picks, under the file's name.</summary>
        public void DownloadPreviousVersion(IBardVisualRemotePath element, IRemoteFileVersionData version, GuiProviderContext context)
        {
            var file = (RemoteFile)Queries.Check(Queries.Find(element));
            FileVersion found = Version(file, version);
            string folder = Gui(context).GetPathToRestoreTo(element);
            if (folder == null) return;
            var files = new List<KeyValuePair<string, FileVersion>> { new KeyValuePair<string, FileVersion>(Path.Combine(folder, file.Name), found) };
            WriteLocal(files, new OverwriteQuestion(Gui(context).ShowDownloadOverwriteGui), Gui(context));
        }

        public void DeletePreviousVerion(IBardVisualRemotePath element, IRemoteFileVersionData version, GuiProviderContext context)
        {
            var file = Writable<RemoteFile>(Queries.Find(element));
            FileVersion found = Version(file, version);
            lock (file.Versions)
            {
                if (found == file.Versions.Last()) throw new FileSystemElementException(file.FullPath + ": the current version stays");
                file.Versions.Remove(found);
            }
            Report("removed a version of " + file.FullPath);
        }

        public bool DeleteAllPreviousVersions(InternalPath element, GuiProviderContext context)
        {
            RemoteElement remote = Writable<RemoteElement>(Queries.Find(element));
            bool dropped = remote.Descendants().OfType<RemoteFile>().Aggregate(false, (any, file) => file.DropPreviousVersions() | any);
            Report("removed the previous versions of " + remote.FullPath);
            return dropped;
        }

        public void TurnOnVersionControl(InternalPath element, GuiProviderContext context)
        {
            RemoteElement remote = Writable<RemoteElement>(Queries.Find(element));
            foreach (RemoteElement below in remote.Descendants()) below.VersioningOff = false;
            Report("versions kept of " + remote.FullPath);
        }

        /// <summary>The previous versions go: none is kept from now on.</summary>
        public void TurnOffVersionControl(InternalPath element, GuiProviderContext context)
        {
            RemoteElement remote = Writable<RemoteElement>(Queries.Find(element));
            remote.VersioningOff = true;
            foreach (RemoteFile file in remote.Descendants().OfType<RemoteFile>()) file.DropPreviousVersions();
            Report("versions not kept of " + remote.FullPath);
        }

        public void ShareFile(InternalPath element, GuiProviderContext context)
        {
            Gui(context).ShowItemSharingGui(new ShareElementActions(this, Own(Queries.Find(element))));
        }

        /// <summary>A synchronized element is shared for writing only when the user confirms it.</summary>
        public void ShareFile(IBardVisualRemotePath element, string login, bool read, bool write, GuiProviderContext context)
        {
            RemoteElement remote = Own(Queries.Find(element));
            if (Owner.Administrator.Data.FindAccount(login) == null || string.Equals(login, Account.Login, StringComparison.OrdinalIgnoreCase))
                throw new FileSystemElementException("No other user has the login " + login);
            if (write && Queries.SynchronizedRoot(remote) != null && Gui(context).ConfirmSharingSynchronizedToWrite() != YesNoDialogResult.Yes)
                return;
            remote.Share(login, write);
            Report(string.Format("shared with {0} ({1}): {2}", login, write ? "read, write" : "read", remote.FullPath));
        }

        public IShareElementActions GetSharingInfo(IBardVisualRemotePath element, GuiProviderContext context)
        {
            return new ShareElementActions(this, Own(Queries.Find(element)));
        }

        public List<ISharingPrivileges> GetSharingInsideUsers(IBardVisualRemotePath element)
        {
            return Queries.Check(Queries.Find(element)).Shares.Cast<ISharingPrivileges>().ToList();
        }

        /// <summary>The element's public link, made now when it has none.</summary>
        public ISharingOutside ShareFileOutside(IBardVisualRemotePath element)
        {
            RemoteElement remote = Own(Queries.Find(element));
            if (remote.Link == null)
            {
                long id = Account.NextId();
                remote.Link = new SharingOutside { SharingId = id, SharingLink = Owner.Administrator.Data.PublicLinkBase + id + Guid.NewGuid().ToString("N").Substring(0, 12) };
                Report("public link " + remote.Link.SharingLink + ": " + remote.FullPath);
            }
            return remote.Link.ForClient();
        }

        public ISharingOutside GetSharingOutside(IBardVisualRemotePath element)
        {
            RemoteElement remote = Queries.Check(Queries.Find(element));
            return remote.Link == null ? null : remote.Link.ForClient();
        }

        /// <summary>Takes the expiry date, and the password where it was changed (none where it is not set).</summary>
        public ISharingOutside EditSharingOutside(ISharingOutside sharing)
        {
            SharingOutside link = LinkOf(sharing.SharingId);
            link.ExpirationDate = sharing.ExpirationDate;
            if (sharing.HasPasswordChanged)
            {
                link.Password = sharing.IsPasswordSet && !string.IsNullOrEmpty(sharing.Password) ? sharing.Password : null;
                link.IsPasswordSet = link.Password != null;
            }
            Report("public link " + link.SharingLink + " changed");
            return link.ForClient();
        }

        public void DeleteFileSharing(long sharingId)
        {
            SharingOutside link = LinkOf(sharingId);
            RemoteElement remote = Account.Root.Descendants().First(element => element.Link == link);
            remote.Link = null;
            Report("public link removed: " + remote.FullPath);
        }

        public void SetFilePrivileges(IFileSystemHandle element, IFilePermissions permissions)
        {
            RemoteElement remote = Own(Queries.Find(element.GetInternalPath()));
            remote.ReadGroups = permissions.ReadGroups.ToList();
            remote.WriteGroups = permissions.WriteGroups.ToList();
            Report(string.Format("groups of {0}: read {1}; write {2}", remote.FullPath, string.Join(", ", remote.ReadGroups), string.Join(", ", remote.WriteGroups)));
        }

        /// <summary>The owner is the account or one of its sub-users.</summary>
        public void ChangeFileOwner(IFileSystemHandle element, string owner)
        {
            RemoteElement remote = Own(Queries.Find(element.GetInternalPath()));
            if (owner != Account.Login && !Queries.GetAccountSubusers().Contains(owner))
                throw new FileSystemElementException(owner + " is no user of the account");
            remote.PermissionsOwner = owner;
            Report("owner of " + remote.FullPath + ": " + owner);
        }

        /// <summary>The avatar of the account of that login; no data where it has none or nothing newer than lastModified.</summary>
        public IAvatar GetAvatar(string ssoUserHash, int size, DateTime? lastModified)
        {
            Account account = Owner.Administrator.Data.FindAccount(ssoUserHash);
            Avatar avatar = account == null ? null : account.Avatar;
            if (avatar == null) return new Avatar(null, null);
            return lastModified >= avatar.LastModified ? new Avatar(null, avatar.LastModified) : avatar;
        }

        public IAvatar GetUserAvatar(int size, DateTime? lastModified)
        {
            return GetAvatar(Account.Login, size, lastModified);
        }

        private IGuiProvider Gui(GuiProviderContext context)
        {
            IGuiProvider gui = Owner.GuiDispatcher.GetGui(context);
            if (gui == null) throw new InvalidOperationException("No GUI is registered for " + Account.Login);
            return gui;
        }

        /// <summary>The element, which the user may change.</summary>
        private T Writable<T>(RemoteElement element) where T : RemoteElement
        {
            Queries.Check(element);
            if (element.AccessOf(Account) != ElementAccess.Write) throw new FileSystemElementException(Language.Resource.TT_NoWritePrivilage + ": " + element.FullPath);
            var typed = element as T;
            if (typed == null) throw new FileSystemElementException(element.FullPath);
            return typed;
        }

        /// <summary>The element, which belongs to the user.</summary>
        private RemoteElement Own(RemoteElement element)
        {
            Queries.Check(element);
            if (element.Owner != Account) throw new FileSystemElementException(Language.Resource.TT_NoWritePrivilage + ": " + element.FullPath);
            return element;
        }

        private static void CheckName(string name)
        {
            if (!IBardVisualRemotePath.IsRemotePathPartValid(name)) throw new InvalidFolderNameException(name ?? "(null)");
        }

        private void AddFolder(RemoteFolder parent, string name)
        {
            CheckName(name);
            lock (parent.Children)
            {
                if (parent.Child(name) != null) throw new FileSystemElementException(parent.FullPath + "/" + name + " exists already");
                parent.Children.Add(new RemoteFolder(parent, name));
            }
            Report("folder created: " + parent.FullPath + "/" + name);
        }

        private void Upload(RemoteFolder folder, string local, OverwriteQuestion question, int begun)
        {
            var session = (TransferSession)Owner.UploadSession;
            if (session.Stopped(begun))
                return;
            string name = Path.GetFileName(local.TrimEnd(Path.DirectorySeparatorChar));
            RemoteElement existing = folder.Child(name);
            if (Directory.Exists(local))
            {
                var target = existing as RemoteFolder;
                if (target == null)
                {
                    AddFolder(folder, name);
                    target = (RemoteFolder)folder.Child(name);
                }
                foreach (string entry in Directory.GetFileSystemEntries(local))
                {
                    Upload(target, entry, question, begun);
                }
                return;
            }
            if (existing is RemoteFolder || (existing != null && !question.Allows(name)))
                return;
            byte[] content = File.ReadAllBytes(local);
            DateTime modified = File.GetLastWriteTime(local);
            session.Count(1, content.Length);
            if (session.Transfer(begun, content.Length, () => folder.StoreFile(name, content, modified)))
                Report("uploaded " + local + " to " + folder.FullPath + "/" + name);
        }

        private void Download(RemoteElement element, string local, GuiProviderContext context)
        {
            IGuiProvider gui = Owner.GuiDispatcher.GetGui(context);
            var files = new List<KeyValuePair<string, FileVersion>>();
            Collect(element, local, files);
            WriteLocal(files, new OverwriteQuestion(gui == null ? null : (Func<string, FilesSequenceUserQueryResult>)gui.ShowDownloadOverwriteGui), gui);
        }

        /// <summary>The files that writing the element at the local path writes, by their local paths; the folders are made on the way.</summary>
        private void Collect(RemoteElement element, string local, List<KeyValuePair<string, FileVersion>> files)
        {
            var folder = element as RemoteFolder;
            if (folder == null)
            {
                files.Add(new KeyValuePair<string, FileVersion>(local, ((RemoteFile)element).Current));
                return;
            }
            Directory.CreateDirectory(local);
            foreach (RemoteElement child in folder.ChildrenNow().Where(child => child.AccessOf(Account) != ElementAccess.None))
            {
                Collect(child, Path.Combine(local, child.Name), files);
            }
        }

        /// <summary>
        /// The files are counted in the download session before the GUI follows it (the GUI closes
        /// its view of a quick download once the session is idle); each is then written where the
        /// user allows it.
        /// </summary>
        private void WriteLocal(List<KeyValuePair<string, FileVersion>> files, OverwriteQuestion question, IGuiProvider gui)
        {
            var session = (TransferSession)Owner.DownloadSession;
            int begun = session.Begin();
            session.Count(files.Count, files.Sum(file => (long)file.Value.Content.Length));
            if (gui != null) gui.ShowNewQuickDownloadGui(Owner.DownloadSession);
            foreach (KeyValuePair<string, FileVersion> file in files)
            {
                string local = file.Key;
                FileVersion version = file.Value;
                if (session.Stopped(begun) || File.Exists(local) && !question.Allows(local))
                {
                    session.Count(-1, -version.Content.Length);
                    continue;
                }
                bool done = session.Transfer(begun, version.Content.Length, () =>
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(local));
                    File.WriteAllBytes(local, version.Content);
                    File.SetLastWriteTime(local, version.Modified);
                });
                if (done) Report("downloaded to " + local);
            }
        }

        /// <summary>The version that the client's copy stands for (stored at the same moment, of the same size).</summary>
        private static FileVersion Version(RemoteFile file, IRemoteFileVersionData version)
        {
            lock (file.Versions)
            {
                FileVersion found = file.Versions.FirstOrDefault(v => v.Stored == version.ServerCreationDate && v.Content.Length == version.Size);
                if (found == null) throw new FileSystemElementNotFoundException(file.FullPath + ": no such version");
                return found;
            }
        }

        private SharingOutside LinkOf(long sharingId)
        {
            SharingOutside link = Account.Root.Descendants().Select(element => element.Link).FirstOrDefault(l => l != null && l.SharingId == sharingId);
            if (link == null) throw new FileSystemElementNotFoundException("No public link " + sharingId);
            return link;
        }
    }
}
