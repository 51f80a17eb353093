/*
 * Two shapes of a measurement's origin: a domain record, and a DTO that writes the same four
 * fields under short JSON keys, with coordinates kept as strings.
 */
using Newtonsoft.Json;

namespace Jalsavo.DataVault.Entities.Business.Measurements;

public record MeasurementSource : IMeasurementSource
{
    public string? DeviceIdentifier { get; set; }

    public string? LocationName { get; set; }

    public string? Latitude { get; set; }

    public string? Longitude { get; set; }
}

public record MeasurementSourceGenericDto : IMeasurementSource
{
    [JsonProperty("deviceId")]
    public string? DeviceIdentifier { get; set; }

    [JsonProperty("loc")]
    public string? LocationName { get; set; }

    [JsonProperty("lat")]
    public string? Latitude { get; set; }

    [JsonProperty("lon")]
    public string? Longitude { get; set; }
}
