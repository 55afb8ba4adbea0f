// Stand-in for the maker's IBardCoreStructure.FunctionalSubsystems: event data of the service's subsystems.
using System;

namespace IBardCoreStructure.FunctionalSubsystems
{
    [Serializable]
    public class TasksInProgressChangedEventArgs : EventArgs
    {
        public TasksInProgressChangedEventArgs(int operationsCountInProgress)
        {
            OperationsCountInProgress = operationsCountInProgress;
        }

        public int OperationsCountInProgress { get; private set; }
    }
}
