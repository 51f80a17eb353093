/*
 * Contracts for a tree of measurements: each component carries data, metadata and source details,
 * and may hold child components of its own concrete type. MeasurementTypes labels what kind of
 * measurement a component is.
 */
using Jalsavo.DataVault.Entities.Base;

namespace Jalsavo.DataVault.Entities.Business.Measurements;

public enum MeasurementTypes
{
    Single,
    Composite,
    Continuous,
    Graph,
    File,
    FileReference,
    Array,
    Measurement,
    Container,
    Image,
    Decimal,
    DecimalArray,
    Tree,
    Real,
    Vector
}

/// <summary>
/// The self-referencing constraint makes Components and Metadata use the implementing type itself,
/// so a whole tree stays one concrete type.
/// </summary>
public interface IMeasurementComponent<TComponent> : IIdentifiable
    where TComponent : IMeasurementComponent<TComponent>
{
    MeasurementTypes Type { get; set; }
    string Name { get; set; }
    DateTimeOffset? Timestamp { get; set; }
    DateTimeOffset? SourceTimestamp { get; set; }
    
    IMeasurementData Data { get; set; }
    IMetadata<TComponent> Metadata { get; set; }
    IMeasurementSource Source { get; set; }

    List<TComponent>? Components { get; set; }
    string SourceSignature { get; set; }
    string Signature { get; set; }
}

public interface IMeasurementData
{
    string ClassType { get; }
    int Version { get; }
    
    object? Value { get; set; }
}

public interface IMeasurementSource
{
    string DeviceIdentifier { get; set; }
    string LocationName { get; set; }
    string Latitude { get; set; }
    string Longitude { get; set; }
}

public interface IMetadata<TComponent> where TComponent : IMeasurementComponent<TComponent>
{
    string Unit { get; set; }
    string Accuracy { get; set; }
    /// <summary>
    /// Environment is itself a nullable component, so readings attached to metadata follow the same
    /// component contract.
    /// </summary>
    IMeasurementComponent<TComponent>? Environment { get; set; }
}
