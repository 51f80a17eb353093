using System;

namespace AutomaticInterface
{
    /// <summary>
    ///    Ignore members(methods, properties, events)
    ///    to be included(not included) on the generated interface file.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Event,
        AllowMultiple = false)]
    internal sealed class IgnoreAutomaticInterfaceAttribute : Attribute
    {
        internal IgnoreAutomaticInterfaceAttribute()
        {
        }
    } // end of class IgnoreAutomaticInterfaceAttribute
} // end of namespace AutomaticInterface
