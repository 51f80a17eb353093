using Jalsavo.DataVault.Entities.Business.Meta;
using Jalsavo.DataVault.Entities.Business.Measurements;

namespace Jalsavo.DataVault.Entities.Business.Tuples;

/// <summary>
/// A basic tuple containing a measurement component and the corresponding meta data.
/// 
/// Note that in most cases, the component must already be patched with a new identifier.
/// This tuple <b>must</b> only be used when a measurement is committed to the data vault.
/// </summary>
public record MeasurementComponentMetaTuple
{
    /// <summary>
    /// Meta and Component are init-only, so a tuple cannot be re-paired after it is built for a
    /// commit.
    /// </summary>
    public required MeasurementMeta Meta { get; init; }
    public required MeasurementComponent Component { get; init; }
}
