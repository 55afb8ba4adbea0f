/*
 * Static access point for view models in the container given by a ContainerController, which Init
 * must set before any other call. Types marked with MultipleVMAttribute are never registered or
 * resolved directly; a MultipleVMs<T> wrapper is registered in their place, and each Resolve asks
 * that wrapper for a new item view model. Every other view model is registered with a callback
 * that calls RaiseRegister on it.
 */
using System;
using Unity;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.ViewModels.Windows;

namespace iBardWpfClient.Infrastructure
{
    public class VMContainer
    {
        private static ContainerController _containerContoller;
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
                return _containerContoller.CurrentContainer;
            }
        }

        public static void BuildUp<T>(T obj) {
            Instance.BuildUp(obj);
        }

        public static void RegisterViewModel<S, T>() where T : S, new() where S : BaseViewModel {
            if (MultipleVMAttribute.IsDefined<T>(true)) {
                // The wrapper is keyed by T alone, so a separate contract type S cannot be
                // honoured and is rejected.
                if (typeof(S) != typeof(T)) {
                    throw new ArgumentException("Cannot register multiple VM with diffrent type");
                }
                // Recurses with the wrapper type as both S and T, so the wrapper is registered
                // through the same path.
                RegisterViewModel<MultipleVMs<T>, MultipleVMs<T>>();
                return;
            }
            Instance
                .Register<S, T>(vm => vm.RaiseRegister());
        }

        public static void RegisterInstance<T>(T obj) {
            Instance.RegisterInstance(obj);
        }
        
        public static T Resolve<T>() where T : BaseViewModel, new() {
            bool isMultipleVM = MultipleVMAttribute.IsDefined<T>(true);
            if (isMultipleVM) {
                // All calls for such a T share one resolved wrapper, and each call returns
                // whatever AddItemVM yields rather than a container-resolved T.
                MultipleVMs<T> multipleVM = Instance.Resolve<MultipleVMs<T>>();
                return multipleVM.AddItemVM();
            }
            return Instance.Resolve<T>();
        }

        public static T BuildUpNew<T>() where T : BaseViewModel, new() {
            // Created with new() and only injected through BuildUp, so the object is never
            // registered and later Resolve calls will not return it.
            var obj = new T();
            Instance.BuildUp(obj);
            return obj;
        }
    }
}
