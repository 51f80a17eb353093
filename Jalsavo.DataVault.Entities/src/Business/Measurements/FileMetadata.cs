/*
 * Optional authorship details for a file; either value may be left unset.
 */
namespace Jalsavo.DataVault.Entities.Business.Measurements;

public record FileMetadata
{
	public string? Author { get; init; }

	public DateTimeOffset? Created { get; init; }
}
