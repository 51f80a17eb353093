/*
 * The serializable form of a file reference that also carries the raw bytes, written by
 * Newtonsoft.Json as a base64 string under "bin".
 */
using Newtonsoft.Json;

namespace Jalsavo.DataVault.Entities.Business.Measurements;

public record FileBinaryDataGenericDto : FileReferenceDataGenericDto
{
	[JsonProperty("bin")]
	public required byte[] BinaryData { get; init; }
}
