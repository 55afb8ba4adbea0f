/*
 * Maps each transfer-task state type to a localized label and a status icon. After a Visit call,
 * LastName and StateIcon hold that state's result and keep it until the next Visit, so one
 * instance only ever reports the most recent state visited.
 */
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using Language;
using Utils;

namespace iBardWpfClient.Common.Visitors
{
    internal class ExtendedTTStateNameVisitor : ExtendedTTStateVisitor
    {
        /// <summary>
        /// Both setters are private, so only the Visit overloads change these values; before any
        /// Visit they are null and the enum default.
        /// </summary>
        public string LastName { get; private set; }
        public StatusTypes StateIcon { get; private set; }


        public void Visit(Waiting stoppedState)
        {
            LastName = Resource.ExtTTState_Waiting;
            StateIcon = StatusTypes.Queued;
        }

        public void Visit(Connecting stoppedState)
        {
            LastName = Resource.ExtTTState_Connecting;
            StateIcon = StatusTypes.Processing;
        }

        public void Visit(WaitingForStream stoppedState)
        {
            LastName = Resource.ExtTTState_WaitingForStream;
            StateIcon = StatusTypes.Queued;
        }

        public void Visit(EvaluatingStreamSize stoppedState)
        {
            LastName = Resource.ExtTTState_EvaluatingStreamSize;
            StateIcon = StatusTypes.Processing2;
        }

        public void Visit(Transfering stoppedState)
        {
            LastName = Resource.ExtTTState_Transferring;
            StateIcon = StatusTypes.Processing3;
        }

        public void Visit(Stopped stoppedState)
        {
            LastName = Resource.ExtTTState_Stopped;
            StateIcon = StatusTypes.Stopped;
        }

        public void Visit(Completed stoppedState)
        {
            LastName = Resource.ExtTTState_Completed;
            // Stopped and Completed share the Stopped icon, as Waiting and WaitingForStream share
            // Queued, so only the label tells those states apart.
            StateIcon = StatusTypes.Stopped;
        }



    }
}
