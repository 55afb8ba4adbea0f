using System.Collections.Generic;
using iBardWpfClient.Infrastructure;

namespace iBardWpfClient.ViewModels.General
{
    /// <summary>
    /// Mechanizm wspiera aplikację w zarządzaniu wieloma zasobami ViewModel danego typu 
    /// </summary>
    public class MultipleVMs<ItemVMType> : BaseViewModel where ItemVMType : BaseViewModel, new()
    {
        /// <summary>
        /// Tworzy i otwiera nowy zasób VM
        /// </summary>
        public ItemVMType OpenItemVM()
        {
            // The item is added to the tracked list and VMCreated subscribers run before Open is
            // called, so handlers see it unopened.
            ItemVMType nextVM = AddItemVM();
            nextVM.Open();
            return nextVM;
        }

        /// <summary>
        /// Tworzy nowy zasób VM, ale nie otwiera go
        /// </summary>
        public ItemVMType AddItemVM()
        {
            ItemVMType nextVM = new ItemVMType();
            // Unity fills injection members here, before the item is tracked or announced, so
            // handlers receive a built-up instance.
            VMContainer.BuildUp(nextVM);
            _viewModels.Add(nextVM);
            // Each item removes itself from the list when it closes, so Count reflects only items
            // not yet closed.
            nextVM.Closed += (s, a) =>{ _viewModels.Remove(nextVM); };
            OnVmCreated(new VMCreatedEventArgs(nextVM));
            return nextVM;
        }

        /// <summary>
        /// Closes last opened ViewModel. WARNING: Two calls at once can close the same ViewModel two times.
        /// System avoids it with synchronous operations flow - if it won't help try to use lock.
        /// </summary>
        public void CloseLastOpenedVM()
        {
            // The last tracked item is the last one created and not yet closed; with none, nothing closes.
            if (_viewModels.Count == 0)
                return;
            ItemVMType vmInContext = _viewModels[_viewModels.Count - 1];
            vmInContext.Close();
        }

        public int Count
        {
            get { return _viewModels.Count; }
        }

        public delegate void VMCreatedEventHandler(MultipleVMs<ItemVMType> sender, VMCreatedEventArgs args);
        public event VMCreatedEventHandler VMCreated
        {
            add { _vmCreatedEventHandlers.Add(value); }
            remove { _vmCreatedEventHandlers.Remove(value); }
        }

        private void OnVmCreated(VMCreatedEventArgs args)
        {
            // Handlers run in subscription order on the caller's thread; an exception from one
            // stops the rest and leaves the item already tracked.
            foreach (VMCreatedEventHandler handler in _vmCreatedEventHandlers)
            {
                handler.Invoke(this, args);
            }
        }

        /// <summary>
        /// Removes every subscriber at once, including ones added by other owners of this instance.
        /// </summary>
        public void ClearVMCreatedEvents()
        {
            _vmCreatedEventHandlers.Clear();
        }

        public class VMCreatedEventArgs
        {
            private readonly ItemVMType _itemVM;

            public VMCreatedEventArgs(ItemVMType itemVm)
            {
                _itemVM = itemVm;
            }

            public ItemVMType ItemVm
            {
                get { return _itemVM; }
            }
        }

        private readonly List<ItemVMType> _viewModels = new List<ItemVMType>();

        private readonly IList<VMCreatedEventHandler> _vmCreatedEventHandlers = new List<VMCreatedEventHandler>();
    }
}
