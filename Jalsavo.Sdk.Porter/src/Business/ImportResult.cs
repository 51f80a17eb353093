namespace Jalsavo.Sdk.Porter.Business;

/// <summary>
/// Data structure wrapper around import measurement state
/// </summary>
public record ImportResult
{
    /// <summary>
    /// MeasurementIdentifier - Jalsavo internal identifier
    /// </summary>
    public required string MeasurementIdentifier { get; init; }

    /// <summary>
    /// true if import attempt was successful, otherwise false
    /// </summary>
    public bool Successful { get; set; }

    /// <summary>
    /// exception thrown during import attempt, otherwise null
    /// </summary>
    public Exception? Exception { get; set; }

    /// <summary>
    /// error message during import attempt, otherwise null
    /// </summary>
    public string? ErrorMessage { get; set; }

	/// <summary>
	/// Creates a new ImportResult
	/// </summary>
	public ImportResult()
	{
	}
}
