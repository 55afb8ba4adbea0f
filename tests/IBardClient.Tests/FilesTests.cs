using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using IBardClient.Tests.Helpers;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication;
using IBardHighLevel.UserActionsFacadeHelpers;
using iBardWpfClient.Common.Commands;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Models.Avatar;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.Items.Tree;
using iBardWpfClient.ViewModels.Modals.Actions.FileProperties;
using iBardWpfClient.ViewModels.Workspaces.Data;
using StandInService;
using Themes.ViewModels.Tree;
using Xunit;

namespace IBardClient.Tests
{
    /// <summary>
    /// The remote files jobs (E1-E15). The data workspaces and the dialogs are WPF view models that
    /// do not load under Mono, so the tests join the commands, tree nodes and services as
    /// DataInIBardBaseVM and the dialogs join them.
    /// </summary>
    public class FilesTests : IDisposable
    {
        /// <summary>
        /// Prefix of every remote path: Remote builds paths from it, and Select's callers prepend
        /// it by hand.
        /// </summary>
        private const string Root = "/demo@example.com";
        private readonly AppSession _session = new AppSession();
        /// <summary>
        /// A GUID in "N" format is 32 hex digits with no dashes, so parallel or repeated runs never
        /// share a folder.
        /// </summary>
        private readonly string _local = Path.Combine(Path.GetTempPath(), "iBard-files-" + Guid.NewGuid().ToString("N"));
        private readonly RemoteFileCommands _commands;
        private readonly RemoteNodesStandardTreeHelper _helper;
        /// <summary>
        /// Stays null until Select runs. The commands see it only through the delegate passed to
        /// their constructor.
        /// </summary>
        private RemoteFileGroupDescriptor _selection;

        public FilesTests()
        {
            // The folder must exist before LocalFile writes into it and before downloads or
            // restores use it as a target.
            Directory.CreateDirectory(_local);
            ServiceFacade facade = _session.Facade;
            // The final argument is a delegate read at call time, so later Select calls change
            // what the commands see without rebuilding them.
            _commands = new RemoteFileCommands(facade.TaskManagementFacade, facade.SynchronizationDatabase, facade.UserActionsFacade,
                facade.UserQueriesFacade, ModelContainer.Resolve<IGuiProvider>(), parameter => _selection);
            // Every tree node built from this helper lists the session user's elements through the
            // same query facade.
            _helper = new RemoteNodesStandardTreeHelper(facade.UserQueriesFacade);
        }

        public void Dispose()
        {
            _session.Dispose();
            // The recursive delete removes everything the test wrote or restored into the folder.
            Directory.Delete(_local, true);
        }

        private IUserQueriesFacade Queries
        {
            get { return _session.Facade.UserQueriesFacade; }
        }

        private static IBardVisualRemotePath Remote(string path)
        {
            // For example, Remote("/Documents") wraps Root followed by "/Documents".
            return IBardVisualRemotePath.Wrap(Root + path);
        }

        private RemoteElement Element(string path)
        {
            // The path is relative to the account root and has no leading slash, as in
            // "Documents/notes.txt".
            return _session.Account.Root.Find(path);
        }

        /// <summary>Runs the command as a toolbar button does, on this thread; gives its outcome.</summary>
        private RemoteFileCommand.Result Run(RemoteFileCommandTag tag, object parameter)
        {
            // Looks up the command registered for the tag and runs it as a toolbar button would.
            return Run(_commands[tag], parameter);
        }

        private static RemoteFileCommand.Result Run(RemoteFileCommand command, object parameter)
        {
            // Stays null if the command never raises Executed before Execute returns. Tests pass
            // the Result straight to Assert.True, which relies on its conversion to bool.
            RemoteFileCommand.Result outcome = null;
            RemoteFileCommand.ExecutedEventHandler executed = (sender, args) => outcome = args.Outcome;
            command.Executed += executed;
            command.Execute(parameter, false);
            // Unhooking the handler keeps repeated runs of the same command from stacking up
            // handlers.
            command.Executed -= executed;
            return outcome;
        }

