namespace Jalsavo.Sdk.Porter.Business;

/// <summary>
/// Export options for .rae JSON string export
/// </summary>
public record RaeJsonExportOptions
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
	/// Creates a new RaeJsonExportOptions
	/// </summary>
	public RaeJsonExportOptions()
	{
	}
}
