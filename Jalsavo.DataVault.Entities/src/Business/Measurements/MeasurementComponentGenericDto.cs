/*
 * Holds the JSON form of a measurement component, with Newtonsoft.Json mapping each property to a
 * short key. Child components use this same type, so a whole component tree serializes
 * recursively.
 */
using Newtonsoft.Json;
using Jalsavo.DataVault.Entities.Base;

namespace Jalsavo.DataVault.Entities.Business.Measurements;

/// <summary>
/// The interface's type argument is this record itself, so its members are typed to the JSON form
/// rather than the domain record.
/// </summary>
public record MeasurementComponentGenericDto : IdentifiableGenericDto, IMeasurementComponentDto<MeasurementComponentGenericDto>
{
    /// <summary>
    /// Required, so any object initializer must set it.
    /// </summary>
    [JsonProperty(PropertyName = "type")]
    public required MeasurementTypes Type { get; set; }

    [JsonProperty(PropertyName = "name")]
    public string? Name { get; set; }

    [JsonProperty(PropertyName = "time")]
    public DateTimeOffset? Timestamp { get; set; }

    [JsonProperty(PropertyName = "srcTime")]
    public DateTimeOffset? SourceTimestamp { get; set; }

    /// <inheritdoc/>
    [JsonProperty(PropertyName = "data")]
    public IMeasurementData? Data { get; set; }

    [JsonProperty(PropertyName = "meta")]
    public IMetadata<MeasurementComponentGenericDto>? Metadata { get; set; }

    [JsonProperty(PropertyName = "src")]
    public IMeasurementSource? Source { get; set; }

    /// <summary>
    /// Each child is a full DTO with the same keys, so trees of any depth round-trip.
    /// </summary>
    [JsonProperty(PropertyName = "comp")]
    public List<MeasurementComponentGenericDto>? Components { get; set; }

    [JsonProperty(PropertyName = "srcSig")]
    public string? SourceSignature { get; set; }

    [JsonProperty(PropertyName = "sig")]
    public string? Signature { get; set; }
}
