/*
 * An observable collection of task view models with no members of its own.
 */
using iBardWpfClient.ViewModels.Items.Tasks;
using WpfUtil.Collections;

namespace iBardWpfClient.ViewModels.Items.Tasks
{
    public class TaskBaseVMsList : ModelObservableCollection<TaskBaseVM>
    {
    }
}
