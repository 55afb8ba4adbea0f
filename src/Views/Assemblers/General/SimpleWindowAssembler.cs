/*
 * Pairs the single WndVM that VMContainer resolves with a Wnd window through the injected
 * WindowVMConnector, passing the init action and unload flag on unchanged. Unity must call Inject
 * before Assembly runs, or _connector is still null.
 */
using System;
using System.Windows;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.General;
using Unity;

namespace iBardWpfClient.Views.Assemblers.General
{
    /// <summary>
    /// Connects the registered view model of type WndVM to a window of type Wnd.
    /// </summary>
    public class SimpleWindowAssembler<Wnd, WndVM> : BaseAssembler
        where Wnd : Window, new()
        where WndVM : WindowViewModel, new()
    {
        private readonly Action<Wnd> _initAction;
        private readonly bool _unloadOnClose;
        private WindowVMConnector _connector;

        /// <summary>
        /// Passes false as the unload flag.
        /// </summary>
        public SimpleWindowAssembler(Action<Wnd> initAction)
            : this(initAction, false)
        {
        }

        public SimpleWindowAssembler(Action<Wnd> initAction, bool unloadOnClose)
        {
            _initAction = initAction;
            _unloadOnClose = unloadOnClose;
        }

        [InjectionMethod]
        public void Inject(WindowVMConnector connector)
        {
            _connector = connector;
        }

        public override void Assembly()
        {
            // WndVM is resolved only when this runs, so it must already be registered in
            // VMContainer by then.
            _connector.Connect(VMContainer.Resolve<WndVM>(), _initAction, _unloadOnClose);
        }
    }
}
