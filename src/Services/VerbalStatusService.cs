/*
 * Keeps per-origin statuses in a dictionary under a lock, recomputes the overall status on each
 * update and hands it to subscribers in VerbalStatusChangedEventArgs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IBardCoreStructure.FunctionalSubsystems.CommonTypes;
using iBardWpfClient.Services.General;
using Utils;

namespace iBardWpfClient.Services
{
    public class VerbalStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The overall status after the change, not the status of the origin that reported.
        /// </summary>
        public VerbalStatus NewStatus { get; private set; }

        public VerbalStatusChangedEventArgs(VerbalStatus newStatus)
        {
            NewStatus = newStatus;
        }
    }

    /// <summary>
    /// Keeps the verbal status that each part of the client reports and gives one overall status:
    /// the highest one reported (Transfering before Ok). VerbalStatusChanged is raised only when
    /// the overall status changes.
    /// </summary>
    public class VerbalStatusService : ServiceBase
    {
        private readonly Dictionary<VerbalStatusOrigin, VerbalStatus> _statuses = new Dictionary<VerbalStatusOrigin, VerbalStatus>();
        private readonly ThreadSafeEventWrapper<VerbalStatusChangedEventArgs> _verbalStatusChanged =
            new ThreadSafeEventWrapper<VerbalStatusChangedEventArgs>();
        /// <summary>
        /// Overall status before any report, so an origin's first Ok report raises nothing.
        /// </summary>
        private VerbalStatus _verbalStatus = VerbalStatus.Ok;

        public event EventHandler<VerbalStatusChangedEventArgs> VerbalStatusChanged
        {
            add { _verbalStatusChanged.AddHandler(value); }
            remove { _verbalStatusChanged.RemoveHandler(value); }
        }

        public void SetVerbalStatus(VerbalStatus status, VerbalStatusOrigin origin)
        {
            VerbalStatus overall;
            lock (_statuses)
            {
                // A later report from the same origin replaces its earlier one, so an origin can
                // lower the overall status again.
                _statuses[origin] = status;
                overall = _statuses.Values.Max();
                if (overall == _verbalStatus)
                {
                    return;
                }
                _verbalStatus = overall;
            }
            // Raised after the lock is released, so handlers run without blocking other callers of
            // SetVerbalStatus.
            _verbalStatusChanged.Raise(this, new VerbalStatusChangedEventArgs(overall));
        }
    }
}
