using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Jalsavo.DataVault.Entities.Base.Helpers;

public static class TypeSerializationHelper
{
    // PRIVATE FIELDS //////////////////////////////////////////////////////////////////////////////
    
    
    /// <summary>
    /// A dictionary of serializer functions for custom types.
    /// The key is the full assembly - qualified type name.
    /// The value is a function that takes an object and returns a string representation.
    /// </summary>
    private static readonly Dictionary<string, Func<object, string>> _customSerializers =
        new();

    /// <summary>
    /// A dictionary of serializer functions for custom types.
    /// The key is the full assembly - qualified type name WITHOUT Versions, Cultures and PublicKeyTokens.
    /// The value is a function that takes an object and returns a string representation.
    /// </summary>
    private static readonly Dictionary<string, Func<object, string>> _customSerializersShortNames =
        new();
    
    /// <summary>
    /// A dictionary of deserializer functions for custom types.
    /// The key is the full assembly - qualified type name.
    /// The value is a function that takes a string and returns an object.
    /// </summary>
    private static readonly Dictionary<string, Func<string, object>> _customDeserializers =
        new();
    
    /// <summary>
    /// A dictionary of deserializer functions for custom types.
    /// The key is the full assembly - qualified type name WITHOUT Versions, Cultures and PublicKeyTokens.
    /// The value is a function that takes a string and returns an object.
    /// </summary>
    private static readonly Dictionary<string, Func<string, object>> _customDeserializersShortNames =
        new();

    /// <summary>
    /// Not thread-safe: two threads can both see false, but the body only touches instances, so
    /// running it twice does no harm.
    /// </summary>
    private static bool _initialized = false;

    /// <summary>
    /// Runs once per process, on the first typed registration only, since registering by type name
    /// skips it.
    /// </summary>
    private static void Initialize()
    {
        if (_initialized)
            return;
        
        _initialized = true;
        
        // ReSharper disable RedundantAssignment
        // ReSharper disable once CollectionNeverUpdated.Local
        IEnumerable<double> doubles = new List<double>();
        // Touching these generic instances makes their closed types used in code before any
        // type-name based lookup runs.
        doubles.Touch();

        // ReSharper disable once RedundantAssignment
        var dict = new Dictionary<string, object>();
        dict.Touch();
        // ReSharper restore RedundantAssignment
    }

    /// <summary>
    /// Adds a custom serialization function for a specific type.
    /// </summary>
    /// <param name="serializeFunction"></param>
    /// <param name="deserializeFunction"></param>
    /// <typeparam name="TValue"></typeparam>
    public static void AddCustomSerialization<TValue>(Func<object, string> serializeFunction, Func<string, object> deserializeFunction)
    {
        Initialize();
        
        // FullName is null for open generic parameters; the plain Name is then the fallback key.
        var typeName = typeof(TValue).FullName ?? typeof(TValue).Name;
        var shortTypeName = CleanTypeString(typeName);
        
        // Dictionary.Add throws on a duplicate, so registering the same type twice fails; the
        // first two maps may already hold the entry by then.
        _customSerializers.Add(typeName, serializeFunction);
        _customDeserializers.Add(typeName, deserializeFunction);
        
        // Two different full names can collapse to one short name, in which case this Add throws
        // after the full-name maps were already updated.
        _customSerializersShortNames.Add(shortTypeName, serializeFunction);
        _customDeserializersShortNames.Add(shortTypeName, deserializeFunction);
    }
    
    /// <summary>
    /// Adds a custom serialization function for a type by its name.
    /// This is used when the type is not known at compile time, e.g. when the type is passed as a string.
    /// </summary>
    /// <param name="typeName"></param>
    /// <param name="serializeFunction"></param>
    /// <param name="deserializeFunction"></param>
    public static void AddCustomSerializationByTypeName(string typeName, Func<object, string> serializeFunction, Func<string, object> deserializeFunction)
    {
        // Unlike the typed overload, this key is used exactly as given, so it must match what
        // FullName or stored type strings produce.
        var shortTypeName = CleanTypeString(typeName);

        _customSerializers.Add(typeName, serializeFunction);
        _customDeserializers.Add(typeName, deserializeFunction);
        
        _customSerializersShortNames.Add(shortTypeName, serializeFunction);
        _customDeserializersShortNames.Add(shortTypeName, deserializeFunction);
    }
    
