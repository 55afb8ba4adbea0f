using System.Windows;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.Views.Assemblers.General;
using iBardWpfClient.Views.Dialogs;

namespace iBardWpfClient.Views.Assemblers.Lifecycle
{
    /// <summary>
    /// Runs before the full init stages: the application lives in the tray, so it ends only when
    /// told to, and every later assembler shares the one WindowVMConnector registered here.
    /// </summary>
    public class PreInitAssembler
    {
        private readonly App _app;

        public PreInitAssembler(App app)
        {
            _app = app;
        }

        public void Assembly()
        {
            _app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            ViewContainer.RegisterInstance(new WindowVMConnector());
            // Message boxes are needed from here on, before any login.
            ViewContainer.AssemblyWindowAndVM<MessageBoxDialog, MessageBoxVM>();
        }
    }
}
