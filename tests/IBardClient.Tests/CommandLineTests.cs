using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Threading;
using IBardClient.Tests.Helpers;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data;
using IBardCoreStructure.HighLevelLogic;
using iBardWpfClient.CommandLine;
using iBardWpfClient.ViewModels.Items.Tree;
using ServiceClientCommon.API;
using Xunit;

namespace IBardClient.Tests
{
    /// <summary>
    /// Every test here gets the one ServiceFixture of this collection, and with parallelization off
    /// for the assembly no two tests swap the console or register a GUI at once.
    /// </summary>
    [Collection("Service")]
    public class CommandLineTests
    {
        private readonly ServiceFixture _service;

        public CommandLineTests(ServiceFixture service)
        {
            _service = service;
            // xUnit builds a new instance for each test, so before every test the server channel
            // is registered again if an earlier run left none.
            _service.Serve();
        }

        /// <summary>
        /// Only standard output is returned and standard error is dropped; the finally puts both
        /// writers back even when ProcessArgs throws.
        /// </summary>
        private static string Run(params string[] args)
        {
            TextWriter output = Console.Out, error = Console.Error;
            var captured = new StringWriter();
            Console.SetOut(captured);
            Console.SetError(TextWriter.Null);
            try
            {
                CommandLine.ProcessArgs(args);
            }
            finally
            {
                Console.SetOut(output);
                Console.SetError(error);
            }
            return captured.ToString();
        }

        private void RunQueuedTasks()
        {
            // Three passes of 200 ms each, so tasks still queued after one pass get more passes
            // before the asserts.
            for (int round = 0; round < 3; round++)
            {
                _service.Host.RunQueuedTasks(TimeSpan.FromMilliseconds(200));
            }
        }

        [Fact]
        public void HelpVersionAndWorkingDirectoryArePrinted()
        {
            Assert.Contains("dbname=", Run("-h"));
            Assert.Contains("Version:", Run("-v"));
            Assert.Contains("IBardClient", Run("--workingdirectory"));
        }

        [Fact]
        public void DatabaseTasksAreQueuedPerServerAndWaitForTheUsersGui()
        {
            string output;
            // The running GUI holds this mutex, so the command line does not start another one.
            using (new Mutex(true, "1IBardClient1"))
            {
                // Each --dbname goes to the server of the latest -s before it: A and B to SRV1, C
                // to SRV2, so the asserts expect one wizard call per server.
                output = Run("-d", "-s", "SRV1", "-u", "sa", "-p", "x", "--dbname", "A", "--dbname", "B", "-s", "SRV2", "--dbname", "C");
            }
            // No GUI is registered yet, so the tasks have to stay queued for the one registered
            // next.
            RunQueuedTasks();
            // The user's GUI comes up later: the queued tasks are handed to its database wizard.
            var gui = new FakeGui();
            _service.DemoFacade.RegisterProvider(gui.Provider);
            try
            {
                RunQueuedTasks();
            }
            finally
            {
                // Unregistered in finally so the shared facade is left with no GUI, which the
                // UserNotLogged check in a later test needs.
                _service.DemoFacade.UnRegisterProvider(gui.Provider);
            }

            Assert.Contains("Database task added succesfully", output);
            var shown = gui.CallsOf("ShowDatabaseBackupWizardWindow").Select(call => (DBBackupData)call[0]).ToList();
            Assert.Equal(new[] { "A", "B" }, shown.Single(data => data.ServerName == "SRV1").Database);
            Assert.Equal(new[] { "C" }, shown.Single(data => data.ServerName == "SRV2").Database);
        }

        [Fact]
        public void DatabaseTaskRunsThroughTheGuiOfTheLoggedUser()
        {
            var model = new DBBackupData { ServerName = "SRV3" };
            model.Database.Add("Orders");
            var task = new AddDBTask(model);
            var gui = new FakeGui();

            Assert.Equal(CheckTaskResult.UserNotLogged, task.CheckTask(_service.Administrator));
            _service.DemoFacade.RegisterProvider(gui.Provider);
            try
            {
                Assert.Equal(CheckTaskResult.NoErrors, task.CheckTask(_service.Administrator));
                task.Run(_service.Administrator);
            }
            finally
            {
                _service.DemoFacade.UnRegisterProvider(gui.Provider);
            }

            Assert.True(task.TaskResult);
            var shown = (DBBackupData)gui.CallsOf("ShowDatabaseBackupWizardWindow").Single()[0];
            Assert.Equal("SRV3", shown.ServerName);
            Assert.Equal(new[] { "Orders" }, shown.Database);
        }

        [Fact]
        public void TriggerRunsTheTasksOfItsSchedule()
        {
            string output = Run("-tId", "11", "-u", _service.Demo.ProfileHash);
            RunQueuedTasks();

            Assert.Contains("Task added succesfully", output);
            // The user sees the schedule's file and database backups in the remote folder of their tasks.
            var root = new UserRootNode(new RemoteNodesStandardTreeHelper(_service.DemoFacade.UserQueriesFacade));
            Assert.Equal(new[] { "service-data.xml", "Sales.bak" }, root.SubNodes.Single(node => node.Name == "Backup").SubNodes.Select(node => node.Name));
        }

        [Fact]
        public void TriggerWaitsUntilTheProfilesUserIsLogged()
        {
            var data = new RaiseSynchronizationNeedData { TriggerID = 11 };
            var task = new RaiseSynchronizationNeedTask(data, "no-such-profile");

            // A profile hash that no logged user has gives CheckLater, not an error.
            Assert.Equal(CheckTaskResult.CheckLater, task.CheckTask(_service.Administrator));
        }

        [Fact]
        public void ValueOptionBeforeAnyServerReportsTheMissingServer()
        {
            Assert.Contains(new ServerNameNotSet().Message, Run("-d", "--dbname", "A"));
        }

        [Fact]
        public void TriggerIdThatIsNotANumberIsReported()
        {
            Assert.Contains("not valid for schedule Id", Run("-tId", "eleven"));
        }

        [Fact]
        public void UnreachableServiceSetsExitCode3()
        {
            // With no channel left the command line cannot reach the service, and exit code 3 is
            // expected.
            foreach (IChannel channel in ChannelServices.RegisteredChannels)
            {
                ChannelServices.UnregisterChannel(channel);
            }
            try
            {
                Run("-tId", "11", "-u", _service.Demo.ProfileHash);
                Assert.Equal(3, Environment.ExitCode);
            }
            finally
            {
                // The exit code belongs to the whole process, so it goes back to 0; Serve then
                // registers the channel again for later tests.
                Environment.ExitCode = 0;
                _service.Serve();
            }
        }
    }
}
