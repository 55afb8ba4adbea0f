using iBardWpfClient.ViewModels.Items.Tasks;

namespace iBardWpfClient.ViewModels.Items.ListView
{
    /// <summary>
    /// A row of the task list that holds rows of its own.
    /// </summary>
    public interface IListView
    {
        TaskBaseVMsList Items { get; }
    }
}
