/*
 * Download-side task view model. Progress, bitrate and extended state come from the transfer
 * session's current task info, while the icon comes from the task itself. Each
 * SessionParamsChanged event from the session triggers a full refresh. One shared visitor turns
 * extended states into a name and an icon.
 */
using System;
using iBardWpfClient.ViewModels.Items;
using iBardWpfClient.ViewModels.Items.Tasks;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using iBardWpfClient.ViewModels.Lifecycle.Transfers;
using iBardWpfClient.Common.Visitors;
using Unity;
using iBardWpfClient.Services;
using System.Windows;
using Utils;

namespace iBardWpfClient.ViewModels.Lifecycle.Transfers
{
    internal class DownloadTransferTaskVM : TransferTaskVM
    {
        #region Fields

        private TransferSessionService _transferSession;
        /// <summary>
        /// Accept stores its results in LastName and StateIcon, so each read must call Accept
        /// immediately before reading them.
        /// </summary>
        private readonly ExtendedTTStateNameVisitor _toNameConverter = new ExtendedTTStateNameVisitor();

        #endregion Fields

        #region MVVM

        #region Constructors

        public DownloadTransferTaskVM(TransferSessionService transferSessionService)
        {
            TransferSession = transferSessionService;
        }

        #endregion Constructors

        #region Properties

        private TransferSessionService TransferSession
        {
            get
            {
                return _transferSession;
            }
            set
            {
                if (_transferSession != value)
                {
                    // Assigning the session refreshes all bindings at once, and every later
                    // SessionParamsChanged from it refreshes them again through Update.
                    _transferSession = value;
                    HandleTransferTaskParmasChanged();
                    _transferSession.SessionParamsChanged += (s, e) =>
                    {
                        Update();
                    };
                }
            }
        }

        public override float Progress
        {
            get
            {
                // With no session or no current task info, progress and bitrate read as 0.
                if (TransferSession == null || TransferSession.CurrentTaskInfo == null)
                    return 0f;
                return TransferSession.CurrentTaskInfo.Progress;
            }
        }

        public override float Bitrate
        {
            get
            {
                if (TransferSession == null || TransferSession.CurrentTaskInfo == null)
                    return 0f;
                return TransferSession.CurrentTaskInfo.Bitrate;
            }
        }

        public override string ExtendedState
        {
            get
            {
                if (TransferSession == null || TransferSession.CurrentTaskInfo == null)
                    return string.Empty;
                // The state is read from the session's current task info, unlike StateIcon, which
                // reads TransferTask.
                TransferSession.CurrentTaskInfo.ExtendedState.Accept(_toNameConverter);
                return _toNameConverter.LastName;
            }
        }

        public override StatusTypes StateIcon
        {
            get
            {
                // Until a task is assigned, the icon shows Pending.
                if (TransferTask == null)
                    return StatusTypes.Pending;
                TransferTask.ExtendedState.Accept(_toNameConverter);
                return _toNameConverter.StateIcon;
            }
        }

        #endregion Properties

        #endregion MVVM
    }
}