    /// <summary>
    /// Checks if a custom serialization is registered for a given type.
    /// </summary>
    /// <param name="type">The type to check.</param>
    /// <returns>True if a custom serialization is registered for the type; otherwise, false.</returns>
    public static bool HasCustomSerialization(Type type)
    {
        var typeName = type.FullName ?? type.Name;
        // Exact full name wins; the short-name map is only a fallback, for names that differ only
        // in assembly version, culture or key token.
        if (_customSerializers.ContainsKey(typeName))
            return true;
        
        var shortTypeName = CleanTypeString(typeName);
        return _customSerializersShortNames.ContainsKey(shortTypeName);
    }
    
    /// <summary>
    /// Checks if a custom deserialization is registered for a given type.
    /// </summary>
    /// <param name="type">The type to check.</param>
    /// <returns>True if a custom deserialization is registered for the type; otherwise, false.</returns>
    public static bool HasCustomDeserialization(Type type)
    {
        var typeName = type.FullName ?? type.Name;
        if (_customDeserializers.ContainsKey(typeName))
            return true;
        
        var shortTypeName = CleanTypeString(typeName);
        return _customDeserializersShortNames.ContainsKey(shortTypeName);
    }
    
    /// <summary>
    /// Cleans a type string by removing version, culture, and public key token information.
    /// This is used to create a short version of the type name for serialization purposes.
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    private static string CleanTypeString(string input)
    {
        // Regular expression to match the assembly part of each assembly-qualified generic
        // argument; no group reaches past the argument's closing bracket into the next argument.
        const string pattern = @"(\[[^\[\]]*?)(, [^,\]]+, Version=[^,\]]+)(, Culture=[^,\]]+)(, PublicKeyToken=[^,\]]+)?\]";
        var result = Regex.Replace(input, pattern, "$1]");

        const string normalizePattern = @"(\[\[.*?\])\], \[(\[.*?\]\])";
        // Repeats until no pair of adjacent bracketed arguments separated by a comma remains, so
        // "[[A]], [[B]]" ends up in the form that cleaned full names have: "[[A],[B]]".
        while (Regex.IsMatch(result, normalizePattern))
        {
            result = Regex.Replace(result, normalizePattern, "$1,$2");
        }

        return result;
    }

    /// <summary>
    /// A helper method to serialize a value of any type.
    /// This method uses the custom serialization functions if available, or falls back to the default JSON serialization.
    /// It also handles the case where the value is null.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="serializerSettings"></param>
    /// <returns></returns>
    public static string? SerializeValue(object value, JsonSerializerSettings serializerSettings)
    {
        // Null yields null rather than the JSON text "null".
        if (value == null)
            return null;
        
        var typeName = value.GetType().FullName ?? value.GetType().Name;
        
        // Check if a custom serializer is registered for this type
        if (_customSerializers.TryGetValue(typeName, out var serialize))
        {
            return serialize(value);
        }
        // Lookup order matters: exact name first, then the short name, then default JSON.
        typeName = CleanTypeString(typeName);
        if (_customSerializersShortNames.TryGetValue(typeName, out serialize))
        {
            return serialize(value);
        }

        return JsonConvert.SerializeObject(value, serializerSettings);
    }

    /// <summary>
    /// A helper method to deserialize a value of any type.
    /// This method uses the custom deserialization functions if available, or falls back to the default JSON deserialization.
    /// It also handles the case where the value is null.
    /// </summary>
    /// <param name="serializedValue"></param>
    /// <param name="typeString"></param>
    /// <returns></returns>
    public static object? DeserializeValue(string? serializedValue, string? typeString)
    {
        // A null input returns null before any type is resolved.
        if (serializedValue == null)
            return null;
        
        if (typeString != null)
        {
            // Custom deserializers take priority over the built-in integer handling below.
            if (_customDeserializers.TryGetValue(typeString, out var deserialize))
            {
                return deserialize(serializedValue);
            }
            
            var shortTypeString = CleanTypeString(typeString);
            
            if (_customDeserializersShortNames.TryGetValue(shortTypeString, out deserialize))
            {
                return deserialize(serializedValue);
            }
        }
        
        // Type.GetType returns null for names it cannot resolve, which then falls through to
        // untyped JSON.
        var type = string.IsNullOrEmpty(typeString) ? null : Type.GetType(typeString);
        // Integer types are read explicitly because untyped JSON reading would give a long for
        // every whole number.
        var value = typeString switch
        {
            "System.Int16" => (object)JsonConvert.DeserializeObject<short>(serializedValue),
            "System.Int32" => JsonConvert.DeserializeObject<int>(serializedValue),
            "System.Int64" => JsonConvert.DeserializeObject<long>(serializedValue),
            _ => null
        };
        // Without a resolvable type the result is whatever Newtonsoft produces untyped, such as a
        // JObject or a long.
        return value ?? (type != null ? JsonConvert.DeserializeObject(serializedValue, type) : JsonConvert.DeserializeObject(serializedValue));
    }
}
