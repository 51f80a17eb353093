/*
 * Extension methods that change the case of only the first character and leave the rest as is.
 */
namespace Jalsavo.DataVault.Entities.Base.Helpers;

public static class StringHelpers
{
    public static string ToLowerCamelCase(this string value)
    {
        if (string.IsNullOrEmpty(value))
            return value;
        
        // Null or empty input was returned unchanged above; here "FooBar" becomes "fooBar" under
        // the current culture.
        return string.Concat(value[..1].ToLower(), value.AsSpan(1));
    }
    
    public static string ToUpperCamelCase(this string value)
    {
        if (string.IsNullOrEmpty(value))
            return value;
        
        return string.Concat(value[..1].ToUpper(), value.AsSpan(1));
    }
}
