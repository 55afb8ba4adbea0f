/*
 * Static entry points that let any code show a message through the message box view model without
 * holding an instance. Exceptions are routed by an attribute on their type: warnings and
 * information go to their own boxes with placeholders replaced, and everything else is shown as an
 * error. The unknown-error methods choose a real or dummy reporting service depending on login
 * state, then open the log-sending prompt. Yes/no and redirection dialogs are built and shown
 * through GUICommons.Invoke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IBardCoreStructure.HighLevelLogic.GUI;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;

using System.Runtime.InteropServices;
using System.Windows.Interop;
using iBardWpfClient.Services.Lifecycle;
using Utils;
using iBardWpfClient.ViewModels.Dialogs;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using iBardWpfClient.Views.Dialogs;
using Language;
using WpfUtil.Helpers;

namespace iBardWpfClient.ViewModels.Helpers
{
    public static class MessageBoxHelper
    {
        #region Static System Message Boxes

        public static void ShowError(string message)
        {
            Show(message, Resource.UW_Error, null, MessageType.Error);
        }

        public static void ShowError(Exception ex)
        {
            // Known exceptions carry the MessageTyped attribute. For any other exception,
            // attribute is null and the raw message is shown as an error.
            var attribute = MessageTypedAttribute.GetAttributeValue(ex.GetType());
            string exceptionMessage = ex.Message;

            // only for known exceptions
            if (attribute != null)
            {
                // For example, a message containing $APP_NAME$ gets the fixed application name in
                // its place. Exceptions without the attribute keep their text unchanged.
                exceptionMessage = TranslateMsgAppName(ex.Message);

                switch (attribute.MessageType)
                {
                    // Falls through to the generic error box below, which shows the translated
                    // message.
                    case MessageType.Error:
                        // nothing special yet
                        break;

                    case MessageType.Warning:
                        MessageBoxHelper.ShowWarning(exceptionMessage);
                        return;

                    case MessageType.Information:
                        MessageBoxHelper.ShowInfo(exceptionMessage);
                        return;
                }
            }

            // Reached both for attributed Error exceptions and for any exception without the
            // attribute; the exception is passed along with the message.
            Show(exceptionMessage, AppService.GetWindowTitle(Resource.UW_Error), ex, MessageType.Error);
        }

        /// <summary>
        /// Logs an error and shows it.
        /// </summary>
        public static void ShowAndLogError(Exception ex)
        {
            Logger.WriteException(ex);

            ShowError(ex);
        }

        public static void ShowInfo(string message)
        {
            Show(message, Resource.UW_Information, null, MessageType.Information);
        }

        public static void ShowWarning(string message)
        {
            Show(message, Resource.UW_Warning, null, MessageType.Warning);
        }

        /// <summary>
        /// Unlike the private overload, this path leaves the custom message block visible in the
        /// dialog.
        /// </summary>
        public static void Show(string messageContent, string messageTitle, Exception exception)
        {
            var messageBox = VMContainer.Resolve<MessageBoxVM>();
            messageBox.Show(messageContent, messageTitle, exception);
        }

        /// <summary>
        /// Before login, the dummy service is used; once the user is logged in, the real reporting
        /// service sends the logs.
        /// </summary>
        public static void ShowUnknownError()
        {
            var loginService = ModelContainer.Resolve<LoginService>();

            IReportingService reportingService;

            if (loginService.LoginState != LoginState.Logged)
            {
                reportingService = ModelContainer.Resolve<DummyReportingService>();
            }
            else
            {
                reportingService = ModelContainer.Resolve<ReportingService>();
            }

            var message = VMContainer.Resolve<MessageBoxVM>();
            message.Show(reportingService);
        }

        /// <summary>
        /// Makes the same choice as ShowUnknownError, but the dummy service is given the login the
        /// user typed, because there is no logged-in session to identify them.
        /// </summary>
        public static void ShowUnknownLoginError(string login)
        {
            var loginService = ModelContainer.Resolve<LoginService>();

            IReportingService reportingService;

            if (loginService.LoginState == LoginState.Logged)
            {
                reportingService = ModelContainer.Resolve<ReportingService>();
            }
            else
            {
                var dummyReportingService = ModelContainer.Resolve<DummyReportingService>();
                dummyReportingService.UserLogin = login;
                reportingService = dummyReportingService;
            }

            var message = VMContainer.Resolve<MessageBoxVM>();
            message.Show(reportingService);
        }

        /// <summary>
        /// The buttons are labelled Delete and Cancel. Only an explicit true from ShowDialog counts
        /// as OK; false and null both map to Cancel.
        /// </summary>
        public static YesNoDialogResult ShowYesNoDialog(string content)
        {
            var dialog = PrepareYesNoDialog(content, Resource.Delete, Resource.Cancel);

            bool? dialogResult = null;
            GUICommons.Invoke(() => { dialogResult = dialog.ShowDialog(); });

            if (dialogResult == true)
                return YesNoDialogResult.OK;
            else
                return YesNoDialogResult.Cancel;
        }

        #endregion

        #region Non-static Message Box

        // Challenge (or requirement?): An Exception that is handled by the application should be presented as either a ‘Warning’ or an ‘Information’ message box

        // thrown in the app domain:
        // Information - more straightforward messages
        // Warning - probably to attract the user attention in case of controled problems 

        // any other exception - treated as an exception/error
        // not handled by the application

        private static void Show(string messageContent, string messageTitle, Exception exception = null, MessageType messageType = MessageType.Information)
        {
            // With the default arguments this gives an Information box with no exception. Passing
            // messageType reaches the view model overload that hides the custom message block.
            var messageBox = VMContainer.Resolve<MessageBoxVM>();
            messageBox.Show(messageContent, messageTitle, exception, messageType);
        }

        #endregion

        private static string TranslateMsgAppName(string msg)
        {
            // $APP_NAME$ is replaced first. It does not match inside $FULL_APP_NAME$, because an
            // underscore, not a dollar sign, comes before APP there, so the two placeholders are
            // handled independently.
            string result = msg.Replace("$APP_NAME$", "iBard24");
            result = result.Replace("$FULL_APP_NAME$", "iBard24");
            return result;
        }


        /// <summary>
        /// Resolves the view and its view model on the UI thread and sets the view model as
        /// DataContext. The local variable is captured by the lambda and returned after Invoke
        /// completes.
        /// </summary>
        private static YesNoDialog PrepareYesNoDialog(string content, string yesLabel, string noLabel, string title = "iBard24")
        {
            YesNoDialog dialog = null;
            GUICommons.Invoke(() =>
            {
                dialog = ViewContainer.Resolve<YesNoDialog>();

                var dc = VMContainer.Resolve<YesNoVM>();
                dc.Title = title;
                dc.Content = content;
                dc.YesLabel = yesLabel;
                dc.NoLabel = noLabel;

                dialog.DataContext = dc;
            });

            return dialog;
        }

        public static void ShowMissingArsRegulationsDialog(string redirectionUrl)
        {
            // The whole sequence runs through GUICommons.Invoke because it creates and shows a
            // window.
            GUICommons.Invoke(() =>
            {
                ModalWithWWWRedirectionVM modalWithWWWRedirectionVM = VMContainer.Resolve<ModalWithWWWRedirectionVM>();
                
                modalWithWWWRedirectionVM.PrepareMissingArsRegulationsDialog(redirectionUrl);
                ShowModalWithWWWRedirectionVM(modalWithWWWRedirectionVM);
            });
        }

        private static void ShowModalWithWWWRedirectionVM(ModalWithWWWRedirectionVM modalWithWWWRedirectionVM)
        {
            InfoWithWWWRedirectionDialog dialog = ViewContainer.Resolve<InfoWithWWWRedirectionDialog>();
            // Lets the view model close the window by raising Closed; ShowDialog below blocks
            // until that happens.
            modalWithWWWRedirectionVM.Closed += (_, __) => dialog.Close();
            dialog.DataContext = modalWithWWWRedirectionVM;
            dialog.ShowDialog();
        }
    }
}
