/*
 * Data bag shared by the steps of the backup and synchronization wizards. Steps write the user's
 * choices here and the finishing code reads them. The filter and schedule id and name properties
 * read straight through the selected view models, so they throw if nothing is selected.
 */
using IBardCoreStructure.FunctionalSubsystems.Crypt;

using iBardWpfClient.Common.Helpers;
using iBardWpfClient.ViewModels.Items;
using iBardWpfClient.ViewModels.Items.TaskScheduler;
using iBardWpfClient.ViewModels.Windows;

namespace iBardWpfClient.ViewModels.Wizards.FilesBackupVMs
{
    public class FilesBackupWizardObject : IRemoteActionInfo
    {
        public bool ForceVSS { get; set; }

        public bool CompressPackages { get; set; }

        public string ResultSelectedPath { get; set; }

        public string[] Roots { get; set; }

        public FilterVM SelectedFilter { get; set; }

        public ScheduleDescriptorVM SelectedSchedule { get; set; }

        public RemoteContentAction RemoteAction { get; set; }

        /// <summary>
        /// No null check: this throws a NullReferenceException when SelectedFilter has not been
        /// assigned.
        /// </summary>
        public long SelectedFilterId { get { return SelectedFilter.ProfileId; } }

        public long SelectedScheduleId { get { return SelectedSchedule.ProfileId; } }

        public string SelectedScheduleName { get { return SelectedSchedule.Name; } }

        public EncryptionType EncryptionType { get; set; }

        public bool SynchronizeContent { get; set; }
    }
}
