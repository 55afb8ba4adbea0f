// Stand-in for the maker's contract of a GUI-side runner of task-completion processes (namespace WpfUtil.Helpers.LongOperations; no WPF).
namespace WpfUtil.Helpers.LongOperations
{
    /// <summary>Runs what has to happen in the GUI when a task completes (the client implements it).</summary>
    public interface ITaskCompletionProcessRunner
    {
    }
}
