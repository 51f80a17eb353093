/*
 * Times a decorated method through the MethodDecorator.Fody hooks and writes one log line with the
 * elapsed milliseconds and the managed thread id. Init stores the method and whether it returns a
 * Task, and OnEntry starts the stopwatch. For synchronous methods OnExit writes the line. For
 * Task-returning methods the line waits for a continuation on the returned task, which logs either
 * the fault or the completion. Exceptions go through a separate line that carries the message.
 */
using System.Diagnostics;
using System.Reflection;
using MethodDecorator.Fody.Interfaces;
using Jalsavo.RilNetBase.Logger;

namespace HeadlessElements.Base.Aspects;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Constructor | AttributeTargets.Method)]
internal class LogAttribute : Attribute, IMethodDecorator
{
    protected Stopwatch? Stopwatch { get; set; }

    protected MethodBase? Method { get; set; }

    protected bool IsAsync { get; set; }

    public void Init(object instance, MethodBase method, object[] args)
    {
        Method = method;
        // Constructors are not MethodInfo and fall back to void, so they count as synchronous;
        // Task<T> is assignable to Task and counts as async.
        IsAsync = typeof(Task).IsAssignableFrom((method as MethodInfo)?.ReturnType ?? typeof(void));
    }

    public void OnEntry()
    {
        Stopwatch = Stopwatch.StartNew();
    }

    public void OnExit()
    {
        // Async methods skip this so the timing covers the awaited work and ends in the
        // continuation instead.
        if (!IsAsync)
        {
            LogMethodExecution();
        }
    }

    public void OnException(Exception exception)
    {
        LogException(exception);
    }

    public void OnTaskContinuation(Task task)
    {
        if (task == null)
        {
            return;
        }

        task.ContinueWith(t =>
        {
            if (t != null && t.IsFaulted && t.Exception != null)
            {
                // Unwraps the AggregateException to its first inner exception when one exists.
                LogException(t.Exception.InnerException ?? t.Exception);
                return;
            }

            LogMethodExecution();
        }, TaskContinuationOptions.ExecuteSynchronously);
    }

    private void LogMethodExecution()
    {
        var methodName = Method?.DeclaringType != null ? $"{Method.DeclaringType.Name}.{Method.Name}" : "UnknownMethod";
        // If OnEntry never ran, Stopwatch is null and the time in the line is empty.
        Stopwatch?.Stop();
        RLog.Info($"{methodName} ({Stopwatch?.Elapsed.TotalMilliseconds}ms, {Environment.CurrentManagedThreadId})");
    }

    private void LogException(Exception exception)
    {
        var methodName = Method?.DeclaringType != null ? $"{Method.DeclaringType.Name}.{Method.Name}" : "UnknownMethod";
        Stopwatch?.Stop();
        RLog.Info($"Exception {methodName} ({Stopwatch?.Elapsed.TotalMilliseconds}ms, {Environment.CurrentManagedThreadId}): {exception.Message}");
    }
}
