// Stand-in for the maker's API of the service for other programs (ServiceClientCommon.API): queued tasks run by the service.
using System;
using System.Collections.Concurrent;
using IBardCoreStructure.HighLevelLogic;

namespace ServiceClientCommon.API
{
    /// <summary>A task that a program hands to the service; the service checks it and then runs it.</summary>
    [Serializable]
    public abstract class APITask
    {
        protected APITask(DateTime expiry)
        {
            Expiry = expiry;
        }

        public DateTime Expiry { get; private set; }

        public abstract string Name { get; }

        /// <summary>Set by Run when the task has done its work.</summary>
        public bool TaskResult { get; set; }

        /// <summary>True when the task may run while no GUI of its user runs.</summary>
        public bool RunWithoutGUI { get; protected set; }

        /// <summary>Whether the task may run now; the base rule rejects an expired task.</summary>
        public virtual CheckTaskResult CheckTask(IServiceAdministrator serviceAdministrator)
        {
            return DateTime.Now > Expiry ? CheckTaskResult.TaskExpired : CheckTaskResult.Ok;
        }

        public abstract void Run(IServiceAdministrator serviceAdministrator);
    }

    /// <summary>The well-known object through which programs queue tasks in the service.</summary>
    public class ServiceAPI : MarshalByRefObject
    {
        private readonly BlockingCollection<APITask> _tasks = new BlockingCollection<APITask>();

        public void AddTask(APITask task)
        {
            if (task == null) throw new ArgumentNullException("task");
            _tasks.Add(task);
        }

        /// <summary>The next queued task, or null when none comes within the timeout (used by the service).</summary>
        public APITask TakeTask(TimeSpan timeout)
        {
            APITask task;
            return _tasks.TryTake(out task, timeout) ? task : null;
        }

        public override object InitializeLifetimeService()
        {
            // Lives as long as the service that hosts it.
            return null;
        }
    }

    /// <summary>The well-known object that hands out the service's administrator.</summary>
    public interface IServiceAdministratorProvider
    {
        IServiceAdministrator ServiceAdministrator { get; }
    }

    /// <summary>Which schedule trigger is to run now.</summary>
    [Serializable]
    public class RaiseSynchronizationNeedData
    {
        public long TriggerID { get; set; }
    }
}
