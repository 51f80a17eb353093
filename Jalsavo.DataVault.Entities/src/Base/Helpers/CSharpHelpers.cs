/*
 * Touch reads the runtime type of any object and discards it; called on null it throws
 * NullReferenceException.
 */
namespace Jalsavo.DataVault.Entities.Base.Helpers;

public static class CSharpHelpers
{
    public static void Touch(this object instance)
    {
        // ReSharper disable once UnusedVariable
        var type = instance.GetType();
    }
}
