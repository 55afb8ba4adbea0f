/*
 * Reports whether a container has a registration whose registered type equals the given type, by
 * scanning its Registrations. A match under any name counts, and an entry with a null registered
 * type never matches.
 */
using System;
using System.Linq;
using Unity;

namespace iBardWpfClient.Infrastructure.Helpers
{
    public static class ContainerExt
    {
        public static bool Contains<S>(this IUnityContainer this_)
        {
            IContainerRegistration containerRegistration  =
                this_.Registrations.FirstOrDefault(item => item.RegisteredType != null && item.RegisteredType == typeof(S));

            return containerRegistration != null;
        }

        public static bool Contains(this IUnityContainer this_, Type type)
        {
            IContainerRegistration containerRegistration  =
                this_.Registrations.FirstOrDefault(item => item.RegisteredType != null && item.RegisteredType == type);

            return containerRegistration != null;
        }
    }
}
