/*
 * Base view model for one transfer task. It exposes the task's file name, direction, size and id,
 * and returns empty values while no task is set. Progress, bitrate, extended state and icon are
 * left to subclasses. Identity is the task id, and one notification routine refreshes every
 * displayed property whenever the task or its live data changes.
 */
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using Utils;
using WpfUtil.Collections.Items;
using System.IO;
using System.Windows;
using System;

namespace iBardWpfClient.ViewModels.Items.Tasks
{
    public abstract class TransferTaskVM : BaseViewModel
    {
        private ITransferTask _transferTask;

        #region Properties

        public ITransferTask TransferTask
        {
            get
            {
                return _transferTask;
            }
            set
            {
                // Assigning the same task again raises nothing, while a different one, null
                // included, refreshes all bindings.
                if (_transferTask != value)
                {
                    _transferTask = value;
                    HandleTransferTaskParmasChanged();
                }
            }
        }

        public string Name
        {
            get
            {
                if (_transferTask != null)
                    return Path.GetFileName(_transferTask.LocalPath.FullPath);

                return string.Empty;
            }
        }

        public string Status
        {
            get
            {
                if (_transferTask != null)
                    return _transferTask.Direction.ToString();

                return string.Empty;
            }
        }

        public long Size
        {
            get
            {
                if (_transferTask != null)
                    return _transferTask.Size;

                return 0;
            }
        }

        public abstract string ExtendedState
        {
            get;
        }

        public abstract StatusTypes StateIcon
        {
            get;
        }

        public Guid Id
        {
            get
            {
                if (_transferTask != null)
                    return _transferTask.Id;

                return Guid.Empty;
            }
        }

        public abstract float Progress
        {
            get;
        }

        public abstract float Bitrate
        {
            get;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Two view models are equal when their tasks' ids match. Any model without a task reports
        /// Guid.Empty, so two such models compare equal.
        /// </summary>
        private static EqualityHelper<TransferTaskVM>.EqualityHelperComparer<TransferTaskVM> helperEqualComparer = (ttvm1, ttvm2) =>
        {
            return ttvm1.Id == ttvm2.Id;
        };

        public override bool Equals(object obj)
        {
            return EqualityHelper<TransferTaskVM>.Equals(this, obj, helperEqualComparer);
        }

        public override int GetHashCode()
        {
            // The hash is built from Id alone, the same value the Equals comparer checks.
            return EqualityHelper<TransferTaskVM>.GetHashCode(Id);
        }

        #endregion Methods

        #region HandleSessionChanged

        /// <summary>
        /// Lets subclasses refresh the bindings when live transfer data changes without the task
        /// reference changing.
        /// </summary>
        protected void Update()
        {
            HandleTransferTaskParmasChanged();
        }

        protected void HandleTransferTaskParmasChanged()
        {
            // Every property is notified, abstract ones included, because each value here is
            // computed on read.
            RaisePropertyChanged(() => Status);
            RaisePropertyChanged(() => ExtendedState);
            RaisePropertyChanged(() => StateIcon);
            RaisePropertyChanged(() => Name);
            RaisePropertyChanged(() => Progress);
            RaisePropertyChanged(() => Bitrate);
            RaisePropertyChanged(() => Size);
        }

        #endregion HandleSessionChanged
    }
}
