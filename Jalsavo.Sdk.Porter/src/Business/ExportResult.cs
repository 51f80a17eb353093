namespace Jalsavo.Sdk.Porter.Business;

/// <summary>
/// The result of an export attempt
/// </summary>
public record ExportResult
{
	/// <summary>
	/// MeasurementIdentifier - Jalsavo internal identifier
	/// </summary>
	public required string MeasurementIdentifier { get; init; }

	/// <summary>
	/// true if export attempt was successful, otherwise false
	/// </summary>
	public bool Successful { get; set; }

	/// <summary>
	/// exception thrown during export attempt, otherwise null
	/// </summary>
	public Exception? Exception { get; set; }

	/// <summary>
	/// error message during export attempt, otherwise null
	/// </summary>
	public string? ErrorMessage { get; set; }

	/// <summary>
	/// Creates a new ExportResult
	/// </summary>
	public ExportResult()
	{
	}
}
