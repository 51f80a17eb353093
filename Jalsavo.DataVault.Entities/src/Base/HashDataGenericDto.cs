/*
 * Pairs a hash string with the algorithm that produced it, written to JSON under the short names
 * "alg" and "hash".
 */
using Newtonsoft.Json;
// ReSharper disable MemberCanBePrivate.Global

namespace Jalsavo.DataVault.Entities.Base;

public enum HashAlgorithms
{
    Sha256 = 0
}

public record HashDataGenericDto
{
    [JsonProperty("alg")]
    public required HashAlgorithms Algorithm { get; init; }
    
    [JsonProperty("hash")]
    public required string Hash { get; init; }
}
