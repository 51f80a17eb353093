/*
 * Describes a file reference as measurement data in JSON, with Newtonsoft.Json mapping each
 * property to a short key. The identifier, name and MIME type must be set when the object is
 * created; hash and metadata may stay null.
 */
using Newtonsoft.Json;
using Jalsavo.DataVault.Entities.Base;

namespace Jalsavo.DataVault.Entities.Business.Measurements;

/// <summary>
/// A DTO wrapper that contains the FileReferenceData.
/// </summary>
public record FileReferenceDataGenericDto : MeasurementDataGenericDto
{
    [JsonProperty(PropertyName = "fileId")]
    public required string FileIdentifier { get; init; }

    [JsonProperty(PropertyName = "name")]
    public required string Filename { get; init; }

    [JsonProperty(PropertyName = "type")]
    public required string MimeType { get; init; }

    /// <summary>
    /// Null when no hash is supplied; this type does not compute or check it.
    /// </summary>
    [JsonProperty(PropertyName = "hash")]
    public HashDataGenericDto? HashData { get; init; }

    [JsonProperty(PropertyName = "meta")]
    public FileMetadataGenericDto? Metadata { get; init; }
}