        private static List<IBardVisualRemotePath> Paths(params string[] paths)
        {
            // Each relative path gets Root in front, giving the full remote paths the commands
            // take as a parameter.
            return paths.Select(Remote).ToList();
        }

        /// <summary>The selection as DataInIBardBaseVM describes it: the opened folder and the selected items (full paths).</summary>
        private void Select(string opened, params string[] items)
        {
            // Unlike Remote, the opened path is used exactly as given, so callers pass full paths
            // or "/" for the virtual top level.
            var parent = new RemoteFileDescriptor(Queries, IBardVisualRemotePath.Wrap(opened));
            var selected = items.Select(item => new RemoteFileDescriptor(Queries, IBardVisualRemotePath.Wrap(item))).ToList();
            // With no items, both the selected list and the focused item are null, because
            // FirstOrDefault of an empty list returns null.
            _selection = new RemoteFileGroupDescriptor(parent, selected.Count == 0 ? null : selected, selected.FirstOrDefault());
        }

        private bool CanExecute(RemoteFileCommandTag tag)
        {
            // A null parameter makes the decision rest entirely on the selection delegate, and so
            // on the last Select call.
            return _commands[tag].CanExecute(null);
        }

        private string LocalFile(string name, string content)
        {
            string path = Path.Combine(_local, name);
            // Overwrites any existing file of the same name. Returns the full path, which callers
            // hand to Upload or BackedUp.
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>As UploadFileCommand calls the service once its file dialog (WPF) gives the files.</summary>
        private void Upload(string folder, params string[] files)
        {
            // Disposing the handle after the call only releases it; the copy has already been
            // started by then.
            using (IFileSystemHandle parent = Queries.ObtainFileSystemHandle(Remote(folder)))
            {
                // Each local path is wrapped as an IBardLocalPath, and the description asks for no
                // encryption.
                _session.Facade.UserActionsFacade.CopyToIBard(parent.GetRemotePath(), files.Select(IBardLocalPath.Wrap).ToArray(), AddItemEffect.ItemsAdded,
                    new RemoteFileDescription(EncryptionType.None, false, false), false, GuiProviderContext.InteractiveGui, null);
            }
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Uses a limit of 2000 rather than the default that SettingsTests relies on.
            AppSession.WaitFor(condition, 2000);
        }

        [Fact]
        public void BrowsingOpensFoldersFromTheUsersRootAndGoesUp()
        {
            // The fixture's user root holds Documents and then Backup. Documents holds only
            // notes.txt, whose text "Meeting at ten." is 15 characters long, hence the size 15.
            var root = new UserRootNode(_helper);
            Assert.Equal(new[] { "Documents", "Backup" }, root.SubNodes.Select(node => node.Name));
            var documents = (RemoteNode)_helper.FindNode(Remote("/Documents"));
            ITreeNode notes = documents.SubNodes.Single();
            Assert.Equal("notes.txt", notes.Name);
            Assert.Equal(15, notes.Size);
            Assert.Same(root, documents.Parent);

            _session.Account.Root.GetOrCreateFolder("Documents/Drafts");
            documents.Refresh();
            Assert.Equal(new[] { "Drafts", "notes.txt" }, documents.SubNodes.Select(node => node.Name));
        }

        [Fact]
        public void SortersPutFoldersFirstByNameAndFilesBySize()
        {
            // The first file is 29 bytes, larger than notes.txt at 15, and the second is 0 bytes.
            // This gives SizeSorter three distinct file sizes.
            Upload("/Documents", LocalFile("a.txt", "content longer than the notes"), LocalFile("0 bytes.txt", ""));
            _session.Account.Root.GetOrCreateFolder("Documents/Zeta");
            var documents = (RemoteNode)new UserRootNode(_helper).SubNodes.First();
            var items = documents.SubNodes.Select(node => new DataInIBardBaseVM.RemoteNodeInfo(node, null)).ToList();

            // Folders come first, even Zeta, and files follow by name: "0 bytes.txt", then
            // "a.txt", then "notes.txt".
            items.Sort(new NameSorter().Compare);
            Assert.Equal(new[] { "Zeta", "0 bytes.txt", "a.txt", "notes.txt" }, items.Select(item => item.TreeNode.Name));
            items.Sort(new SizeSorter().Compare);
            // The folder and the empty file weigh the same; the other files follow by size.
            Assert.Equal(new[] { "notes.txt", "a.txt" }, items.Skip(2).Select(item => item.TreeNode.Name));
        }

        [Fact]
        public void SharedByMeAndWithMeListTheSharesWithTheUsersAvatars()
        {
            // Nodes for elements the session user shares out. Documents is shared to the second
            // account in the fixture, while Backup has no SharedTo at all.
            var byMe = new UserSharingByNode(_helper);
            var documents = (ISharedTreeNode)byMe.SubNodes.First(node => node.Name == "Documents");
            Assert.Equal("busy@example.com", documents.SharedTo.SharedToInfos.Single().Email);
            Assert.Null(((ISharedTreeNode)byMe.SubNodes.First(node => node.Name == "Backup")).SharedTo);

            // Lists elements other accounts share with this user. The path keeps the owner's root,
            // not this user's Root.
            var withMe = new UserSharingWithNode(new RemoteNodesStandardTreeHelper(Queries));
            var projects = (ISharedTreeNode)withMe.SubNodes.Single();
            Assert.Equal("/busy@example.com/Projects", projects.RemotePath.FullPath);
            Assert.Equal("busy@example.com", projects.SharedBy.Email);
            Assert.Equal("plan.txt", projects.SubNodes.Single().Name);

            var avatars = new AvatarsCache(_session.Facade.UserActionsFacade);
            // Avatars are keyed by the sharer's SSOUserHash.
            byte[] avatar = avatars.GetAvatar(projects.SharedBy.SSOUserHash, 38);
            Assert.Equal(0x89, avatar[0]);
            // After Refresh the cache returns the same bytes. A user the service doesn't know
            // yields null, not an exception.
            avatars.Refresh();
            Assert.Equal(avatar, avatars.GetAvatar(projects.SharedBy.SSOUserHash, 38));
            Assert.Null(avatars.GetAvatar("nobody@example.com", 38));
        }

        /// <summary>The user's facade over a connection that drops once Dropped is set.</summary>
        private class DroppingConnection : RealProxy
        {
            /// <summary>
            /// The real facade. Every call is forwarded to it while the connection is up.
            /// </summary>
            private readonly MarshalByRefObject _facade;

            public DroppingConnection(IUserActionsFacade facade)
                : base(typeof(IUserActionsFacade))
            {
                // The cast throws unless the facade is a MarshalByRefObject, which
                // RemotingServices.ExecuteMessage requires.
                _facade = (MarshalByRefObject)facade;
            }

            public bool Dropped { get; set; }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                // When dropped, the transparent proxy throws the RemotingException carried in the
                // ReturnMessage at the caller. Otherwise the call runs on the real facade.
                return Dropped ? new ReturnMessage(new RemotingException("The connection was closed."), call) : RemotingServices.ExecuteMessage(_facade, call);
            }
        }

