using System;

namespace AutomaticInterface
{
    /// <summary>
    ///    Mark a class as needing an interface, specify the result namespace
    ///    and interface name, whether marked internal or get default names by convention
    ///    (class HttpRouter -> interface IHttpRouter in defining namespace).
    ///    Interface includes all public members, one-level base classes and also event args.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    internal sealed class GenerateAutomaticInterfaceAttribute : Attribute
    {
        /// <param name="namespaceName">can be defaulted</param>
        /// <param name="interfaceName">can be defaulted</param>
        /// <param name="asInternal">interface is not public</param>
        internal GenerateAutomaticInterfaceAttribute(string namespaceName = "", string interfaceName = "",
            bool asInternal = false)
        {
        }
    } // end of class GenerateAutomaticInterfaceAttribute
} // end of namespace AutomaticInterface
