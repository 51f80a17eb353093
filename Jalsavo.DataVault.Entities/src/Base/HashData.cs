/*
 * Pairs a hash string with the algorithm that produced it.
 */
namespace Jalsavo.DataVault.Entities.Base;
public record HashData
{
    public required HashAlgorithms Algorithm { get; init; }

    public required string Hash { get; init; }
}