        [Fact]
        public void AvatarsStayAsTheyWereWhenTheServiceCannotBeReached()
        {
            var connection = new DroppingConnection(_session.Facade.UserActionsFacade);
            // The cache reaches the service only through the proxy, so setting Dropped cuts it off
            // completely.
            var avatars = new AvatarsCache((IUserActionsFacade)connection.GetTransparentProxy());
            // This fetch succeeds while the connection is up and fills the cache.
            byte[] avatar = avatars.GetAvatar("busy@example.com", 38);
            connection.Dropped = true;

            // This refresh fails on every call, but it must leave the cached avatar as it was.
            avatars.Refresh();

            Assert.Equal(avatar, avatars.GetAvatar("busy@example.com", 38));
            // The user's own avatar was never fetched before the drop, so nothing is cached for it
            // and the result is null.
            Assert.Null(avatars.GetUserAvatar(96));
        }

        [Fact]
        public void DownloadWritesTheSelectedElementsIntoTheChosenFolder()
        {
            // Answers are keyed by the GUI method's name. This key answers the folder picker of
            // the download.
            _session.Gui.Answers["GetPathToRestoreTo"] = _local;
            Assert.True(Run(RemoteFileCommandTag.Download, Paths("/Documents/notes.txt")));

            Assert.Equal("Meeting at ten.", File.ReadAllText(Path.Combine(_local, "notes.txt")));
            // A single quick-download window and one transferred file show that the download ran
            // once.
            Assert.Single(_session.Gui.CallsOf("ShowNewQuickDownloadGui"));
            Assert.Equal(1, _session.Facade.DownloadSession.CurrentStatistics.TransferredFilesCount);
        }

