namespace Jalsavo.Sdk.Porter.Business;

/// <summary>
/// The compression strength, e.g. fastest, balanced, smallest.
/// </summary>
public enum ExportCompressionLevel
{
    /// <summary>
    /// Default when CompressionLevel is unset, so options get no compression unless chosen.
    /// </summary>
    None,

    /// <summary>
    /// A balanced compression strategy - this is the recommended option
    /// </summary>
    Balanced,

    Fastest,

    SmallestSize
}
