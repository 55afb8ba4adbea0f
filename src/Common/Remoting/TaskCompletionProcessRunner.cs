using System;
using WpfUtil.Helpers.LongOperations;

namespace iBardWpfClient.Common.Remoting
{
    /// <summary>
    /// Handed to the service, by reference, for a task that ends with something to do in the GUI
    /// of this user; it keeps the task's target path and the GUI that serves it.
    /// </summary>
    public class TaskCompletionProcessRunner : MarshalByRefObject, ITaskCompletionProcessRunner
    {
        private readonly string _targetPath;
        private readonly WpfGuiProvider _guiProvider;

        public TaskCompletionProcessRunner(string targetPath, WpfGuiProvider guiProvider)
        {
            _targetPath = targetPath;
            _guiProvider = guiProvider;
        }
    }
}
