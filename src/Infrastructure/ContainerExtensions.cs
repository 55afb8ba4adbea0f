using System;
using Unity;

namespace iBardWpfClient.Infrastructure
{
    public static class ContainerExtensions
    {
        /// <summary>
        /// Creates a new T, registers it as the single instance for S, and returns it.
        /// </summary>
        public static T Register<S, T>(this IUnityContainer container) where T : S, new()
        {
            return Register<S, T>(container, (Action<T>)null);
        }

        public static T Register<S, T>(this IUnityContainer container, Action<T> action) where T : S, new()
        {
            T result;
            // For value types the result is default(T) rather than a constructed value.
            if (typeof (T).IsValueType)
            {
                T tmp = default(T);
                result = tmp;
            }
            else
            {
                result = new T();
            }
            return Register<S, T>(container, result, action);
        }

        public static T Register<S, T>(this IUnityContainer container, T item) where T : S
        {
            return Register<S, T>(container, item, null);
        }

        /// <summary>
        /// The instance is registered first, then action runs, then BuildUp injects dependencies.
        /// So action sees the item before injection.
        /// </summary>
        public static T Register<S, T>(this IUnityContainer container, T item, Action<T> action) where T : S
        {
            container.RegisterInstance<S>(item);

            if (action != null)
            {
                action(item);
            }

            container.BuildUp(item);

            return item;
        }
    }
}
