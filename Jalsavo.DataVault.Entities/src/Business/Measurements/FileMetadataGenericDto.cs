/*
 * The JSON shape of file metadata; a missing "author" or "created" key leaves that property null.
 */
using Newtonsoft.Json;

namespace Jalsavo.DataVault.Entities.Business.Measurements;

public record FileMetadataGenericDto
{
	[JsonProperty("author")]
	public string? Author { get; init; }

	[JsonProperty("created")]
	public DateTimeOffset? Created { get; init; }
}
