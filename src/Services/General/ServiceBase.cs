/*
 * Base for client services: Open and Close only call the virtual OnOpen and OnClose hooks, which
 * do nothing here and are overridden by services that need setup or teardown.
 */
namespace iBardWpfClient.Services.General
{
    public class ServiceBase : IServiceBase
    {
        #region Public

        public void Open()
        {
            OnOpen();
        }

        #endregion Public

        #region Protected

        protected virtual void OnOpen()
        {
        }

        #endregion

        #region Public

        public void Close()
        {
            OnClose();
        }

        #endregion

        #region Protected

        protected virtual void OnClose()
        {
        }

        #endregion
    }
}
