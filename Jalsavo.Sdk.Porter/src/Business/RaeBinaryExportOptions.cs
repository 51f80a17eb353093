namespace Jalsavo.Sdk.Porter.Business;

/// <summary>
/// Export options for .rae binary export
/// </summary>
public record RaeBinaryExportOptions
{
	/// <summary>
	/// user language to be stored in the file header
	/// </summary>
	public required string Language { get; init; }

	/// <summary>
	/// true to include captured files (opex 107 primary)
	/// </summary>
	public bool IncludeFiles { get; init; }

	/// <summary>
	/// compression strength
	/// </summary>
	public ExportCompressionLevel CompressionLevel { get; init; }

	/// <summary>
	/// Creates a new RaeBinaryExportOptions
	/// </summary>
	public RaeBinaryExportOptions()
	{
	}
}
