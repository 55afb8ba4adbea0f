// Stand-in for the maker's Utils.Reflection: marks properties that a refresh of all properties skips.
using System;

namespace Utils.Reflection
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class IgnoreDuringRefresh : Attribute
    {
    }
}
