/*
 * Base icon view model whose only behaviour is the Setted event. SetStatic or a subclass raises
 * it, and handlers are stored in a ThreadSafeEventWrapper rather than a plain delegate field.
 */
namespace iBardWpfClient.ViewModels.Taskbar.Icon
{
    public class IconVM
    {
        internal void SetStatic()
        {
            InvokeSetted();
        }

        #region Setted

        private readonly Utils.ThreadSafeEventWrapper<System.EventArgs> _setted =
            new Utils.ThreadSafeEventWrapper<System.EventArgs>();

        protected void InvokeSetted()
        {
            if (_setted != null) _setted.Raise(this, System.EventArgs.Empty);
        }

        public event System.EventHandler<System.EventArgs> Setted
        {
            add { _setted.AddHandler(value); }
            remove { _setted.RemoveHandler(value); }
        }

        #endregion        
    }
}
