// Stand-in for the background service: serves it over .NET Remoting and runs the tasks that programs queue.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using IBardCommon;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data;
using IBardCoreStructure.HighLevelLogic;
using ServiceClientCommon.API;
using Utils;

namespace StandInService
{
    public class ServiceHost
    {
        /// <summary>The port the client names for the service.</summary>
        public const int Port = 9091;
        public const string ReadyEventName = "Global\\1IB24RemotingReady1";

        private readonly List<APITask> _waiting = new List<APITask>();
        private readonly List<IChannel> _channels = new List<IChannel>();
        private CommonEvent _ready;

        public ServiceHost(ServiceData data, string dataDirectory)
        {
            Administrator = new ServiceAdministrator(data, dataDirectory);
            Api = new ServiceAPI();
        }

        public ServiceAdministrator Administrator { get; private set; }
        public ServiceAPI Api { get; private set; }

        /// <summary>Logs on the profiles that the service logs on by itself, serves the service and says it is ready.</summary>
        public void Start()
        {
            foreach (SavedProfile profile in Administrator.Data.Profiles.Where(p => p.AutoLoginService))
            {
                Administrator.LogonAccount(Administrator.Data.FindAccount(profile.Login), profile.Sid);
            }
            IBardChannelConfigurator.ConfigureLifetimeServices();
            var configurator = IBardChannelConfigurator.GetCurrentConfigurator(Port);
            _channels.Add(configurator.ConfigureServerChannel());
            _channels.Add(configurator.ConfigureClientChannel());
            foreach (IChannel channel in _channels)
            {
                ChannelServices.RegisterChannel(channel, false);
            }
            RemotingServices.Marshal(new ServiceAdministratorProvider(Administrator), "ServiceAdministratorProvider");
            RemotingServices.Marshal(Api, "ServiceAPI");
            _ready = RemotingEventCreator.CreateCommonEvent(ReadyEventName);
            _ready.Set();
        }

        public void Stop()
        {
            _ready.Reset();
            foreach (IChannel channel in _channels.Where(ChannelServices.RegisteredChannels.Contains))
            {
                ChannelServices.UnregisterChannel(channel);
            }
        }

        /// <summary>
        /// Takes the next queued task (waiting at most the given time), then checks every waiting task:
        /// one that may run runs, a rejected one is dropped, the others wait for the next round.
        /// </summary>
        public void RunQueuedTasks(TimeSpan wait)
        {
            APITask received = Api.TakeTask(wait);
            if (received != null)
            {
                Administrator.Report("task received: " + Describe(received));
                _waiting.Add(received);
            }
            foreach (APITask task in _waiting.ToList())
            {
                CheckTaskResult check = task.CheckTask(Administrator);
                if (check == CheckTaskResult.Ok)
                {
                    _waiting.Remove(task);
                    Run(task);
                }
                else if (check == CheckTaskResult.Rejected)
                {
                    _waiting.Remove(task);
                    Administrator.Report("task rejected: " + task.Name);
                }
                else if (task == received)
                {
                    Administrator.Report(string.Format("task waits ({0}): {1}", check, task.Name));
                }
            }
        }

        private void Run(APITask task)
        {
            try
            {
                task.Run(Administrator);
                Administrator.Report("task done: " + task.Name);
            }
            catch (Exception ex)
            {
                Logger.WriteException(ex);
                Administrator.Report(string.Format("task failed: {0}: {1}", task.Name, ex.Message));
            }
        }

        /// <summary>The task's name and the data it carries.</summary>
        private static string Describe(APITask task)
        {
            var parts = task.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Select(field => field.GetValue(task));
            return task.Name + string.Concat(parts.Select(Describe));
        }

        private static string Describe(object data)
        {
            var backup = data as DBBackupData;
            if (backup != null)
            {
                return string.Format(" server {0}, databases {1}", backup.ServerName ?? "(none)", string.Join(", ", backup.Database));
            }
            var trigger = data as RaiseSynchronizationNeedData;
            return trigger != null ? " trigger " + trigger.TriggerID : string.Empty;
        }
    }
}
