/*
 * Writes an "Entering" line with the method name, then starts the stopwatch that the base class
 * reads when the method ends. Its OnEntry hides the base method with new rather than overriding
 * it.
 */
using System.Diagnostics;
using Jalsavo.RilNetBase.Logger;

namespace HeadlessElements.Base.Aspects;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Constructor | AttributeTargets.Method)]
internal class LogDetailedAttribute : LogAttribute
{
    public new void OnEntry()
    {
        var methodName = Method?.DeclaringType != null ? $"{Method.DeclaringType.Name}.{Method.Name}" : "UnknownMethod";
        RLog.Info($"{methodName}: Entering");
        Stopwatch = Stopwatch.StartNew();
    }
}
