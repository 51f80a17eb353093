namespace Jalsavo.DataVault.Entities.Business.Measurements;

/// <summary>
/// Represents a concrete dataset and an arbitrary value.
/// </summary>
public abstract record MeasurementData : IMeasurementData
{
    /// <inheritdoc />
    public abstract string ClassType { get; }

    /// <inheritdoc />
    public abstract int Version { get; }

    /// <summary>
    /// Untyped, so its runtime type after deserialisation depends on the serializer settings, not
    /// on ClassType.
    /// </summary>
    public object? Value { get; set; }
}