        [Fact]
        public void AddFolderCreatesTheNamedFolderInTheOpenedFolder()
        {
            // The name the add-folder dialog returns. The parameter is the opened folder itself,
            // not a list of paths.
            _session.Gui.Answers["ShowAddElementDialog"] = "Reports";
            RemoteFileCommand.Result outcome = Run(RemoteFileCommandTag.AddFolder, Remote("/Documents"));

            Assert.True(outcome);
            // On success the Result's State holds the new folder's name.
            Assert.Equal("Reports", outcome.State);
            Assert.Contains("Reports", new UserRootNode(_helper).SubNodes.First().SubNodes.Select(node => node.Name));
        }

        [Fact]
        public void RenameGivesTheElementTheNewName()
        {
            _session.Gui.Answers["ShowRenameElementDialog"] = "minutes.txt";
            Assert.True(Run(RemoteFileCommandTag.Rename, Paths("/Documents/notes.txt")));

            Assert.Equal("minutes.txt", ((RemoteFolder)Element("Documents")).Children.Single().Name);
            // The rename dialog receives the element's current name as its first argument.
            Assert.Equal("notes.txt", _session.Gui.CallsOf("ShowRenameElementDialog").Single()[0]);
        }

        [Fact]
        public void RenameRefusesAnEmptyOrTakenName()
        {
            // Creates a folder Old, so the second answer, "old", clashes with an existing name
            // that differs only in letter case.
            _session.Account.Root.GetOrCreateFolder("Documents/Old");
            _session.Gui.Answers["ShowRenameElementDialog"] = "";
            Run(RemoteFileCommandTag.Rename, Paths("/Documents/notes.txt"));
            _session.Gui.Answers["ShowRenameElementDialog"] = "old";
            Run(RemoteFileCommandTag.Rename, Paths("/Documents/notes.txt"));

            // The errors arrive in run order: the empty name first, then the taken one. After
            // both, the file still has its old name.
            var errors = _session.Gui.CallsOf("ShowErrorMessage").Select(args => args[0]).ToList();
            Assert.IsType<InvalidFolderNameException>(errors[0]);
            Assert.Equal(Language.Resource.RenameFailed, ((InvalidOperationException)errors[1]).Message);
            Assert.NotNull(Element("Documents/notes.txt"));
        }

        /// <summary>The delete box is a WPF window: this command stands for the user who confirms it.</summary>
        private class ConfirmedDeleteCommand : DeleteCommand
        {
            protected override Result BeginExecuteInternal(IList<IFileSystemHandle> objects)
            {
                // Reports the deletion as confirmed without showing the WPF confirmation box.
                return new Result(true);
            }
        }

