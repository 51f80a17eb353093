/*
 * Adds the file's raw content, held inline as bytes, to a file reference.
 */
namespace Jalsavo.DataVault.Entities.Business.Measurements;

public record FileBinaryData : FileReferenceData
{
	public required byte[] BinaryData { get; init; }
}
