/*
 * Logs with the same timing and exception handling as LogAttribute, under its own attribute name.
 */
namespace HeadlessElements.Base.Aspects;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Constructor | AttributeTargets.Method)]
internal class LogCommandAttribute : LogAttribute
{
}
