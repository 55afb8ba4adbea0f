/*
 * Message window view model that cancels its own opening when there is no user message to show.
 */
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.Services;
using IBardHighLevel.UserActionsFacadeHelpers;
using Ookii.Dialogs.Wpf;
using System.Windows;
using iBardWpfClient.Infrastructure.Helpers;
using Utils;
using System.Net.NetworkInformation;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using Language;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Windows;
using IBardCoreStructure;
using IBardCoreStructure.RemoteCommunication;


namespace iBardWpfClient.ViewModels.Modals
{
    class MessagesVM : WindowViewModel
    {
        private IUserMessage _userMessage;

        public IUserMessage UserMessage
        {
            get { return _userMessage; }
            set { Set(() => this.UserMessage, ref _userMessage, value);}
        }

        protected override void OnOpen()
        {
            // If UserMessage is null or has no message, CancelOpen is set and base.OnOpen is
            // skipped, so the window never shows. Only a real message runs the normal open path.
            if (this.UserMessage == null || !UserMessage.HasMessage)
            {
                CancelOpen = true;
            }
            else
            {
                base.OnOpen();
            }
        }
    }
}
