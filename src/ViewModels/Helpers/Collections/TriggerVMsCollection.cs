using System.Collections.Generic;
using iBardWpfClient.ViewModels.Items.TaskScheduler;
using WpfUtil.Collections;

namespace iBardWpfClient.ViewModels.Helpers.Collections
{
    /// <summary>
    /// Observable list of the triggers of one schedule.
    /// </summary>
    public class TriggerVMsCollection : ModelObservableCollection<TriggerVM>
    {
        public TriggerVMsCollection(IEnumerable<TriggerVM> collection)
            : base(collection)
        {
        }
    }
}
