using System;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using IBardCoreStructure.DataElements;
using WpfUtil.Collections.Items;

namespace iBardWpfClient.ViewModels.Items.TaskScheduler
{
    /// <summary>
    /// List item of a schedule (its id, name and kind); ItemIndex is its position in the list. It
    /// stands for the schedule wherever a descriptor is asked for.
    /// </summary>
    public class ScheduleDescriptorVM : BaseViewModel, IScheduleDescriptor, IHasItemIndex
    {
        private int _itemIndex;

        public ScheduleDescriptorVM(IScheduleDescriptor descriptor)
        {
            Descriptor = descriptor;
            // The kind comes by name, so the service may classify its schedules with an enum of
            // its own; a schedule of no known kind is a files schedule.
            var typed = descriptor as ScheduleDescriptor;
            ScheduleType type;
            Type = typed != null && typed.Type != null && Enum.TryParse(typed.Type.ToString(), out type) ? type : ScheduleType.Files;
        }

        /// <summary>
        /// Replaced when the schedule is saved anew; the other properties follow it.
        /// </summary>
        public IScheduleDescriptor Descriptor { get; set; }

        public long ProfileId
        {
            get { return Descriptor.ProfileId; }
        }

        public string Name
        {
            get { return Descriptor.UserFriendlyName; }
        }

        public bool IsDefaultProfile
        {
            get { return Descriptor.IsDefaultProfile; }
        }

        public string UserFriendlyName
        {
            get { return Descriptor.UserFriendlyName; }
        }

        public ScheduleType Type { get; private set; }

        public int ItemIndex
        {
            get { return _itemIndex; }
            set { Set(() => ItemIndex, ref _itemIndex, value); }
        }
    }
}
