/*
 * Marks classes, and IsDefined<T> checks through Attribute.IsDefined whether T carries it, also
 * searching base classes when inherit is true.
 */
using System;

namespace iBardWpfClient.Infrastructure.Helpers
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MultipleVMAttribute : Attribute
    {
        public static bool IsDefined<T>(bool inherit)
        {
            return IsDefined(typeof(T), typeof(MultipleVMAttribute), inherit);
        }
    }
}
