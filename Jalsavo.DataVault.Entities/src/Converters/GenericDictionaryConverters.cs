/*
 * Turns measurement DTOs into nested Dictionary<string, object?> trees by reflection and rebuilds
 * typed objects from those trees. ToDictionary walks every public property, keys it by its
 * ToLowerCamelCase name and encodes enums, dates, time spans, lists and nested objects.
 * IMeasurementData values also gain a "class" entry naming their runtime type. FromDictionary
 * walks the target type's properties, accepts exact or lower-camel keys and reverses each
 * encoding, using "class" to choose the concrete type, so both directions must keep the same
 * conventions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Jalsavo.DataVault.Entities.Base.Helpers;
using Jalsavo.DataVault.Entities.Business.Measurements;
using Jalsavo.DataVault.Entities.Business.Tuples;

namespace Jalsavo.DataVault.Entities.Converters;

public static class GenericDictionaryConverters {
    public static Dictionary<string, object?>? ToDictionary(this MeasurementComponentGenericDto dto) {
        return ToDictionaryFromObject(dto);
    }

    public static Dictionary<string, object?>? ToDictionary(this MeasurementComponentMetaTupleGenericDto dto) {
        return ToDictionaryFromObject(dto);
    }

    private static Dictionary<string, object?>? ToDictionaryFromObject(object? dto) {
        if (dto == null)
            return null;

        var dictionary = new Dictionary<string, object?>();

        var properties = dto.GetType().GetProperties();
        foreach (var property in properties) {
            var propertyValue = property.GetValue(dto);
            var propertyType = property.PropertyType;
            var propertyName = property.Name.ToLowerCamelCase();

            if (propertyValue == null) {
                dictionary[propertyName] = null!;
            } else if (propertyType.IsArray && !propertyType.IsGenericType) {
                dictionary[propertyName] = propertyValue;
            } else {
                switch (propertyValue) {
                    case Enum enumValue: {
                        dictionary[propertyName] = enumValue.ToString().ToLowerCamelCase();
                        break;
                    }
                    // Each element is converted to its own dictionary, and an element that is
                    // itself a list becomes a list of dictionaries, so a list of lists keeps its
                    // two levels.
                    case IList elements when propertyValue is not string: {
                        var resultList = new List<object?>();

                        foreach (var element in elements) {
                            if (element is IList nestedList) {
                                resultList.Add(nestedList.Cast<object?>().Select(ToDictionaryFromObject).ToList());
                            } else {
                                resultList.Add(ToDictionaryFromObject(element));
                            }
                        }

                        dictionary[propertyName] = resultList;
                        break;
                    }
                    case IMeasurementData measurementData: {
                        var measurementDictionary = ToDictionaryFromObject(measurementData)!;
                        // The runtime type's simple name is recorded under "class" so
                        // FromDictionary can find the concrete IMeasurementData type again.
                        measurementDictionary["class"] = propertyValue.GetType().Name;
                        dictionary[propertyName] = measurementDictionary;
                        break;
                    }
                    case DateTimeOffset dateTimeOffset: {
                        // Converting to UTC before the "o" format makes the string end in +00:00,
                        // so the original offset is not stored while the instant stays the same.
                        dictionary[propertyName] = dateTimeOffset.ToUniversalTime().ToString("o");
                        break;
                    }
                    case DateTime dateTime: {
                        dictionary[propertyName] = dateTime.ToUniversalTime().ToString("o");
                        break;
                    }
                    case TimeSpan timeSpan: {
                        // The "c" format gives [-][d.]hh:mm:ss[.fffffff]; for example 1 day, 2
                        // hours, 3 minutes and 4 seconds becomes 1.02:03:04.
                        dictionary[propertyName] = timeSpan.ToString("c");
                        break;
                    }
                    default: {
                        // Any other value that is neither a primitive nor a string, whether class
                        // or struct, is flattened recursively into a nested dictionary; primitives
                        // and strings are stored unchanged.
                        if (!propertyValue.GetType().IsPrimitive && !(propertyValue is string)) {
                            dictionary[propertyName] = ToDictionaryFromObject(propertyValue);
                        } else {
                            dictionary[propertyName] = propertyValue;
                        }

                        break;
                    }
                }
            }
        }

        return dictionary;
    }

    private static readonly JsonSerializerSettings _serializerSettings = new JsonSerializerSettings {
        NullValueHandling = NullValueHandling.Ignore,
        DefaultValueHandling = DefaultValueHandling.Include,
        Converters = {
            new StringEnumConverter { NamingStrategy = new CamelCaseNamingStrategy() }
        }
    };

    /// <summary>
    /// Rebuilds an instance of targetType from a dictionary in ToDictionary's shape; a null
    /// dictionary or type returns null, which is how unknown discriminators and non-dictionary
    /// values end up as null properties.
    /// </summary>
    public static object? FromDictionary(Dictionary<string, object?>? dict, Type? targetType) {
        if (dict == null || targetType == null)
            return null;

        var result = Activator.CreateInstance(targetType)!;
        var properties = targetType.GetProperties();

        // For component DTOs the "type" entry is parsed first into MeasurementTypes after
        // ToUpperCamelCase; an unknown name makes Enum.Parse throw ArgumentException.
        if (result is MeasurementComponentGenericDto componentDto && dict.TryGetValue("type", out var typeObj) && typeObj is string typeString) {
            var typeParse = Enum.Parse(typeof(MeasurementTypes), typeString.ToUpperCamelCase());
            if (typeParse is MeasurementTypes measurementType) {
                componentDto.Type = measurementType;
            }
        }

        foreach (var property in properties) {
            // An exact property-name key wins over its lower-camel form, so dictionaries keyed
            // either way are accepted.
            var key = dict.ContainsKey(property.Name)
                ? property.Name
                : property.Name.ToLowerCamelCase();

            if (!dict.TryGetValue(key, out var value) || value == null)
                continue;

            var propertyType = property.PropertyType;
            // Plain arrays are assigned as stored, mirroring ToDictionary; the value must already
            // be an array assignable to the property or SetValue throws ArgumentException.
            if (propertyType is { IsArray: true, IsGenericType: false }) {
                property.SetValue(result, value);
                continue;
            }

            if (propertyType.IsArray) {
                var list = value as IList<object?>;
                var elementType = propertyType.GetElementType();

                if (list != null && elementType != null) {
                    var array = Array.CreateInstance(elementType, list.Count);
                    for (var i = 0; i < list.Count; i++) {
                        array.SetValue(FromDictionary(list[i] as Dictionary<string, object?>, elementType), i);
                    }

                    property.SetValue(result, array);
                }

                continue;
            }

            // List properties are rebuilt through their parameterless constructor, with the
            // element type taken from the first generic argument; the stored value must be a
            // List<object?> or the cast throws, and items that are not dictionaries become null.
            if (typeof(IList).IsAssignableFrom(propertyType)) {
                var elementType = propertyType.IsGenericType
                    ? propertyType.GetGenericArguments()[0]
                    : propertyType.GetElementType();

                var list = (IList?) Activator.CreateInstance(propertyType);
                foreach (var item in (List<object?>) value) {
                    list?.Add(FromDictionary(item as Dictionary<string, object?>, elementType!));
                }

                property.SetValue(result, list);
                continue;
            }

            if (typeof(IMeasurementData).IsAssignableFrom(propertyType)) { // Nested Dictionary (assumed measurement)
                var nestedDict = value as Dictionary<string, object?>;
                var typeDiscriminator = nestedDict?.TryGetValue("class", out var discriminator) == true
                    ? discriminator?.ToString()
                    : null;

                // The "class" name is matched against simple type names in the assembly holding
                // MeasurementComponentGenericDto, taking the first match; with no match or no
                // "class" entry the property is set to null.
                var assembly = typeof(MeasurementComponentGenericDto).Assembly;
                var concreteType = assembly.GetTypes().FirstOrDefault(dType => dType.Name == typeDiscriminator);

                var nestedObject = FromDictionary(nestedDict, concreteType);
                property.SetValue(result, nestedObject);
            } else if (property.PropertyType.IsEnum) {
                // Reverses the camel-casing done in ToDictionary; Enum.Parse throws
                // ArgumentException on an unknown name.
                property.SetValue(result, Enum.Parse(propertyType, value.ToString()!.ToUpperCamelCase()));
            } else if (propertyType == typeof(DateTimeOffset) || propertyType == typeof(DateTimeOffset?)) {
                property.SetValue(result, DateTimeOffset.Parse(value.ToString()!).ToUniversalTime());
            } else if (propertyType == typeof(DateTime) || propertyType == typeof(DateTime?)) {
                property.SetValue(result, DateTime.Parse(value.ToString()!).ToUniversalTime());
            } else if (propertyType == typeof(TimeSpan) || propertyType == typeof(TimeSpan?)) {
                property.SetValue(result, TimeSpan.Parse(value.ToString()!));
            } else if (!propertyType.IsPrimitive && propertyType != typeof(string)) { // Nested object
                var nestedObject = FromDictionary(value as Dictionary<string, object?>, propertyType);
                property.SetValue(result, nestedObject);
            } else {
                // Covers primitives and strings, for example a long 5 stored into an int property
                // as 5; only InvalidCastException is rewrapped with the property name, while
                // FormatException or OverflowException pass through.
                try {
                    var convertedValue = Convert.ChangeType(value, propertyType);
                    property.SetValue(result, convertedValue);
                } catch (InvalidCastException) {
                    throw new InvalidCastException($"Cannot convert value '{value}' of type '{value.GetType()}' to property '{property.Name}' of type '{propertyType}'.");
                }
                property.SetValue(result, Convert.ChangeType(value, propertyType));
            }
        }

        return result;
    }
}
