// Stand-in for the maker's base library Jalsavo.RilNetBase (not served by any registry): error-code and reflection helpers.
using System.Reflection;
using System.Text.RegularExpressions;

namespace Jalsavo.RilNetBase.Helpers;

public static class ErrorHelpers
{
    /// <summary>"E3AvailableDeviceNotFound" gives "E3": the leading 'E' and its digits.</summary>
    public static string ExtractErrorNumber(string errorCode)
    {
        var match = Regex.Match(errorCode, @"^E\d+");
        return match.Success ? match.Value : errorCode;
    }
}

public static class TypeExtensions
{
    public static PropertyInfo? GetPropertyCaseInsensitive(this Type type, string name) =>
        type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
}
