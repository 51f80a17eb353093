namespace HeadlessElements.Endpoints.ConnectedDevices.Satellite;

/// <summary>
/// A command or measurement trigger that a connected device offers.
/// </summary>
public record DeviceCommandDefinitionV1Dto
{
    public required string Identifier { get; init; }
    public string? Title { get; init; }
    public string? Category { get; init; }
    public IEnumerable<DeviceCommandParameterDefinitionV1Dto>? Parameters { get; init; }
}

public record DeviceCommandParameterDefinitionV1Dto
{
    public required string Key { get; init; }
    public required string Type { get; init; }
    public string? Description { get; init; }
}
