using System;
using IBardHighLevel.UserActionsFacadeHelpers;

namespace iBardWpfClient.Services
{
    /// <summary>
    /// Sends a problem report with the log files, or packs the logs for the user to send by hand.
    /// </summary>
    public interface IReportingService
    {
        /// <summary>
        /// Raised when the sending of a report starts.
        /// </summary>
        event EventHandler SendLogFilesStarted;

        /// <summary>
        /// Raised when the sending of a report ends; ExceptionThrown tells that it failed.
        /// </summary>
        event EventHandler<OperationWorkerEventArgs> SendLogFilesEnded;

        /// <summary>
        /// Starts sending the message with the logs and returns at once.
        /// </summary>
        void SendLogFiles(string message);

        /// <summary>
        /// Packs the logs into an archive and returns its path.
        /// </summary>
        string PrepareLogsPack();
    }
}
