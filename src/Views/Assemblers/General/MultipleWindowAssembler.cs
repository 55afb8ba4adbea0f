using System;
using System.Windows;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.General;
using Unity;

namespace iBardWpfClient.Views.Assemblers.General
{
    /// <summary>
    /// For view models with MultipleVMAttribute: each item view model created by the shared
    /// MultipleVMs gets a window of its own, unloaded when it closes.
    /// </summary>
    public class MultipleWindowAssembler<Wnd, MultipleVMsType, ItemVM> : BaseAssembler
        where Wnd : Window, new()
        where MultipleVMsType : MultipleVMs<ItemVM>
        where ItemVM : WindowViewModel, new()
    {
        private readonly Action<Wnd> _initAction;
        private WindowVMConnector _connector;

        public MultipleWindowAssembler(Action<Wnd> initAction)
        {
            _initAction = initAction;
        }

        [InjectionMethod]
        public void Inject(WindowVMConnector connector)
        {
            _connector = connector;
        }

        public override void Assembly()
        {
            VMContainer.Instance.Resolve<MultipleVMsType>().VMCreated +=
                (sender, args) => _connector.Connect(args.ItemVm, _initAction, true);
        }
    }
}
