/*
 * Implements IIdentifiable for JSON transfer, writing the properties as "id", "ver" and "srcId";
 * both strings start as null despite their non-nullable types.
 */
using Newtonsoft.Json;
// ReSharper disable MemberCanBePrivate.Global

namespace Jalsavo.DataVault.Entities.Base;

public record IdentifiableGenericDto : IIdentifiable
{
    [JsonProperty("id")]
    public string Identifier { get; set; } = null!;
    
    [JsonProperty("ver")]
    public int? Version { get; set; }
    
    [JsonProperty("srcId")]
    public string SourceIdentifier { get; set; } = null!;
}
