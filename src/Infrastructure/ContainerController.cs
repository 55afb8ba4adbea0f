/*
 * Keeps a root container for essentials and a current container that starts out as that root.
 * After login, the current container becomes a child of the root. Registrations made after login
 * can then be discarded by disposing the child and creating a new one, while the root's
 * registrations remain.
 */
using Unity;

namespace iBardWpfClient.Infrastructure
{
    public class ContainerController
    {
        private readonly IUnityContainer _essencialsContainer;
        private IUnityContainer _currentContainer;
        private ContainerMode _containerMode;

        private readonly object _instanceLock = new object();

        public ContainerController()
        {
            _essencialsContainer = new UnityContainer();
            _currentContainer = _essencialsContainer;
        }

        public IUnityContainer CurrentContainer
        {
            get
            {
                lock (_instanceLock)
                {
                    return _currentContainer;
                }
            }
        }

        public ContainerMode Mode
        {
            get
            {
                lock (_instanceLock)
                {
                    return _containerMode;
                }
            }
            private set
            {
                lock (_instanceLock)
                {
                    _containerMode = value;
                }
            }
        }

        public void SetToAfterLoginMode()
        {
            _containerMode = ContainerMode.AfterLogin;
            CreateAndSetChildContainer();
        }

        private void CreateAndSetChildContainer()
        {
            _currentContainer = _essencialsContainer.CreateChildContainer();
        }

        /// <summary>
        /// Expects SetToAfterLoginMode to have run first, so that the container disposed here is a
        /// child and the root stays intact.
        /// </summary>
        public void ClearAfterLoginData()
        {
            _currentContainer.Dispose();
            CreateAndSetChildContainer();
        }
    }
}