        [Fact]
        public void DeleteRemovesTheConfirmedElementsFromTheTree()
        {
            // Commands is set so that the subclass reaches the same facade and services as the
            // other commands.
            var delete = new ConfirmedDeleteCommand { Commands = _commands };
            Assert.True(Run(delete, Paths("/Documents", "/Backup")));

            Assert.Empty(_session.Account.Root.Children);
            // Once deleted, the path can no longer be resolved to a handle.
            Assert.Throws<IBardCoreStructure.FunctionalSubsystems.Exceptions.FileSystemElementNotFoundException>(() => Queries.ObtainFileSystemHandle(Remote("/Documents")));
        }

        /// <summary>A file task of a local file or folder of this test whose backup ran.</summary>
        private SyncRoot BackedUp(string local)
        {
            // The root backs the local path up into the remote Backup folder and is registered
            // with the account.
            var root = new SyncRoot { Id = Account.NextId(), LocalPath = IBardLocalPath.Wrap(local), TargetRemotePath = Remote("/Backup") };
            _session.Account.Roots.Add(root);
            // Running the backup puts the file or folder under Backup and marks it as synchronized
            // there.
            _session.Account.RunBackup(root);
            return root;
        }

        [Fact]
        public void StopBackingUpRemovesTheTaskThatBacksTheElementUp()
        {
            SyncRoot root = BackedUp(LocalFile("budget.txt", "1200"));
            // The opened folder and the selected file are the ones this backup produced.
            Select(Root + "/Backup", Root + "/Backup/budget.txt");
            Assert.True(CanExecute(RemoteFileCommandTag.DisableBackup));

            Assert.True(Run(RemoteFileCommandTag.DisableBackup, Paths("/Backup/budget.txt")));
            // Besides removing the root, the command leaves the remote copy no longer
            // synchronized.
            Assert.DoesNotContain(root, _session.Account.Roots);
            Assert.False(Queries.IsSynchronized(Remote("/Backup/budget.txt")));
        }

        [Fact]
        public void CommandsRefuseVirtualSynchronizedAndReadOnlyElements()
        {
            // A plain file in an ordinary folder can be edited, but backup-only commands are
            // refused because nothing backs it up.
            Select(Root + "/Documents", Root + "/Documents/notes.txt");
            Assert.True(CanExecute(RemoteFileCommandTag.AddFolder) && CanExecute(RemoteFileCommandTag.UploadFile));
            Assert.True(CanExecute(RemoteFileCommandTag.Rename) && CanExecute(RemoteFileCommandTag.Delete));
            Assert.False(CanExecute(RemoteFileCommandTag.DisableBackup) || CanExecute(RemoteFileCommandTag.RecoverToOrginalLocation));

            string folder = Directory.CreateDirectory(Path.Combine(_local, "Budget")).FullName;
            File.WriteAllText(Path.Combine(folder, "q1.txt"), "300");
            // Inside a backed-up folder, structural edits are refused, while recovery to the
            // original location becomes possible.
            BackedUp(folder);
            Select(Root + "/Backup/Budget", Root + "/Backup/Budget/q1.txt");
            Assert.False(CanExecute(RemoteFileCommandTag.AddFolder) || CanExecute(RemoteFileCommandTag.Rename));
            Assert.True(CanExecute(RemoteFileCommandTag.RecoverToOrginalLocation));

            // "/" opened with the user root selected is the virtual top level: it can't be added
            // to, renamed or deleted.
            Select("/", Root);
            Assert.False(CanExecute(RemoteFileCommandTag.AddFolder) || CanExecute(RemoteFileCommandTag.Rename) || CanExecute(RemoteFileCommandTag.Delete));

            // Another account shares Projects with this user, so the element belongs to that
            // account.
            _session.Administrator.Data.FindAccount("busy@example.com").Root.Find("Projects").Share("demo@example.com", false);
            Select("/busy@example.com/Projects", "/busy@example.com/Projects/plan.txt");
            // On the other account's share, only Download stays allowed: no edits, sharing or
            // permissions.
            Assert.False(CanExecute(RemoteFileCommandTag.AddFolder) || CanExecute(RemoteFileCommandTag.Rename) || CanExecute(RemoteFileCommandTag.Delete));
            Assert.False(CanExecute(RemoteFileCommandTag.ShowSharingProperties) || CanExecute(RemoteFileCommandTag.ShowPermissions));
            Assert.True(CanExecute(RemoteFileCommandTag.Download));
        }

