/*
 * Logs each frame of the current call stack, as a method name and a declaring type, before
 * starting the stopwatch that the base class reads when the method ends.
 */
using System.Diagnostics;
using Jalsavo.RilNetBase.Logger;

namespace HeadlessElements.Base.Aspects;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Constructor | AttributeTargets.Method)]
internal class LogStacktraceAttribute : LogAttribute
{
    public new void OnEntry()
    {
        var stackTrace = new StackTrace();
        RLog.Info("Stack trace:");
        foreach (var frame in stackTrace.GetFrames())
        {
            // GetMethod can return null, so a frame may log empty names.
            var method = frame.GetMethod();
            RLog.Info($"Method: {method?.Name}, Type: {method?.DeclaringType}");
        }

        Stopwatch = Stopwatch.StartNew();
    }
}
