/*
 * An observable list of schedule descriptor view models whose constructors start it empty or pass
 * a list or any sequence of items on to the ModelObservableCollection base.
 */
using System.Collections.Generic;
using WpfUtil.Collections;
using iBardWpfClient.ViewModels.Items.TaskScheduler;

namespace iBardWpfClient.ViewModels.Helpers.Collections
{
    public class ScheduleDescriptorVMsList : ModelObservableCollection<ScheduleDescriptorVM>
    {
        public ScheduleDescriptorVMsList()
        {
        }

        public ScheduleDescriptorVMsList(List<ScheduleDescriptorVM> list)
            : base(list)
        {
        }

        public ScheduleDescriptorVMsList(IEnumerable<ScheduleDescriptorVM> collection)
            : base(collection)
        {
        }
    }
}