        [Fact]
        public void RestoreToTheOriginalLocationWritesTheBackedUpFileBack()
        {
            SyncRoot root = BackedUp(LocalFile("budget.txt", "1200"));
            // Deleting the local file makes the restore recreate it.
            File.Delete(root.LocalPath.FullPath);

            Assert.True(Run(RemoteFileCommandTag.RecoverToOrginalLocation, Paths("/Backup/budget.txt")));
            Assert.Equal("1200", File.ReadAllText(root.LocalPath.FullPath));

            // notes.txt was never backed up, so it has no original location. The error is shown
            // rather than thrown.
            Run(RemoteFileCommandTag.RecoverToOrginalLocation, Paths("/Documents/notes.txt"));
            Assert.IsType<FileSystemElementException>(_session.Gui.CallsOf("ShowErrorMessage").Single()[0]);
        }

        [Fact]
        public void RestoreToAChosenFolderWritesTheFolderAndItsFilesThere()
        {
            _session.Gui.Answers["GetPathToRestoreTo"] = _local;
            // The whole folder is restored under the chosen folder, keeping its own name as a
            // subfolder.
            Assert.True(Run(RemoteFileCommandTag.RecoverToSpecifiedLocation, Paths("/Documents")));

            Assert.Equal("Meeting at ten.", File.ReadAllText(Path.Combine(_local, "Documents", "notes.txt")));
        }

        [Fact]
        public void PropertiesOpenTheFormWithTheElementAndWhereItIsBackedUpFrom()
        {
            SyncRoot root = BackedUp(LocalFile("budget.txt", "1200"));
            Assert.True(Run(RemoteFileCommandTag.Properties, Paths("/Backup/budget.txt")));

            // The recorded arguments are the element's path first and its IFile second.
            object[] form = _session.Gui.CallsOf("ShowFilePropertiesForm").Single();
            var file = (IFile)form[1];
            Assert.Equal(Root + "/Backup/budget.txt", ((IBardVisualRemotePath)form[0]).FullPath);
            // The backed-up text "1200" is 4 bytes.
            Assert.Equal(4, file.Size);
            Assert.True(file.IsSynchronized && file.AdditionDate.HasValue);
            Assert.Equal(root.LocalPath, Queries.GetSynchronizedElement((IBardVisualRemotePath)form[0]).LocalPath);
            // An element with no backup has no synchronized element, so the query gives null.
            Assert.Null(Queries.GetSynchronizedElement(Remote("/Documents")));
        }

