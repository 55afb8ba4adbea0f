using Utils;
using IBardCoreStructure.HighLevelLogic.GUI;
using iBardWpfClient.Services.General;
using WpfUtil.Collections;
using System;

namespace iBardWpfClient.Services
{
	public class ErrorCollectingService : ServiceBase
	{
		private const int ListMax = 256;

        /// <summary>
        /// Holds at most 256 errors, newest first; once full, further ones are dropped by the
        /// list's Drop policy.
        /// </summary>
        private readonly BoundedLinkedList<CollectedError> _errors =
            new BoundedLinkedList<CollectedError>(ListMax, OnMaxExcededAction.Drop);

	    private DateTime? _lastSkippedDate;


		public BoundedLinkedList<CollectedError> Errors
		{
			get { return _errors; }
		}


        /// <summary>
		/// This function records the error and checks whether it meets criteria of showing to the user.
		/// </summary>
        /// <param name="exception"> This exception will be reported. </param>
        /// <param name="guiProvider"> GUI this exception is associated with. </param>
        public bool PostErrorMessage(Exception exception, IGuiProvider guiProvider)
		{
            return PostErrorMessage(exception, true, guiProvider);
		}

		/// <summary>
		/// This function records the error and checks whether it meets criteria of showing to the user.
		/// </summary>
		/// <param name="exception"> This exception will be reported. </param>
		/// <param name="subsystem"> Subsystem that generated the error </param>
        /// <param name="guiProvider"> GUI this exception is associated with. </param>
        public bool PostErrorMessage(Exception exception, CollectedError.Subsystem subsystem, IGuiProvider guiProvider)
		{
            return PostErrorMessage(exception, subsystem, true, guiProvider);
		}

        /// <summary>
        /// This function records the error and checks whether it meets criteria of showing to the user.
        /// This depends on the value of notifyUser parameter.
        /// </summary>
        /// <param name="exception"> This exception will be reported. </param>
        /// <param name="notifyUser">Should we notify the user?</param>
        /// <param name="guiProvider"> GUI this exception is associated with. </param>
        public bool PostErrorMessage(Exception exception, bool notifyUser, IGuiProvider guiProvider)
        {
            return PostErrorMessage(new CollectedError(exception) { NotifyUser = notifyUser }, guiProvider);
        }

        /// <summary>
        /// This function records the error and checks whether it meets criteria of showing to the user.
        /// This depends on the value of notifyUser parameter.
        /// </summary>
        /// <param name="exception"> This exception will be reported. </param>
        /// <param name="notifyUser">Should we notify the user?</param>
        /// <param name="subsystem"> Subsystem that generated the error </param>
        /// <param name="guiProvider"> GUI this exception is associated with. </param>
        public bool PostErrorMessage(Exception exception, CollectedError.Subsystem subsystem, bool notifyUser, IGuiProvider guiProvider)
        {
            return PostErrorMessage(new CollectedError(exception, subsystem) { NotifyUser = notifyUser }, guiProvider);
        }

        /// <summary>
        /// This function records the error and checks whether it meets criteria of showing to the user.
        /// </summary>
        /// <param name="guiProvider"> GUI this exception is associated with. </param>
        public bool PostErrorMessage(CollectedError collectedError, IGuiProvider guiProvider)
        {

            // check out if need to show and capture exception
            var policyNotifyUser = collectedError.NotifyUser;
            // Information messages are never shown, and the GUI's exception policy decides the
            // rest and records that the exception was raised.
            if (policyNotifyUser)
            {
                policyNotifyUser = collectedError.MessageType_ != MessageType.Information;
                if (policyNotifyUser)
                {
                    var exceptionPolicy = guiProvider.ExceptionUserNotifyPolicy;
                    policyNotifyUser = exceptionPolicy.ShouldNotifyUser(collectedError.Exception);
                    exceptionPolicy.PostExceptionRaised(collectedError.Exception);
                }
            }

            // A missing or later-than-end start time is set to the end time, so every stored error
            // has a valid span.
            if (collectedError.StartErrorTime > collectedError.EndErrorTime ||
                collectedError.StartErrorTime == new DateTime())
                collectedError.StartErrorTime = collectedError.EndErrorTime;
            // Every stored error counts at least one occurrence.
            if (collectedError.RepeatCount <= 0)
                collectedError.RepeatCount = 1;

            // Errors are added at the head, so First is the newest entry; Last only tests that the
            // list is not empty.
            var lastElement = _errors.Last != null ? _errors.First.Value : null;
            var repeatedError = false;

            if (lastElement != null && collectedError.Message == lastElement.Message)
            {
                // An identical message within 2 minutes (120000 ms) of the last merged one is
                // merged. With the last merge at 10:00:00, a repeat at 10:01:59 merges and moves
                // the deadline to 10:03:59.
                var lastSkippedDeadline = (_lastSkippedDate ?? lastElement.EndErrorTime).AddMilliseconds(2 * 60 * 1000);
                if (collectedError.EndErrorTime.CompareTo(lastSkippedDeadline) <= 0)
                {
                    _lastSkippedDate = collectedError.EndErrorTime;
                    repeatedError = true;
                }
                else
                    _lastSkippedDate = null;
            }
            else
                _lastSkippedDate = null;

            // add error to list
            AddItem(collectedError, repeatedError);

            // return if showin the errow
            return policyNotifyUser;
        }

        /// <summary>
        /// Clears the queue
        /// </summary>
        public void Clear()
        {
            // Resetting the skip date keeps the first error after clearing from being merged with
            // an old one.
            _lastSkippedDate = null;
            _errors.Clear();
        }

        /// <summary>
        /// Adds new error to the head of the queue.
        /// </summary>
        /// <param name="collectedError">error to store</param>
        /// <param name="repeatedError"> if this is repeated error.</param>
        private void AddItem(CollectedError collectedError, bool repeatedError)
        {
            // if repeated error -> increase count
            if (repeatedError)
            {
                // A repeat updates the newest entry in place rather than adding a new one, so the
                // list size does not change.
                var last = _errors.First.Value;
                last.RepeatCount++;
                last.EndErrorTime = collectedError.EndErrorTime;
                return;
            }
            _errors.AddFirst(collectedError);
        }
	}
}
