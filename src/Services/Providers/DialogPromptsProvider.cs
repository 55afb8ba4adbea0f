/*
 * Shows localized yes/no confirmations before deleting a task, a server's tasks, a schedule or a
 * filter. Each method puts the given name into its resource text with string.Format and returns
 * true only when the dialog result is Yes; any other result counts as a refusal.
 */
using IBardCoreStructure.HighLevelLogic.GUI;
using iBardWpfClient.Services.General;
using iBardWpfClient.ViewModels.Helpers;
using Language;

namespace iBardWpfClient.Services.Providers
{
    public class DialogPromptsProvider : ServiceBase
    {
        public bool ShowDeleteTaskConfirmationDialog(string taskName)
        {
            string messageBoxText = string.Format(Resource.DeleteTaskConfirmationText, taskName);
            var result = MessageBoxHelper.ShowYesNoDialog(messageBoxText);
            return result == YesNoDialogResult.Yes;
        }

        /// <summary>
        /// Confirms removal of all tasks of one SQL Server; the server name fills the text's
        /// placeholder.
        /// </summary>
        public bool ShowDeleteTasksConfirmationDialog(string sqlServerName)
        {
            string messageBoxText = string.Format(Resource.DeleteServerTasksConfirmationText, sqlServerName);
            var result = MessageBoxHelper.ShowYesNoDialog(messageBoxText);
            return result == YesNoDialogResult.Yes;
        }

        public bool ShowDeleteScheduleConfirmationDialog(string scheduleName)
        {
            string messageBoxText = string.Format(Resource.DeleteScheduleConfirmationText, scheduleName);
            var result = MessageBoxHelper.ShowYesNoDialog(messageBoxText);
            return result == YesNoDialogResult.Yes;
        }

        public bool ShowDeleteFilterConfirmationDialog(string filterName)
        {
            string messageBoxText = string.Format(Resource.DeleteFilterConfirmationText, filterName);
            var result = MessageBoxHelper.ShowYesNoDialog(messageBoxText);
            return result == YesNoDialogResult.Yes;
        }
    }
}