        [Fact]
        public void PermissionsFormSavesTheGroupsAndTheOwner()
        {
            // The GUI that the login registers opens the form, whose view model is registered after login.
            _session.Facade.RegisterProvider(new iBardWpfClient.Common.Remoting.WpfGuiProvider(System.Windows.Threading.Dispatcher.CurrentDispatcher));
            // The command opens the real WPF form through the provider above, on the current
            // dispatcher.
            VMContainer.RegisterViewModel<FilePermissionsVM, FilePermissionsVM>();
            FilePermissionsVM form = null;
            // An AutoResetEvent resets after each successful wait, so the second open waits for a
            // fresh load.
            var loaded = new AutoResetEvent(false);
            // Each open creates a new view model, and this handler catches it before its data
            // loads.
            VMContainer.Resolve<iBardWpfClient.ViewModels.General.MultipleVMs<FilePermissionsVM>>().VMCreated += (sender, args) =>
            {
                form = args.ItemVm;
                form.AllDataLoaded += (s, a) => loaded.Set();
            };
            Action open = () =>
            {
                // The form loads in the background; the test fails if it hasn't loaded within
                // 5000.
                Assert.True(Run(RemoteFileCommandTag.ShowPermissions, Paths("/Documents")));
                Assert.True(loaded.WaitOne(5000));
            };

            open();
            Assert.Equal(new[] { "demo@example.com", "anna@example.com" }, form.Owners);
            Assert.Equal("demo@example.com", form.Owner);
            form.Groups.Single(group => group.Name == "Sales").CanWrite = true;
            form.Owner = "anna@example.com";
            // Saving also closes the form, as the IsOpened check shows.
            form.SaveCommand.Execute(null);
            Assert.False(form.IsOpened);

            // Reopening builds a new form, which shows what the save stored.
            open();
            Assert.Equal("anna@example.com", form.Owner);
            // Sales now reads and writes, while Accounting stays fully off.
            Assert.Equal(new[] { "Accounting False False", "Sales True True" }, form.Groups.Select(group => group.Name + " " + group.CanRead + " " + group.CanWrite));
        }

        [Fact]
        public void PreviousVersionsAreListedDownloadedAndRemoved()
        {
            string file = LocalFile("plan.txt", "v1");
            Upload("/Backup", file);
            File.WriteAllText(file, "v2");
            // The second upload has new content, so exactly one previous version (v1) is kept.
            Upload("/Backup", file);
            Assert.True(Run(RemoteFileCommandTag.ShowPreviousVersions, Paths("/Backup/plan.txt")));
            // The third recorded argument is the collection of versions.
            Assert.Single((ICollection<IRemoteFileVersionData>)_session.Gui.CallsOf("ShowFilePropertiesForm").Single()[2]);

            var versioning = ModelContainer.Resolve<VersioningService>();
            IRemoteFileVersionData previous = versioning.GetVersionsByPath(Remote("/Backup/plan.txt")).Single();
            string folder = Directory.CreateDirectory(Path.Combine(_local, "versions")).FullName;
            _session.Gui.Answers["GetPathToRestoreTo"] = folder;
            // The version is downloaded into the folder answered for GetPathToRestoreTo. The
            // download runs asynchronously, so the test waits for the file to appear.
            versioning.DownloadVersion(Remote("/Backup/plan.txt"), previous);
            WaitFor(() => File.Exists(Path.Combine(folder, "plan.txt")));
            Assert.Equal("v1", File.ReadAllText(Path.Combine(folder, "plan.txt")));

            versioning.RemoveVersion(Remote("/Backup/plan.txt"), previous);
            // Removing a version is asynchronous as well, so the test polls until the list is
            // empty.
            WaitFor(() => !versioning.GetVersionsByPath(Remote("/Backup/plan.txt")).Any());
        }

        [Fact]
        public void VersioningOffKeepsNoPreviousVersionsAndOnKeepsThemAgain()
        {
            string file = LocalFile("plan.txt", "v1");
            Upload("/Backup", file);
            // The same file is uploaded twice, so the stored file has a version history to act on.
            Upload("/Backup", file);
            var stored = (RemoteFile)Element("Backup/plan.txt");

            // After versioning is turned off, one entry remains, and a further upload adds none.
            Assert.True(Run(RemoteFileCommandTag.DisableVersioning, Paths("/Backup")));
            Assert.Single(stored.Versions);
            Upload("/Backup", file);
            Assert.Single(stored.Versions);
            Assert.False(ModelContainer.Resolve<VersioningService>().IsVersioned(Remote("/Backup/plan.txt")));

            // Once versioning is back on, the next upload adds an entry, making two. Removing all
            // previous versions brings it back to one.
            Assert.True(Run(RemoteFileCommandTag.EnableVersioning, Paths("/Backup")));
            Upload("/Backup", file);
            Assert.Equal(2, stored.Versions.Count);
            Assert.True(Run(RemoteFileCommandTag.RemoveAllPreviousVersions, Paths("/Backup/plan.txt")));
            Assert.Single(stored.Versions);
        }

