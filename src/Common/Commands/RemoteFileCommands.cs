using System;
using System.Collections.Generic;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.HighLevelLogic.GUI;
using Utils.Threading;

namespace iBardWpfClient.Common.Commands
{
    /// <summary>
    /// Holds one command of each RemoteFileCommandTag together with the facades, the thread pool
    /// and the queue of running commands that they share. CommandExecuted is raised after any of
    /// them completes.
    /// </summary>
    public class RemoteFileCommands
    {
        private readonly Dictionary<RemoteFileCommandTag, RemoteFileCommand> _commands = new Dictionary<RemoteFileCommandTag, RemoteFileCommand>();

        /// <summary>
        /// The descriptor function gets the command parameter and gives the descriptor of the
        /// items the command would act on, null to disable the commands, or
        /// AlwaysCanExecuteDescriptor to enable them all.
        /// </summary>
        public RemoteFileCommands(ITaskManagementFacade tasksFacade, ISynchronizationDatabase synchronizationDatabase,
            IUserActionsFacade userActionsFacade, IUserQueriesFacade userQueriesFacade, IGuiProvider guiProvider,
            Func<Object, RemoteFileGroupDescriptor> getRemoteFileDescriptorFunc)
        {
            TasksFacade = tasksFacade;
            SynchronizationDatabase = synchronizationDatabase;
            UserActionsFacade = userActionsFacade;
            UserQueriesFacade = userQueriesFacade;
            GuiProvider = guiProvider;
            GetRemoteFileDescriptorFunc = getRemoteFileDescriptorFunc;
            AlwaysCanExecuteDescriptor = new RemoteFileGroupDescriptor(null, null, null);
            CommandsThreadPool = new SimpleThreadPool();
            ExecutedCommands = new Queue<RemoteFileCommand>();

            Add(RemoteFileCommandTag.UploadFile, new UploadFileCommand());
            Add(RemoteFileCommandTag.Download, new DownloadCommand());
            Add(RemoteFileCommandTag.AddFolder, new AddFolderCommand());
            Add(RemoteFileCommandTag.Properties, new PropertiesCommand());
            Add(RemoteFileCommandTag.ShowPreviousVersions, new ShowPreviousVersionsCommand());
            Add(RemoteFileCommandTag.EnableVersioning, new EnableVersioningCommand());
            Add(RemoteFileCommandTag.DisableVersioning, new DisableVersioningCommand());
            Add(RemoteFileCommandTag.RemoveAllPreviousVersions, new RemoveAllPreviousVersionsCommand());
            Add(RemoteFileCommandTag.Rename, new RenameCommand());
            Add(RemoteFileCommandTag.Delete, new DeleteCommand());
            Add(RemoteFileCommandTag.ShowSharingProperties, new ShowSharingPropertiesCommand());
            Add(RemoteFileCommandTag.DisableBackup, new DisableBackupCommand());
            Add(RemoteFileCommandTag.ShowPermissions, new ShowPermissionsCommand());
            Add(RemoteFileCommandTag.RecoverToOrginalLocation, new RecoverToOrginalLocationCommand());
            Add(RemoteFileCommandTag.RecoverToSpecifiedLocation, new RecoverToSpecifiedLocationCommand());
        }

        public RemoteFileCommand this[RemoteFileCommandTag tag]
        {
            get { return _commands[tag]; }
        }

        /// <summary>
        /// A descriptor that enables every command without asking it.
        /// </summary>
        public RemoteFileGroupDescriptor AlwaysCanExecuteDescriptor { get; private set; }

        public Func<Object, RemoteFileGroupDescriptor> GetRemoteFileDescriptorFunc { get; private set; }

        public ITaskManagementFacade TasksFacade { get; private set; }

        public ISynchronizationDatabase SynchronizationDatabase { get; private set; }

        public IUserActionsFacade UserActionsFacade { get; private set; }

        public IUserQueriesFacade UserQueriesFacade { get; private set; }

        public IGuiProvider GuiProvider { get; private set; }

        /// <summary>
        /// Runs the commands executed asynchronously.
        /// </summary>
        public SimpleThreadPool CommandsThreadPool { get; private set; }

        /// <summary>
        /// One entry per command running or waiting; the commands refuse to start when it is full.
        /// </summary>
        public Queue<RemoteFileCommand> ExecutedCommands { get; private set; }

        public event EventHandler<CommandExecutedEventArgs> CommandExecuted;

        public void RaiseCanExecuteChanged()
        {
            foreach (var command in _commands.Values)
            {
                command.RaiseCanExecuteChanged();
            }
        }

        private void Add(RemoteFileCommandTag tag, RemoteFileCommand command)
        {
            command.Commands = this;
            command.ExecutionCompleted += (sender, args) => OnCommandExecuted(new CommandExecutedEventArgs(sender));
            _commands.Add(tag, command);
        }

        private void OnCommandExecuted(CommandExecutedEventArgs args)
        {
            var handler = CommandExecuted;
            if (handler != null) handler(this, args);
        }

        public class CommandExecutedEventArgs : EventArgs
        {
            public CommandExecutedEventArgs(RemoteFileCommand command)
            {
                Command = command;
            }

            /// <summary>
            /// The command that completed.
            /// </summary>
            public RemoteFileCommand Command { get; private set; }
        }
    }
}
