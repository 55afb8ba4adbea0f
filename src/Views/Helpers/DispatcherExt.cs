/*
 * Thin wrappers for running code on another thread: one forwards to GUICommons.Invoke, the other
 * to Dispatcher.Invoke.
 */
using System;
using System.Windows.Threading;
using WpfUtil.Helpers;

namespace iBardWpfClient.Views.Helpers
{
    /// <summary>
    /// Runs code on the GUI thread.
    /// </summary>
    public static class DispatcherExt
    {
        public static void Invoke(Action action)
        {
            GUICommons.Invoke(action);
        }

        public static void Invoke(Dispatcher dispatcher, Delegate method, params object[] args)
        {
            // Blocks until the dispatcher's thread has run the method.
            dispatcher.Invoke(method, args);
        }
    }
}
