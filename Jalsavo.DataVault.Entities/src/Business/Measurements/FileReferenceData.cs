/*
 * Describes a stored file as a measurement: a required identifier and MIME type, plus optional
 * name, hash and metadata.
 */
using Jalsavo.DataVault.Entities.Base;

namespace Jalsavo.DataVault.Entities.Business.Measurements;

public record FileReferenceData : MeasurementData
{
	public required string FileIdentifier { get; init; }

	public string? Filename { get; init; }
	public required string MimeType { get; init; }

	public HashData? HashData { get; init; }

	public FileMetadata? Metadata { get; init; }

	/// <summary>
	/// FileBinaryData does not override these, so it reports the same class type and version.
	/// </summary>
	public override string ClassType => "FileReference";

	public override int Version => 1;
}
