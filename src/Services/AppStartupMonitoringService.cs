/*
 * Holds the application's startup status and, whenever it changes, notifies
 * InitializationStatusChanged with both the old and the new value; opening the service sets the
 * first status.
 */
using System;
using iBardWpfClient.Services.General;

namespace iBardWpfClient.Services
{
    public class AppStartupMonitoringService : ServiceBase
    {
        #region fields

        private InitializationStatus _initializationStatus;
        
        #endregion fields

        #region events

        /// <summary>
        /// This is a plain delegate field: subscribers attach with +=, and assigning with =
        /// replaces every earlier handler.
        /// </summary>
        public EventHandler<InitializationStatusEventArgs> InitializationStatusChanged;

        #endregion events

        #region Public

        /// <summary>
        /// Assigning the current value again raises nothing; only a real change stores the value
        /// and then raises the notification.
        /// </summary>
        public InitializationStatus InitializationStatus
        {
            get { return _initializationStatus; }
            set
            {
                var oldStatus = _initializationStatus;
                if (oldStatus != value)
                {
                    _initializationStatus = value;
                    OnInitializationStatusChanged(oldStatus, value);
                }
            }
        }

        #endregion

        #region Protected

        protected override void OnOpen()
        {
#pragma warning disable 612
            // Warning 612 is silenced because this enum member is marked obsolete.
            InitializationStatus = InitializationStatus.ServiceInitialization;
#pragma warning restore 612
        }

        #endregion

        #region Private

        private void OnInitializationStatusChanged(InitializationStatus oldStatus, InitializationStatus newStatus)
        {
            if (InitializationStatusChanged != null)
            {
                InitializationStatusChanged(this, new InitializationStatusEventArgs(oldStatus, newStatus));
            }
        }

        #endregion
    }

    public class InitializationStatusEventArgs : EventArgs
    {
        public InitializationStatus OldStatus { get; set; }
        public InitializationStatus NewStatus { get; set; }

        public InitializationStatusEventArgs(InitializationStatus oldStatus, InitializationStatus newStatus)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }
    }
}