        [Fact]
        public void SharingWithAnotherUserShowsTheElementUnderItsSharedWithMe()
        {
            Assert.True(Run(RemoteFileCommandTag.ShowSharingProperties, Paths("/Backup")));
            // The first recorded argument is the actions object that the sharing form works
            // through.
            var actions = (IShareElementActions)_session.Gui.CallsOf("ShowItemSharingGui").Single()[0];
            // The sharing form, as the GUI that the service calls back opens it; the user acts once it has loaded.
            _session.Open<iBardWpfClient.Services.Providers.CurtainControllersFactory>();
            var form = VMContainer.Resolve<iBardWpfClient.ViewModels.Modals.Actions.ShareFileVM>();
            // Registering this instance makes the provider open this very form rather than resolve
            // a new one.
            VMContainer.RegisterInstance(form);
            var gui = new iBardWpfClient.Common.Remoting.WpfGuiProvider(System.Windows.Threading.Dispatcher.CurrentDispatcher);

            gui.ShowItemSharingGui(actions);
            // The form loads the current sharings asynchronously, and the commands are used only
            // once IsBusy clears.
            WaitFor(() => !form.IsBusy);
            form.UserLogin = "busy@example.com";
            form.AddUserCommand.Execute(null);
            form.SaveAndCloseCommand.Execute(null);

            // Logs on as the account the element was shared with, to see the share from that
            // account's side.
            ServiceFacade busy = _session.Administrator.LogonAccount(_session.Administrator.Data.FindAccount("busy@example.com"), "S-1-5-21-1002");
            var withBusy = new UserSharingWithNode(new RemoteNodesStandardTreeHelper(busy.UserQueriesFacade));
            // Documents was already shared with that account in the fixture, so Backup appears
            // after it.
            Assert.Equal(new[] { "Documents", "Backup" }, withBusy.SubNodes.Select(node => node.Name));

            gui.ShowItemSharingGui(actions);
            WaitFor(() => !form.IsBusy);
            form.RemoveSharing.Execute(form.Sharings.Single(user => user.Login == "busy@example.com"));
            form.SaveAndCloseCommand.Execute(null);
            // The node keeps its earlier list until Refresh, after which only the fixture's share
            // remains.
            withBusy.Refresh();
            Assert.Equal(new[] { "Documents" }, withBusy.SubNodes.Select(node => node.Name));
        }

        [Fact]
        public void PublicLinkIsMadeGivenAPasswordAndAnExpiryAndRemoved()
        {
            var sharing = ModelContainer.Resolve<ShareService>();
            ISharingOutside link = sharing.ShareOutside(Remote("/Documents/notes.txt"));
            Assert.StartsWith("https://www.example.com/s/", link.SharingLink);

            link.Password = "secret";
            // Both flags are set so that the edit sends the new password.
            link.IsPasswordSet = link.HasPasswordChanged = true;
            link.ExpirationDate = new DateTime(2030, 1, 31);
            sharing.EditSharingOutside(link);
            ISharingOutside stored = sharing.GetSharingOutside(Remote("/Documents/notes.txt"));
            Assert.Equal(link.SharingLink, stored.SharingLink);
            Assert.True(stored.IsPasswordSet);
            // The stored link reports that a password is set but never returns the password
            // itself.
            Assert.Null(stored.Password);
            Assert.Equal(new DateTime(2030, 1, 31), stored.ExpirationDate);

            sharing.DeleteFileSharingOutsidde(stored.SharingId);
            // Once the link is deleted by its id, the path has no outside sharing.
            Assert.Null(sharing.GetSharingOutside(Remote("/Documents/notes.txt")));
        }
    }
}
