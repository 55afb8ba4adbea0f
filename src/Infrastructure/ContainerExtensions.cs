/*
 * Registers an object as the instance for type S, creating it when none is given. Its dependencies
 * are injected, and an optional action then runs on it.
 */
using System;
using Unity;

namespace iBardWpfClient.Infrastructure
{
    public static class ContainerExtensions
    {
        public static T Register<S, T>(this IUnityContainer container) where T : S, new()
        {
            return Register<S, T>(container, (Action<T>)null);
        }

        public static T Register<S, T>(this IUnityContainer container, Action<T> action) where T : S, new()
        {
            T result;
            // Value types get default(T), and reference types get a new instance from the
            // parameterless constructor.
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
        /// BuildUp injects dependencies first (Unity does not build up an instance that is
        /// registered already), then the instance is registered, then action runs.
        /// </summary>
        public static T Register<S, T>(this IUnityContainer container, T item, Action<T> action) where T : S
        {
            container.BuildUp(item);

            // Only S is registered, so resolving S returns this same object, while T is not
            // registered on its own.
            container.RegisterInstance<S>(item);

            if (action != null)
            {
                // The action runs after registration, so it can already resolve S from the
                // container.
                action(item);
            }

            return item;
        }
    }
}
