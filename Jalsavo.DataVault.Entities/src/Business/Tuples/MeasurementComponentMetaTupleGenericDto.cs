using Jalsavo.DataVault.Entities.Business.Meta;
using Jalsavo.DataVault.Entities.Business.Measurements;

namespace Jalsavo.DataVault.Entities.Business.Tuples;

/// <summary>
/// A basic tuple containing a measurement component and the corresponding meta data.
/// 
/// Note that in most cases, the component must already be patched with a new
/// identifier. This tuple <b>must</b> only be used when a measurement is committed
/// to the data vault.
/// </summary>
public record MeasurementComponentMetaTupleGenericDto
{
    /// <summary>
    /// The desensitized meta data.
    /// </summary>
    public required MeasurementMetaGenericDto Meta { get; init; }

    /// <summary>
    /// The component, which may or may not contain sensitive data.
    /// </summary>
    public required MeasurementComponentGenericDto Component { get; init; }
}
