/*
 * Base for commands that act on remote file system elements and plug into WPF as ICommand. Execute
 * caps running commands at ten using a queue shared through the Commands container, then runs
 * DoAction on the container's thread pool or inline. DoAction turns the parameter into file system
 * handles, runs the subclass's begin and execute steps, raises events and disposes the handles.
 * CanExecute asks the container's descriptor function about the parameter and defers to the
 * subclass. Commands must be set before any call, since the facades, thread pool, queue and
 * checker all come from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using iBardWpfClient.Common.Commands.Helpers;
using IBardCoreStructure.HighLevelLogic;
using Utils.Threading;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.FunctionalSubsystems;
using IBardCoreStructure.HighLevelLogic.GUI;
using WpfUtil.Interactiviti;

namespace iBardWpfClient.Common.Commands
{
    public abstract class RemoteFileCommand : ICommand
    {
        /// <summary>
        /// Holds CanExecuteChanged subscribers and raises that event. Its execute and can-execute
        /// delegates are this command's own methods.
        /// </summary>
        private DelegateCommand<object> _delegateCommand;

        protected RemoteFileCommand()
        {
            _delegateCommand = new DelegateCommand<object>(Execute, CanExecute);
        }

        /// <summary>
        /// A shared descriptor from the container that enables any command without consulting
        /// CanExecuteInternal.
        /// </summary>
        private RemoteFileGroupDescriptor AlwaysCanExecuteDescriptor
        {
            get
            {
                return _commands.AlwaysCanExecuteDescriptor;
            }
        }

        protected abstract Result ExecuteInternal(IList<IFileSystemHandle> objects);

        /// <summary>
        /// Runs before ExecuteInternal on the same thread. A false result stops the command right
        /// after ExecutionBegan is raised. The default lets every command proceed.
        /// </summary>
        protected virtual Result BeginExecuteInternal(IList<IFileSystemHandle> objects)
        {
            return new Result(true);
        }

        protected abstract bool CanExecuteInternal(RemoteFileGroupDescriptor desc);

        /// <summary>
        /// Holds a success flag and an optional state, such as a new name or a caught exception. It
        /// converts implicitly to bool, so callers can test it directly.
        /// </summary>
        public class Result
        {
            public bool Succeeded
            {
                get;
                set;
            }

            public Object State
            {
                get;
                set;
            }

            public Result(bool succ)
            {
                Succeeded = succ;
                State = null;
            }

            public Result(bool succ, Object state)
            {
                Succeeded = succ;
                State = state;
            }

            /// <summary>
            /// A null Result makes this conversion throw NullReferenceException.
            /// </summary>
            public static implicit operator bool(Result r)
            {
                return r.Succeeded;
            }
        }

        private void DoAction(object parameter)
        {
            // Collects every handle obtained so the finally block disposes them all. This includes
            // handles obtained before a later lookup fails.
            var handlesToDispose = new List<IFileSystemHandle>();

            try
            {
                // Four parameter shapes are accepted: one visual remote path, a list of them, one
                // internal path, or a list of them. Any other value leaves the list empty, and the
                // subclass receives no handles.
                if (parameter is IBardCommon.Paths.IBardVisualRemotePath)
                {
                    var path = (IBardCommon.Paths.IBardVisualRemotePath)parameter;
                    handlesToDispose.Add(this.UserQueriesFacade.ObtainFileSystemHandle(path));
                }
                else if (parameter is IList<IBardCommon.Paths.IBardVisualRemotePath>)
                {
                    var paths = (IList<IBardCommon.Paths.IBardVisualRemotePath>)parameter;
                    foreach (var path in paths)
                    {
                        handlesToDispose.Add(this.UserQueriesFacade.ObtainFileSystemHandle(path));
                    }
                }
                else if (parameter is IBardCoreStructure.FunctionalSubsystems.CachedFileSystem.InternalPath)
                {
                    var idPath= (IBardCoreStructure.FunctionalSubsystems.CachedFileSystem.InternalPath)parameter;                    
                    handlesToDispose.Add(this.UserQueriesFacade.ObtainFileSystemHandle(idPath));                    
                }
                else if (parameter is IList<IBardCoreStructure.FunctionalSubsystems.CachedFileSystem.InternalPath>)
                {
                    var idPaths = (IList<IBardCoreStructure.FunctionalSubsystems.CachedFileSystem.InternalPath>)parameter;                    
                    foreach (var idPath in idPaths)
                    {
                        handlesToDispose.Add(this.UserQueriesFacade.ObtainFileSystemHandle(idPath));
                    }
                }

                // Execute(IList) catches its own exceptions, so the catch below sees only
                // not-found errors from obtaining handles.
                this.Execute(handlesToDispose);
            }
            catch (IBardCoreStructure.FunctionalSubsystems.Exceptions.FileSystemElementNotFoundException ex)
            {
                // A missing element is reported through Executed with a failed result.
                // ExecutionBegan and ExecutionCompleted are not raised in this case.
                this.OnExecuted(new ExecutedEventArgs(new Result(false,ex)));
            }
            finally
            {                                
                // Pairs with the Enqueue in Execute. It removes the head entry, which need not be
                // this command, so the queue works as a count of running commands. The queue is
                // shared by the commands on the pool threads, so it is used under its lock.
                lock (this.ExecutedCommands) this.ExecutedCommands.Dequeue();
                foreach(var handle in handlesToDispose)                
                {
                    handle.Dispose();
                }
            }
        }


        private RemoteFileCommands _commands;
        /// <summary>
        /// Null until Commands is assigned. DeleteCommand uses it to ask whether an element is
        /// synchronized.
        /// </summary>
        protected StateCheckerForCommands _checker;

        protected Func<Object, RemoteFileGroupDescriptor> GetRemoteFileDescriptorFunc
        {
            get
            {
                return this.Commands.GetRemoteFileDescriptorFunc;
            }
        }

        internal ISynchronizationDatabase SynchronizationDatabase
        {
            get { return this.Commands.SynchronizationDatabase; }
        }

        internal ITaskManagementFacade TasksFacade
        {
            get { return this.Commands.TasksFacade; }
        }

        internal IBardCoreStructure.HighLevelLogic.IUserActionsFacade UserActionsFacade
        {
            get { return this.Commands.UserActionsFacade; }
        }

        internal IBardCoreStructure.HighLevelLogic.IUserQueriesFacade UserQueriesFacade
        {
            get { return this.Commands.UserQueriesFacade; }
        }

        internal IBardCoreStructure.HighLevelLogic.GUI.IGuiProvider GuiProvider
        {
            get { return this.Commands.GuiProvider; }
        }

        private SimpleThreadPool CommandsThreadPool
        {
            get { return this.Commands.CommandsThreadPool; }
        }

        private Queue<RemoteFileCommand> ExecutedCommands
        {
            get { return this.Commands.ExecutedCommands; }
        }

        internal RemoteFileCommands Commands
        {
            get { return _commands; }
            // Assigning a container also replaces the checker with one built on that container's
            // user queries facade.
            set
            {
                _commands = value;
                _checker = new StateCheckerForCommands(_commands.UserQueriesFacade);
            }
        }

        public delegate void ExecutedEventHandler(RemoteFileCommand sender, ExecutedEventArgs args);

        public delegate void ExecutionCompletedEventHandler(RemoteFileCommand sender, ExecutedEventArgs args);

        public event ExecutedEventHandler ExecutionBegan;

        public void OnExecutionBegan(ExecutedEventArgs args)
        {
            // Copying the delegate first keeps a subscriber removed on another thread from turning
            // the invocation into a null call.
            ExecutedEventHandler handler = ExecutionBegan;
            if (handler != null) handler(this, args);
        }

        /// <summary>
        /// Raised after Executed with the same result, and only when ExecuteInternal returns
        /// normally.
        /// </summary>
        public event ExecutedEventHandler ExecutionCompleted;

        protected void OnAfterExecuted(ExecutedEventArgs args)
        {
            ExecutedEventHandler handler = ExecutionCompleted;
            if (handler != null) handler(this, args);
        }



        /// <summary>
        /// Raised with the ExecuteInternal result, and also with a failed result when a handle
        /// cannot be obtained.
        /// </summary>
        public event ExecutedEventHandler Executed;

        protected void OnExecuted(ExecutedEventArgs args)
        {
            ExecutedEventHandler handler = Executed;
            if (handler != null) handler(this, args);
        }


        public class ExecutedEventArgs
        {
            private Result _result;

            public ExecutedEventArgs(Result result)
            {
                _result = result;
            }

            public Result Outcome
            {
                get { return _result; }
            }
        }

        public StateCheckerForCommands Checker
        {
            get { return _checker; }
        }


        public void Execute(object parameter)
        {
            Execute(parameter, true);
        }

        /// <summary>
        /// The count check and Enqueue share one lock, so two threads cannot both pass when nine
        /// commands are running. For example, with ten entries queued, the eleventh call shows
        /// TooManyCommandsExecuted formatted with 10 and does nothing else. When async is false,
        /// DoAction runs on the caller's thread.
        /// </summary>
        public void Execute(object parameter, bool async)
        {
            bool queued;
            lock (ExecutedCommands)
            {
                queued = ExecutedCommands.Count < 10;
                if (queued) ExecutedCommands.Enqueue(this);
            }
            if (queued)
            {
                if (async)
                {
                    CommandsThreadPool.QueueWorkItem(() => DoAction(parameter));
                }
                else
                {
                    DoAction(parameter);
                }
            }
            else
                GuiProvider.ShowMessage(string.Format(Language.Resource.TooManyCommandsExecuted, 10));


        }

        private void Execute(IList<IFileSystemHandle> objects)
        {
            try
            {
                // ExecutionBegan is raised with the begin result before that result is tested, so
                // listeners also see refusals.
                Result begationtResult = BeginExecuteInternal(objects);
                this.OnExecutionBegan(new ExecutedEventArgs(begationtResult));
                if (!begationtResult)
                {   
                    return;
                }

                Result result = ExecuteInternal(objects);

                this.OnExecuted(new ExecutedEventArgs(result));
                this.OnAfterExecuted(new ExecutedEventArgs(result));
            }
            catch (Exception e)
            {
                // Any exception from the subclass steps or the event handlers is logged and shown.
                // Executed is then not raised.
                Utils.Logger.WriteException(e);
                GuiProvider.ShowErrorMessage(e);
            }
        }

        public bool CanExecute(object parameter)
        {
            RemoteFileGroupDescriptor desc = GetRemoteFileDescriptorFunc(parameter);
            // A null descriptor disables the command. The always-can-execute descriptor skips the
            // subclass check.
            return desc != null &&
                (desc == AlwaysCanExecuteDescriptor || this.CanExecuteInternal(desc));
        }

        public event EventHandler CanExecuteChanged
        {
            add { _delegateCommand.CanExecuteChanged += value; }

            remove { _delegateCommand.CanExecuteChanged -= value; }
        }

        public void RaiseCanExecuteChanged()
        {
            _delegateCommand.RaiseCanExecuteChanged();
        }

        public bool Equals(RemoteFileCommand other)
        {
            // Equality here is object identity.
            return ReferenceEquals(this, other);
        }


        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(RemoteFileCommand)) return false;
            return Equals((RemoteFileCommand)obj);
        }

        public override int GetHashCode()
        {
            // The constant hash keeps equal, that is identical, commands hashing alike, at the
            // cost of every command sharing one bucket.
            return 0;
        }

    }
}
