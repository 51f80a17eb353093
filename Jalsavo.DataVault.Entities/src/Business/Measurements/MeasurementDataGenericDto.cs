/*
 * Serialized measurement payload with short JSON keys; the value travels as a string plus its type
 * name, while Value holds the runtime object and JSON skips it.
 */
using Newtonsoft.Json;

namespace Jalsavo.DataVault.Entities.Business.Measurements;

public record MeasurementDataGenericDto : IMeasurementData
{
    [JsonProperty("class")]
    public required string ClassType { get; init; }

    [JsonProperty("ver")]
    public required int Version { get; init; }

    [JsonProperty("value", DefaultValueHandling = DefaultValueHandling.Include)]
    public string? SerializedValue { get; set; }

    [JsonProperty("valueType", DefaultValueHandling = DefaultValueHandling.Include)]
    public string? ValueType { get; init; }

    [JsonIgnore]
    public object? Value { get; set; }
}
