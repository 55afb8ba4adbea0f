/*
 * Static access point for services kept in a Unity container that a ContainerController supplies.
 * Init must run first: Initialized only reports whether a controller is set, and every other
 * member goes through Instance, which dereferences the controller. Service registration is typed
 * against IServiceBase, and the open variants call Open on the registered object before returning
 * it.
 */
using Unity;
using iBardWpfClient.Services.General;

namespace iBardWpfClient.Infrastructure {
    public class ModelContainer {
        private static ContainerController _containerContoller;
        /// <summary>
        /// Calling Init again swaps the controller, and with it the container that all later calls
        /// reach.
        /// </summary>
        public static void Init(ContainerController container) {
            _containerContoller = container;
        }

        public static bool Initialized {
            get {
                return _containerContoller != null;
            }
        }

        public static IUnityContainer Instance {
            get {
                // Read on every access, so if the controller's current container changes, later
                // calls use the new container.
                return _containerContoller.CurrentContainer;
            }
        }

        public static void BuildUp<T>(T obj) {
            Instance.BuildUp(obj);
        }

        /// <summary>
        /// The constraint T : S, new() maps contract S to implementation T, and the registered T
        /// object is handed back to the caller.
        /// </summary>
        internal static T RegisterService<S,T>() where S : IServiceBase where T : S, new() {
            return Instance.Register<S, T>();
        }

        internal static T RegisterService<T>() where T : IServiceBase, new() {
            return RegisterService<T, T>();
        }

        internal static T RegisterAndOpenService<S,T>() where S : IServiceBase where T : S, new() {
            // Open is called only after registration, so the service is already in the container
            // when it opens.
            T service = RegisterService<S, T>();
            service.Open();
            return service;
        }

        internal static T RegisterAndOpenService<T>() where T : IServiceBase, new() {
            return RegisterAndOpenService<T, T>();
        }
        
        public static void RegisterInstance<T>(T obj) {
            Instance.RegisterInstance(obj);
        }

        public static T Resolve<T>() {
            return Instance.Resolve<T>();
        }
    }
}
