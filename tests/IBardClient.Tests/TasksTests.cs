/*
 * These tests drive the client's task view models over an AppSession opened by Start: the tasks'
 * services, a main window and a collector of every message box the client creates. Dialog
 * registers a dialog instance and plays the user's part when it raises Opened, and Rows builds the
 * Tasks tab's flat list of rows. Each test acts through commands and services, then checks the
 * account's roots, tasks, schedules, filters and credentials. It uses WaitFor where the result
 * comes later than the command. Shown is static and cleared at each Start, so a test that expects
 * several boxes waits for all of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IBardClient.Tests.Helpers;
using IBardCommon.Paths;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems.CredentialsStore;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.TaskScheduler;
using iBardWpfClient.Common.Collections;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Models.Tree;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.ViewModels.Items.ListView;
using iBardWpfClient.ViewModels.Items.Tasks;
using iBardWpfClient.ViewModels.Items.TaskScheduler;
using iBardWpfClient.ViewModels.Items.Tree;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.ViewModels.Wizards;
using iBardWpfClient.ViewModels.Wizards.DBBackup;
using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;
using iBardWpfClient.ViewModels.Wizards.FilesSynchronizationVM;
using iBardWpfClient.ViewModels.Wizards.NetworkBackupVM;
using iBardWpfClient.ViewModels.Workspaces;
using StandInService;
using Xunit;
using FiltersTabVM = iBardWpfClient.ViewModels.Workspaces.FiltersVM;
using SchedulesTabVM = iBardWpfClient.ViewModels.Workspaces.SchedulesVM;

namespace IBardClient.Tests
{
    /// <summary>
    /// The Tasks tab, the wizards that add tasks, and the Schedules and Filters tabs over a
    /// logged-in session. Window view models can't be built by Unity under Mono (their WindowState
    /// is a WPF type), so a test registers the dialog it expects as an instance and plays the
    /// user's part when the dialog opens.
    /// </summary>
    public class TasksTests
    {
        /// <summary>
        /// Every MessageBoxVM created while a session runs, in order of creation. Each read and
        /// write takes the list's lock, because the VMCreated handler can add to it while a test
        /// polls it through WaitFor.
        /// </summary>
        private static readonly List<MessageBoxVM> Shown = new List<MessageBoxVM>();

        /// <summary>
        /// The session's services of the tasks, as AfterLoginService opens them, and the message
        /// boxes that the client shows.
        /// </summary>
        private static AppSession Start(ServiceData data = null)
        {
            // When data is given, the session is opened over it.
            // DatabaseScheduleStepOfAnAccountWithoutSchedulesOpensWithNoneSelected passes data
            // whose account has no schedules.
            var session = new AppSession(data: data);
            // The services are opened here, before Rows, Dialog or a test resolves any of them
            // from ModelContainer.
            session.Open<SchedulesService>();
            session.Open<FiltersService>();
            session.Open<BackupTasksService>();
            session.Open<FileBackupNotificationsService>();
            session.Open<DatabaseBackupNotificationsService>();
            session.Open<DialogPromptsProvider>();
            // Registered as an instance so that resolving the main window does not make Unity
            // build a window view model.
            VMContainer.RegisterInstance(new iBardWpfClient.ViewModels.Windows.MainWindowVM());
            // Boxes left from an earlier test's session are dropped, so ShownMessage reads only
            // this session's boxes.
            lock (Shown) Shown.Clear();
            var boxes = new iBardWpfClient.ViewModels.General.MultipleVMs<MessageBoxVM>();
            // The handler runs for each box that the registered MultipleVMs creates and records it
            // in Shown.
            boxes.VMCreated += (sender, args) => { lock (Shown) Shown.Add(args.ItemVm); };
            VMContainer.RegisterInstance(boxes);
            // A registered type is not built up again, so each new box is taken as it is.
            VMContainer.RegisterInstance(new MessageBoxVM());
            // The caller disposes the session with using, which closes what was opened here.
            return session;
        }

        /// <summary>The dialog as the container gives it, with what the user does once it opens.</summary>
        private static T Dialog<T>(T dialog, Action<T> user = null) where T : iBardWpfClient.ViewModels.General.BaseViewModel
        {
            // The callback is attached to Opened, so the user's steps run while the command that
            // shows the dialog is still running, and the test's asserts after that command see
            // them.
            if (user != null)
                dialog.Opened += (sender, args) => user(dialog);
            // Registered as an instance, so the client's resolve of T returns this very object.
            // The test can keep it and read its DialogResult afterwards.
            VMContainer.RegisterInstance(dialog);
            return dialog;
        }

        /// <summary>
        /// The content of the last box created, or null when no box was created. LastOrDefault
        /// gives null on an empty list, and a box whose content is still null also reads as null.
        /// </summary>
        private static string ShownMessage
        {
            get { lock (Shown) return Shown.Select(box => box.Content).LastOrDefault(); }
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls the condition through AppSession.WaitFor with a limit of 5000. The tests call
            // it wherever the client finishes its work after the command returns.
            AppSession.WaitFor(condition, 5000);
        }

        /// <summary>
        /// The rows of the Tasks tab as TasksVM lists them once the service ends a change of tasks:
        /// each server's row followed by its databases. The tab's open also reads StatusService,
        /// which needs WPF, so the tab is injected without one and its list is built on that event.
        /// </summary>
        private static List<TaskLeaf> Rows()
        {
            // The fifth argument of Inject is left null, so the tab is built without the
            // StatusService that its open would read.
            var tab = new TasksVM();
            var tasks = ModelContainer.Resolve<BackupTasksService>();
            tab.Inject(ModelContainer.Resolve<SchedulesService>(), ModelContainer.Resolve<FiltersService>(), tasks, null, ModelContainer.Resolve<ServiceClientCommon.IServiceFacade>(),
                ModelContainer.Resolve<DialogPromptsProvider>(), ModelContainer.Resolve<FileBackupNotificationsService>(),
                ModelContainer.Resolve<DatabaseBackupNotificationsService>(), new DatabaseBackupNotificationsVM(), new FileBackupNotificationsVM());
            // Raising the end of a change, with zero operations in progress, is what makes the tab
            // build Items from the service's tasks.
            tasks.OnTasksInProgressChanged(new IBardCoreStructure.FunctionalSubsystems.TasksInProgressChangedEventArgs(0));
            // The list is flattened: each top row, and for a TaskNode its children right after it.
            // With the session's tasks this gives the file task, the share, the SQL server and its
            // Sales database, at indexes 0 to 3, which the tests use. Cast throws if any row is
            // not a TaskLeaf.
            return tab.Items.SelectMany(row => new[] { row }.Concat(row is TaskNode ? ((TaskNode)row).Items : Enumerable.Empty<TaskBaseVM>())).Cast<TaskLeaf>().ToList();
        }

        private static string NewFolder(params string[] files)
        {
            // The folder name takes the first 8 hex digits of a new GUID in N format, so folders
            // of earlier runs in the temp directory are not reused.
            string folder = Path.Combine(Path.GetTempPath(), "iBard-tasks-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(folder);
            foreach (string file in files)
                File.WriteAllText(Path.Combine(folder, file), file);
            return folder;
        }

        #region Tasks tab (B1-B9)

        [Fact]
        public void TheTasksAreListedWithTheirLastAndNextRun()
        {
            // The session's tasks have not run yet. MinValue stands for no recorded run, and each
            // next run lies in the future.
            using (Start())
            {
                List<TaskLeaf> rows = Rows();

                // Trim drops the trailing space of a row whose Name is empty, as for the server
                // row "TaskSQLServerVM".
                Assert.Equal(new[] { "TaskFileVM service-data.xml", "TaskSmbVM share", "TaskSQLServerVM", "TaskDbVM Sales" }, rows.Select(row => (row.GetType().Name + " " + row.Name).Trim()));
                Assert.All(rows, row => Assert.Equal(DateTime.MinValue, row.MostRecentRunTime));
                Assert.All(rows, row => Assert.True(row.NextRunTime > DateTime.Now));
            }
        }

        [Fact]
        public void BackupNowRunsTheFileTaskAndTheDatabasesOfAServer()
        {
            using (var session = Start())
            {
                List<TaskLeaf> rows = Rows();

                // The file task runs through its own row. The server row runs through the service,
                // which backs up the server's databases, so Sales.bak appears and the Sales row
                // gets a run time.
                rows[0].BackupNow();
                ModelContainer.Resolve<BackupTasksService>().BackupNow(rows[2]);

                Assert.NotNull(session.Account.Folder("/demo@example.com/Backup").Child("service-data.xml"));
                Assert.NotNull(session.Account.Folder("/demo@example.com/Backup").Child("Sales.bak"));
                Assert.NotEqual(DateTime.MinValue, rows[0].MostRecentRunTime);
                Assert.NotEqual(DateTime.MinValue, rows[3].MostRecentRunTime);
            }
        }

        [Fact]
        public void RemovedTasksLeaveTheServiceAndTheListIsToldWhenTheChangeIsDone()
        {
            using (var session = Start())
            {
                List<TaskLeaf> rows = Rows();
                // The handler is attached after Rows, so the zero raised by Rows is not counted,
                // and only the removal's start and end are recorded.
                var counts = new List<int>();
                var tasks = ModelContainer.Resolve<BackupTasksService>();
                tasks.TasksInProgressChanged += (sender, args) => counts.Add(args.OperationsCountInProgress);

                // The file task and the Sales database are removed together, leaving the share as
                // the only root and no database task.
                tasks.RemoveTasks(new List<TaskBaseVM> { rows[0], rows[3] });

                Assert.Equal(new[] { "share" }, session.Account.Roots.Select(root => root.LocalPath.GetFileName()));
                Assert.Empty(session.Account.DatabaseTasks);
                // One change in progress while the removal runs, then zero when it ends.
                Assert.Equal(new[] { 1, 0 }, counts);
            }
        }

        [Fact]
        public void ChangedTaskPropertiesAreSavedInTheService()
        {
            using (var session = Start())
            {
                List<TaskLeaf> rows = Rows();
                var file = (TaskFileVM)rows[0];
                var database = (TaskDbVM)rows[3];
                // The filter is created straight in the synchronization database.
                // FiltersService.Open then reads it again so that its FilterDatas list includes
                // Documents.
                FilterData documents = session.Facade.SynchronizationDatabase.CreateNewFilter("Documents");
                ModelContainer.Resolve<FiltersService>().Open();
                IScheduleDescriptor weekend = ModelContainer.Resolve<SchedulesService>().FilesScheduleDatas.Single(s => s.Name == "Weekend");

                // Each setter saves on its own: no save call follows before the account is read.
                file.CurrentFilter = ModelContainer.Resolve<FiltersService>().FilterDatas.Single(f => f.Name == "Documents");
                file.ForceVSS = true;
                file.IsCompressed = true;
                file.CurrentSchedule = weekend;
                database.IsCompressed = true;
                database.CurrentSchedule = weekend;

                SyncRoot root = session.Account.Roots[0];
                // The four stored values are compared as one array, so a failure shows all of them
                // at once.
                Assert.Equal(new object[] { documents.ProfileId, true, true, weekend.ProfileId }, new object[] { root.FilterID, root.ForceVSS, root.Compression, root.ScheduleID });
                Assert.True(session.Account.DatabaseTasks[0].Compression);
                Assert.Equal(weekend.ProfileId, session.Account.DatabaseTasks[0].ScheduleId);
            }
        }

        [Fact]
        public void SqlServerTaskEditedInItsDialogKeepsTheLogonInTheCredentialsStore()
        {
            using (var session = Start())
            {
                var server = (TaskSQLServerVM)Rows()[2];
                var dialog = new ConfigureSQLServerVM();
                // The user switches the dialog to SQL Server authentication, types the logon and
                // presses OK.
                Dialog(dialog, vm =>
                {
                    vm.UseSqlServerAuthentication = true;
                    vm.SQLServerVM.Login = "sa";
                    vm.SQLServerVM.Password = "secret";
                    vm.OkCommand.Execute(null);
                });

                // The edit command opens the registered ConfigureSQLServerVM, whose callback
                // answers it before the command returns.
                server.EditTaskCommand.Execute(null);

                DatabaseServerTask stored = session.Account.ServerTasks[0];
                // CredentialsId.Value throws when the stored task has no credentials id, so the
                // test also needs one to be set.
                var credentials = (OrdinaryCredentials)session.Facade.CredentialsStore.TryFindCredentials(stored.CredentialsId.Value);
                Assert.Equal(AuthenticationType.SqlServer, stored.AuthenticationType);
                Assert.Equal("sa secret", credentials.User + " " + credentials.Password);
                Assert.True(dialog.DialogResult);
                // The server's current schedule has to be among the schedules the dialog offers.
                Assert.Contains(server.CurrentUpdateSchedule, dialog.Schedules);
            }
        }

        [Fact]
        public void TaskNotificationsSavedAreReadBack()
        {
            using (var session = Start())
            {
                // Email notification is allowed on the plan before the notifications are read.
                session.Account.Plan.CanNotifyByEmail = true;
                var service = ModelContainer.Resolve<FileBackupNotificationsService>();
                var row = (TaskNotificationsVM)Rows()[0];
                List<NotificationSettingVM> notifications = service.GetNotifications(row.TaskId.Value).ToList();
                // Email is turned on for the third setting only, and that setting is the only one
                // read back with email on.
                notifications[2].GetRawSetting().IsEmailNotification = true;

                // UpdateNotifications reports whether it saved the settings.
                Assert.True(service.UpdateNotifications(row.TaskId.Value, notifications));

                // Read twice, as a caller that counts the list and then shows it does.
                IEnumerable<NotificationSettingVM> read = service.GetNotifications(row.TaskId.Value);
                Assert.Equal(6, read.Count());
                Assert.Equal(new[] { 3 }, read.Where(n => n.GetRawSetting().IsEmailNotification).Select(n => n.TaskType));
                // Settings read back are unchanged until the user changes them.
                Assert.DoesNotContain(read, n => n.IsDirty);
            }
        }

        #endregion

        #region Wizards (C1-C7)

        [Fact]
        public void ChosenBackupTypeShowsItsWizardWhosePrevReturnsToTheChoice()
        {
            using (var session = Start())
            {
                // The backup wizard's Inject resolves this factory, so it is opened first.
                session.Open<CurtainControllersFactory>();
                // Registered with no user steps: the wizard only has to resolve this instance as
                // its current model.
                var databases = Dialog(new DBBackupControlWizardVM());
                databases.Inject(session.Facade);
                var wizard = new BackupWizardVM();
                wizard.Inject(session.Facade, ModelContainer.Resolve<BackupTasksService>(), ModelContainer.Resolve<CurtainControllersFactory>());
                // OpenDialog shows the zero step, the choice of backup type.
                wizard.OpenDialog();

                wizard.AddDatabaseBackupCommand.Execute(null);
                Assert.Same(databases, wizard.CurrentModel);
                Assert.False(wizard.IsZeroStepVisible);
                Assert.False(wizard.UnavailableActionPerformed);

                // Prev on the database wizard goes back to the choice. Choosing databases again
                // brings back the same registered instance.
                databases.PrevCommand.Execute(null);
                Assert.True(wizard.IsZeroStepVisible);
                wizard.AddDatabaseBackupCommand.Execute(null);
                Assert.False(wizard.IsZeroStepVisible);
                Assert.Same(databases, wizard.CurrentModel);
            }
        }

        [Fact]
        public void FinishedFilesWizardAddsThePickedFolderAndBacksItUp()
        {
            using (var session = Start())
            {
                session.Open<RemoteActionsService>();
                string folder = NewFolder("a.txt");
                // The tree of the files step: FilesBackupVM.OnOpen marks the tasks' folders black (its
                // walk up from them takes Windows paths only), the user ticks a folder.
                var tree = new TreeContext { TreeModel = new TreeModel() };
                // The existing task's folder is added black. GetRootFoldres with no colour lists
                // only the picked folders, so the wizard's roots hold the ticked folder alone.
                tree.TreeModel.AddRoot(session.Account.Roots[0].LocalPath.FullPath, NodeColor.Black);
                // Ticking a node adds its folder to the tree as picked.
                new BackupTreeNodeVM(null, tree, IBardLocalPath.Wrap(folder), new IBardRemoteActions.SourceAccess.MountedDriveConnections.MountedDriveConnection()).IsChecked = true;
                var wizard = new FilesBackupWizardVM();
                wizard.CommonObject = new FilesBackupWizardObject
                {
                    Roots = tree.TreeModel.GetRootFoldres(),
                    ResultSelectedPath = "/demo@example.com/Backup",
                    SelectedSchedule = new ScheduleDescriptorVM(ModelContainer.Resolve<SchedulesService>().FilesScheduleDatas[0]),
                    SelectedFilter = new iBardWpfClient.ViewModels.Items.FilterVM(ModelContainer.Resolve<FiltersService>().FilterDatas[0])
                };

                wizard.OKCommand.Execute(null);

                // The upload ends after OK returns, so the test waits for the file under a folder
                // named after the picked one.
                WaitFor(() => session.Account.Root.Find("Backup/" + Path.GetFileName(folder) + "/a.txt") != null);
                Assert.Contains(session.Account.Roots, root => root.LocalPath.FullPath == folder);
                Assert.Equal(new[] { folder }, wizard.CommonObject.Roots);
                // A finished wizard shows no message box.
                Assert.Null(ShownMessage);
            }
        }

        [Fact]
        public void OnlyFolderTickedAfterItsParentWasUntickedShowsTheParentTicked()
        {
            var tree = new TreeContext { TreeModel = new TreeModel() };
            var connection = new IBardRemoteActions.SourceAccess.MountedDriveConnections.MountedDriveConnection();
            // A share is ticked, its photos child is made under it, and then the share is
            // unticked.
            var share = new BackupTreeNodeVM(null, tree, IBardLocalPath.Wrap(@"\\fileserver\share"), connection);
            share.IsChecked = true;
            var photos = new BackupTreeNodeVM(share, tree, IBardLocalPath.Wrap(@"\\fileserver\share\photos"), connection);
            share.IsChecked = false;

            // Ticking the only child shows its parent ticked again.
            photos.IsChecked = true;

            Assert.True(share.IsChecked);
        }

        [Fact]
        public void FilesWizardThatTheServiceRefusesTellsWhy()
        {
            using (var session = Start())
            {
                session.Open<RemoteActionsService>();
                var wizard = new FilesBackupWizardVM();
                wizard.CommonObject = new FilesBackupWizardObject
                {
                    Roots = new[] { session.Account.Roots[0].LocalPath.FullPath },
                    ResultSelectedPath = "/demo@example.com/Backup",
                    SelectedSchedule = new ScheduleDescriptorVM(ModelContainer.Resolve<SchedulesService>().FilesScheduleDatas[0]),
                    SelectedFilter = new iBardWpfClient.ViewModels.Items.FilterVM(ModelContainer.Resolve<FiltersService>().FilterDatas[0])
                };

                wizard.OKCommand.Execute(null);

                WaitFor(() => ShownMessage != null);
                Assert.Contains("backed up already", ShownMessage);
            }
        }

        [Fact]
        public void NetworkWizardTestsTheConnectionAndAddsTheShareWithItsCredentials()
        {
            using (var session = Start())
            {
                session.Open<RemoteActionsService>();
                var location = new SmbBackupLocationStepVM { CommonObject = new SmbBackupWizardObject() };
                location.Open();
                // The SMB protocol is chosen and the logon is given, so the share's credentials go
                // with the task.
                location.CurrentProtocol = location.Protocols.Single(p => p.Tag == RemoteProtocol.SmbTag);
                location.SourceLocation = @"\\nas\photos";
                location.UseCredentials = true;
                location.Login = "office";
                location.UserPassword = "pw";

                // Testing the connection shows a box, which is awaited before the wizard goes on.
                location.TestConnectionCommandVM.Command.Execute(null);
                WaitFor(() => ShownMessage != null);
                var wizard = new NetworkBackupWizardVM { CommonObject = location.CommonObject };
                location.CommonObject.ResultSelectedPath = "/demo@example.com/Backup";
                location.CommonObject.SelectedSchedule = new ScheduleDescriptorVM(ModelContainer.Resolve<SchedulesService>().FilesScheduleDatas[0]);
                location.CommonObject.SelectedFilter = new iBardWpfClient.ViewModels.Items.FilterVM(ModelContainer.Resolve<FiltersService>().FilterDatas[0]);
                wizard.OKCommand.Execute(null);

                // The path is not found in the session, yet the share is still added with its
                // credentials.
                Assert.Equal(string.Format(Language.Resource.SMB_NotFoundPath, @"\\nas\photos"), ShownMessage);
                WaitFor(() => session.Account.RootsNow().Any(root => root.LocalPath.FullPath == @"\\nas\photos"));
                SyncRoot added = session.Account.RootsNow().Single(root => root.LocalPath.FullPath == @"\\nas\photos");
                // The added root's credentials id is looked up in the store, and its user must be
                // the one typed on the step.
                Assert.Equal("office", ((OrdinaryCredentials)session.Facade.CredentialsStore.TryFindCredentials(added.CredentialsId.Value)).User);
            }
        }

        [Fact]
        public void NetworkLocationStepKeepsNextOffForALocationThatIsNotValid()
        {
            using (var session = Start())
            {
                var location = new SmbBackupLocationStepVM { CommonObject = new SmbBackupWizardObject() };
                // The step's indexer returns the error text for a property, or null when the value
                // is valid.
                location.Open();
                // Neither a bare server name nor a path without a scheme or backslashes is valid,
                // so Next stays off.
                location.SourceLocation = "nas";
                Assert.NotNull(location["SourceLocation"]);
                location.SourceLocation = "nas/photos";
                Assert.NotNull(location["SourceLocation"]);
                Assert.False(location.CanNext);

                // An ftp URL is valid under the default protocol, but not once SMB is chosen.
                location.SourceLocation = "ftp://nas/photos";
                Assert.True(location.CanNext);
                location.CurrentProtocol = location.Protocols.Single(p => p.Tag == RemoteProtocol.SmbTag);
                Assert.False(location.CanNext);

                // A server alone is no share: the prefix is added once, and the location refused.
                location.SourceLocation = "nas";
                // Each test of the connection shows a box. The second is awaited too, so no box
                // from this test comes up in the next one.
                location.TestConnectionCommandVM.Command.Execute(null);
                WaitFor(() => ShownMessage != null);
                location.TestConnectionCommandVM.Command.Execute(null);
                WaitFor(() => { lock (Shown) return Shown.Count(box => box.Content != null) == 2; });
                Assert.All(Shown, box => Assert.Equal(Language.Resource.SMB_InvalidPath, box.Content));
                // The backslash prefix is added once: two tests leave the location as the server
                // with one prefix.
                Assert.Equal(@"\\nas", location.SourceLocation);
            }
        }

        [Fact]
        public void DatabaseWizardAskedForByTheServiceOpensPrefilledAndAddsTheTasks()
        {
            using (var session = Start())
            {
                // The user goes through the steps to the third and presses OK, keeping what the
                // request filled in.
                var wizard = Dialog(new DBBackupWizardVM(), vm =>
                {
                    vm.SelectedIndex = 1;
                    vm.SelectedIndex = 2;
                    vm.OkCommand.Execute(null);
                });
                wizard.Inject(session.Facade);
                // A request for a database backup, made the way the service asks for one through
                // the user-queries facade.
                var requests = new DBBackupAddTasksList(session.Facade.UserQueriesFacade);

                // SQL1 with Windows logon and the Stock database, to go to the Backup folder.
                requests.Add(new DBBackupData { ServerName = "SQL1", UserLoginAuthorization = false, RemotePath = "/demo@example.com/Backup", Database = { "Stock" } });
                // Once the view models are created, the request opens the registered wizard, whose
                // callback finishes it.
                requests.ViewModelsCreated();

                // The task list is locked while it is read, because the task is added from the
                // wizard's work after OK.
                WaitFor(() => { lock (session.Account.DatabaseTasks) return session.Account.DatabaseTasks.Any(task => task.DatabaseName == "Stock"); });
                DatabaseTask added;
                lock (session.Account.DatabaseTasks) added = session.Account.DatabaseTasks.Single(task => task.DatabaseName == "Stock");
                // A task added this way takes the account's database schedule.
                Assert.Equal(session.Account.DatabaseScheduleId, added.ScheduleId);
                Assert.Equal("/demo@example.com/Backup", added.TargetRemotePath.FullPath);
            }
        }

        [Fact]
        public void DatabaseStepsRefuseAMissingLogonAndAServerThatCantBeReached()
        {
            using (var session = Start())
            {
                var wizard = new DBBackupWizardVM();
                wizard.Inject(session.Facade);
                var steps = new DBBackupVMsContainer();
                // SQL Server logon with no login typed: the connection step reports an error on
                // Login.
                steps.ConnectionVM.AuthenticationType = AuthenticationType.SqlServer;
                wizard.VmsContainer = steps;
                Assert.NotEqual(string.Empty, steps.ConnectionVM["Login"]);

                // Next is refused while that error stands, so the wizard stays on the first step.
                wizard.NextCommand.Execute(null);
                Assert.Equal(0, wizard.SelectedIndex);

                // The server is picked once the step has listed the servers: the listing picks the
                // first listed server in place of one it does not list.
                WaitFor(() => steps.ConnectionVM.ServerListFetched);
                steps.ConnectionVM.AuthenticationType = AuthenticationType.Windows;
                steps.ConnectionVM.SelectedServer = "NOSUCH";
                // With Windows logon, Login has no error.
                Assert.Equal(string.Empty, steps.ConnectionVM["Login"]);
                // Moving to the databases step fetches the databases of a server that cannot be
                // reached.
                wizard.SelectedIndex = 1;

                // The step fetches the databases on its first open and on each open: both fetches
                // are refused, and both boxes are awaited so that none comes up in the next test.
                WaitFor(() => { lock (Shown) return Shown.Count(box => box.Content != null) == 2; });
                // Both boxes carry the connection error, and the step lists no databases.
                Assert.Equal(Language.Resource.SQL_DBConnectionExceptionMessage, ShownMessage);
                Assert.Empty(steps.DatabasesVm.AvailableDB);
            }
        }

        [Fact]
        public void DatabasesPickedOnAnotherServerAreDroppedAndTasksThatTheServiceRefusesTellWhy()
        {
            using (var session = Start())
            {
                var wizard = new DBBackupWizardVM();
                wizard.Inject(session.Facade);
                var steps = new DBBackupVMsContainer();
                wizard.VmsContainer = steps;
                WaitFor(() => steps.ConnectionVM.ServerListFetched);
                // SQL2 lists Payroll first, so picking the first available database picks it.
                steps.ConnectionVM.SelectedServer = "SQL2";
                wizard.NextCommand.Execute(null);
                WaitFor(() => !steps.DatabasesVm.IsBusy);
                steps.DatabasesVm.SelectedToAdd = 0;
                steps.DatabasesVm.AddSelected.Execute(null);
                Assert.Equal("Payroll", steps.DatabasesVm.SelectedDB.Single().DatabaseName);

                // Going back and choosing SQL1 drops the picks made on SQL2 and lists SQL1's own
                // databases.
                wizard.PrevCommand.Execute(null);
                steps.ConnectionVM.SelectedServer = "SQL1";
                wizard.NextCommand.Execute(null);
                WaitFor(() => !steps.DatabasesVm.IsBusy);

                Assert.Empty(steps.DatabasesVm.SelectedDB);
                Assert.Equal(new[] { "Sales", "Stock" }, steps.DatabasesVm.AvailableDB.Select(db => db.DatabaseName));

                // The databases are picked, and the server goes down before OK.
                steps.DatabasesVm.AddAll.Execute(null);
                wizard.NextCommand.Execute(null);
                // Removing the server from the session before OK makes the service refuse the
                // tasks.
                session.Account.SqlServers.Remove("SQL1");
                wizard.OkCommand.Execute(null);

                WaitFor(() => ShownMessage != null);
                // The refusal reaches the user as a box saying the server can't be reached.
                Assert.Contains("can't be reached", ShownMessage);
            }
        }

        [Fact]
        public void DatabaseScheduleStepOpenedAgainTakesTheScheduleEditedOnIt()
        {
            using (var session = Start())
            {
                var step = new DBBackupScheduleVM();
                // The step is opened, closed and opened again before its schedule is edited.
                step.Open();
                step.Close();
                step.Open();
                Dialog(new ScheduleEditVM(), vm =>
                {
                    // The added weekly trigger needs a RepeatInterval, and Friday makes it valid.
                    var weekly = new WeeklyTriggerVM(new WeeklyTrigger { RepeatInterval = new RepeatInterval() });
                    weekly.IsFridayIncluded = true;
                    vm.Triggers.Add(weekly);
                    vm.OKCommand.Execute(null);
                });

                step.EditScheduleCommand.Execute(null);

                // The schedule now has the trigger it already had plus the weekly one added in the
                // dialog.
                Assert.Equal(2, step.Triggers.Count);
            }
        }

        [Fact]
        public void DatabaseScheduleStepOfAnAccountWithoutSchedulesOpensWithNoneSelected()
        {
            var data = ServiceData.Load(ServiceFixture.DataFile);
            // The account has no schedule at all when the session starts.
            data.FindAccount("demo@example.com").Schedules.Clear();
            using (var session = Start(data))
            {
                var wizard = new DBBackupWizardVM();
                wizard.Inject(session.Facade);
                var steps = new DBBackupVMsContainer();
                wizard.VmsContainer = steps;
                // Jumping straight to the schedule step shows no schedule selected, as there is
                // none to pick.
                wizard.SelectedIndex = 2;
                Assert.Null(steps.ScheduleVm.SelectedScheduleDescriptor);
            }
        }

        [Fact]
        public void FinishedSynchronizationWizardAddsATwoWayTaskAndSynchronizesIt()
        {
            using (var session = Start())
            {
                session.Open<RemoteActionsService>();
                string folder = NewFolder("here.txt");
                // A file exists only on the remote side, and its byte content makes it a file with
                // data.
                session.Account.Folder("/demo@example.com/Shared").StoreFile("there.txt", new byte[] { 42 }, DateTime.Now);
                var wizard = new FilesSynchronizationWizardVM();
                wizard.CommonObject = new FilesBackupWizardObject
                {
                    Roots = new[] { folder },
                    ResultSelectedPath = "/demo@example.com/Shared",
                    SynchronizeContent = true,
                    SelectedFilter = new iBardWpfClient.ViewModels.Items.FilterVM(ModelContainer.Resolve<FiltersService>().FilterDatas[0])
                };

                wizard.OKCommand.Execute(null);

                // Two-way sync brings the remote file down and sends the local file up.
                WaitFor(() => File.Exists(Path.Combine(folder, "there.txt")));
                Assert.True(session.Account.Roots.Single(root => root.LocalPath.FullPath == folder).TwoWaySync);
                Assert.NotNull(session.Account.Folder("/demo@example.com/Shared").Child("here.txt"));
                // The wizard's folder becomes the default local path for two-way tasks.
                Assert.Equal(folder, session.Facade.TaskManagementFacade.DefaultTwoWayLocalPath.FullPath);
            }
        }

        [Fact]
        public void QuickCopyOfThePickedFoldersCopiesThemAndClearsThePicks()
        {
            using (var session = Start())
            {
                string folder = NewFolder("q.txt");
                var tree = new TreeContext { TreeModel = new TreeModel() };
                // The existing task's folder is black and the picked folder is green.
                tree.TreeModel.AddRoot(session.Account.Roots[0].LocalPath.FullPath, NodeColor.Black);
                tree.TreeModel.AddRoot(folder, NodeColor.Green);
                var info = new FilesBackupWizardObject
                {
                    RemoteAction = iBardWpfClient.ViewModels.Windows.RemoteContentAction.Copy,
                    ResultSelectedPath = "/demo@example.com/Backup"
                };

                // Copy as the action: the picked folders are copied under the Backup folder.
                session.Open<RemoteActionsService>().DoAction(info, tree.TreeModel.GetRootFoldres(), tree);

                Assert.NotNull(session.Account.Folder("/demo@example.com/Backup/" + Path.GetFileName(folder)).Child("q.txt"));
                // After the copy, the picked folders are cleared from the tree, while the black
                // folder stays.
                Assert.Empty(tree.TreeModel.GetRootFoldres());
                Assert.Equal(new[] { session.Account.Roots[0].LocalPath.FullPath }, tree.TreeModel.GetRootFoldres(NodeColor.Black));
            }
        }

        [Fact]
        public void WelcomeDialogOpensTheChosenWizard()
        {
            using (var session = Start())
            {
                bool opened = false;
                // The database wizard is registered with a flag set when it opens.
                Dialog(new DBBackupWizardVM()).Opened += (sender, args) => opened = true;
                var welcome = Dialog(new WelcomeVM());
                welcome.BackupWizardType = BackupWizardType.Databases;

                // Next with Databases chosen opens that registered wizard.
                welcome.NextCommand.Execute(null);

                Assert.True(opened);
            }
        }

        #endregion

        #region Schedules and filters (D1-D2)

        [Fact]
        public void SchedulesAddedEditedAndRemovedAreReadBackAndAnInvalidOneIsRefused()
        {
            using (var session = Start())
            {
                // The plan's limit is read as the session's services are built at login.
                session.Account.Plan.MaxScheduleAmount = 5;
                // Inject is called again so that the service reads the limit just set.
                ModelContainer.Resolve<SchedulesService>().Inject(session.Facade);
                // The tab is built through InstantiateAndBuildVMByType so that its dependencies
                // are filled in before Open.
                var schedules = (SchedulesTabVM)iBardWpfClient.ViewModels.General.BaseViewModel.InstantiateAndBuildVMByType(typeof(SchedulesTabVM));
                schedules.Open();
                Dialog(new ScheduleEditVM(), vm =>
                {
                    vm.Name = "Lunch";
                    vm.OKCommand.Execute(null);
                });

                // Adding opens the registered ScheduleEditVM, and the new schedule becomes the
                // selected one.
                schedules.AddScheduleCommand.Execute(null);
                long id = schedules.SelectedSchedule.ProfileId;
                Assert.Equal("Lunch", session.Facade.ScheduleFacade.GetSchedule(id).Name);

                Dialog(new ScheduleEditVM(), vm =>
                {
                    // A weekly trigger with no day is refused on OK. Friday is then ticked, the
                    // schedule renamed and OK pressed again.
                    var weekly = new WeeklyTriggerVM(new WeeklyTrigger { RepeatInterval = new RepeatInterval() });
                    vm.Triggers.Add(weekly);
                    vm.OKCommand.Execute(null);
                    Assert.NotEqual(true, vm.DialogResult);
                    weekly.IsFridayIncluded = true;
                    vm.Name = "Lunch and Friday";
                    vm.OKCommand.Execute(null);
                });
                schedules.EditScheduleCommand.Execute(null);

                Schedule saved = session.Facade.ScheduleFacade.GetSchedule(id);
                Assert.Equal("Lunch and Friday", saved.Name);
                // The saved schedule has its first trigger and the weekly one.
                Assert.Equal(2, saved.Triggers.Count);
                // The SQL1 server and its database backup run by the schedule to be removed.
                session.Account.ServerTasks[0].ScheduleId = id;
                session.Account.DatabaseTasks[0].ScheduleId = id;
                // After removal, two schedules remain and the schedule cannot be read any more.
                ModelContainer.Resolve<SchedulesService>().Remove(schedules.SelectedSchedule.Descriptor);
                Assert.Equal(2, session.Facade.ScheduleFacade.GetSchedulesDescriptors().Count);
                Assert.Null(session.Facade.ScheduleFacade.GetSchedule(id));
                // The database task that ran by the removed schedule is left with a ScheduleId of
                // 0.
                Assert.Equal(0, session.Account.DatabaseTasks[0].ScheduleId);
            }
        }

        [Fact]
        public void TriggersSwitchedToOneTypeOrSelectedAfterARemovalAreEditedApart()
        {
            using (var session = Start())
            {
                var schedules = (SchedulesTabVM)iBardWpfClient.ViewModels.General.BaseViewModel.InstantiateAndBuildVMByType(typeof(SchedulesTabVM));
                schedules.Open();
                // Weekend is selected, so the edit command opens the dialog over it.
                schedules.SelectedSchedule = schedules.SchedulesList.Single(s => s.Name == "Weekend");
                Dialog(new ScheduleEditVM(), vm =>
                {
                    // The dialog loads the schedule after it opens, so the user waits until it is
                    // no longer busy.
                    WaitFor(() => !vm.IsBusy);
                    // Two triggers are added, and the dialog then holds three.
                    vm.AddTriggerCommand.Execute(null);
                    vm.AddTriggerCommand.Execute(null);
                    // Both added daily triggers are made weekly, and one of them takes Friday.
                    vm.SelectedTrigger = vm.Triggers[1];
                    vm.EditedTriggerType = TriggerType.Weekly;
                    vm.SelectedTrigger = vm.Triggers[1];
                    vm.EditedTriggerType = TriggerType.Weekly;
                    ((WeeklyTriggerVM)vm.Triggers[2]).IsFridayIncluded = true;
                    // The first trigger is removed and the one that is then selected gets 7:30.
                    vm.SelectedTriggerIndex = 0;
                    vm.SelectedTrigger = vm.Triggers[0];
                    vm.RemoveTriggerCommand.Execute(null);
                    // The trigger selected after the removal gets the begin time.
                    vm.SelectedTrigger.BeginTime = new TimeSpan(7, 30, 0);
                    vm.OKCommand.Execute(null);
                });
                schedules.EditScheduleCommand.Execute(null);

                var saved = session.Facade.ScheduleFacade.GetSchedule(schedules.SelectedSchedule.ProfileId).Triggers.Cast<WeeklyTrigger>().ToList();
                // Two weekly triggers are saved, in order, with the second one holding Friday, and
                // the first starts at 7:30.
                Assert.Equal("Monday; Monday, Friday", string.Join("; ", saved.Select(t => t.WeekDays)));
                Assert.Equal(new TimeSpan(7, 30, 0), saved[0].BeginTime);
            }
        }

        [Fact]
        public void FiltersAddedEditedAndRemovedAreReadBackAndAnEmptyNameIsRefused()
        {
            using (var session = Start())
            {
                var filters = (FiltersTabVM)iBardWpfClient.ViewModels.General.BaseViewModel.InstantiateAndBuildVMByType(typeof(FiltersTabVM));
                filters.Open();
                Dialog(new FilterForEditVM(), vm =>
                {
                    vm.UserFriendlyName = "Docs";
                    // SaveChanges stores Docs and keeps the dialog open. The later rename is
                    // dropped by Cancel, so Docs is the name selected.
                    vm.SaveChangesCommand.Execute(null);
                    vm.UserFriendlyName = "Unsaved";
                    vm.CancelCommand.Execute(null);
                });
                filters.AddCommand.Execute(null);
                Assert.Equal("Docs", filters.SelectedFilter.UserFriendlyName);

                Dialog(new FilterForEditVM(), vm =>
                {
                    vm.UserFriendlyName = "Documents";
                    vm.Pattern = "*.doc";
                    // SaveAndClose stores the name and pattern, and the pattern is kept as the
                    // filter's ExtensionFilter.
                    vm.SaveAndCloseCommand.Execute(null);
                });

                filters.AddCommand.Execute(null);
                FilterData added = session.Account.Filters.Single(f => f.Name == "Documents");
                Assert.Equal("*.doc", added.ExtensionFilter);

                var refused = Dialog(new FilterForEditVM(), vm =>
                {
                    // An empty name on SaveAndClose shows FilterNameCannotBeNull, does not close
                    // the dialog with true and keeps the stored name.
                    vm.UserFriendlyName = "";
                    vm.SaveAndCloseCommand.Execute(null);
                });
                filters.SelectedFilter = filters.FiltersList.Single(f => f.Name == "Documents");
                filters.OpenEditFilterWindowCommand.Execute(filters.SelectedFilter);
                Assert.Equal(Language.Resource.FilterNameCannotBeNull, ShownMessage);
                Assert.NotEqual(true, refused.DialogResult);
                Assert.Equal("Documents", session.Account.Filters.Single(f => f.ProfileId == added.ProfileId).Name);

                Dialog(new FilterForEditVM(), vm =>
                {
                    vm.UserFriendlyName = "Word documents";
                    vm.SaveAndCloseCommand.Execute(null);
                });
                // The edit command saves the new name over the same ProfileId.
                filters.OpenEditFilterWindowCommand.Execute(filters.SelectedFilter);
                Assert.Equal("Word documents", session.Account.Filters.Single(f => f.ProfileId == added.ProfileId).Name);

                // Removing through the service takes the filter out of the account.
                ModelContainer.Resolve<FiltersService>().Remove(filters.SelectedFilter.filterData);
                Assert.DoesNotContain(session.Account.Filters, f => f.ProfileId == added.ProfileId);
            }
        }

        [Fact]
        public void FilterAddedInTheListStaysListedWhenAnotherIsSelected()
        {
            using (var session = Start())
            {
                var filters = (FiltersTabVM)iBardWpfClient.ViewModels.General.BaseViewModel.InstantiateAndBuildVMByType(typeof(FiltersTabVM));
                filters.Open();
                // The new row is added to the list and expanded, and its inline editor saves
                // without a dialog.
                filters.AddFilterCommand.Execute(null);
                // The inline editor of the expanded new row.
                FilterForEditVM editor = filters.ExpandedFilter.ForEditVersion;
                editor.UserFriendlyName = "Photos";
                editor.SaveChangesCommand.Execute(null);
                Assert.Contains(session.Account.Filters, f => f.Name == "Photos");

                // Selecting another filter must not drop the new row from FiltersList.
                filters.SelectedFilter = filters.FiltersList.First(f => f.Name != "Photos");

                Assert.Contains(filters.FiltersList, f => f.Name == "Photos");
            }
        }

        #endregion
    }
}
