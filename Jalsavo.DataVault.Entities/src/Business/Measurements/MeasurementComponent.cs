using Jalsavo.DataVault.Entities.Base;

namespace Jalsavo.DataVault.Entities.Business.Measurements;

/// <summary>
/// Represents a concrete component of a measurement. Components are able to reference other components, and this type of measurement
/// is usually used for some kind of aggregation.
/// </summary>
public record MeasurementComponent : Identifiable, IMeasurementComponent<MeasurementComponent>
{
    /// <inheritdoc />
    public required MeasurementTypes Type { get; set; }

    /// <inheritdoc />
    public string? Name { get; set; }

    /// <summary>
    /// Every component created through this constructor starts at version 2, overriding whatever
    /// default the base type sets.
    /// </summary>
    public MeasurementComponent()
    {
        // Object initializers run after this body, so a caller can still set a different version.
        this.Version = 2;
    }

    /// <inheritdoc />
    public DateTimeOffset? Timestamp { get; set; }
    
    /// <inheritdoc />
    public DateTimeOffset? SourceTimestamp { get; set; }

    /// <inheritdoc />
    public IMeasurementData? Data { get; set; }

    /// <inheritdoc />
    public IMetadata<MeasurementComponent>? Metadata { get; set; }

    /// <inheritdoc />
    public IMeasurementSource? Source { get; set; }

    /// <inheritdoc />
    public List<MeasurementComponent>? Components { get; set; }

    /// <inheritdoc />
    public string? SourceSignature { get; set; }

    /// <inheritdoc />
    public string? Signature { get; set; }
}
