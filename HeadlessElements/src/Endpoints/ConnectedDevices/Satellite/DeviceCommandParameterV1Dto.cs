namespace HeadlessElements.Endpoints.ConnectedDevices.Satellite;

/// <summary>
/// A parameter value given with a command or measurement trigger.
/// </summary>
public record DeviceCommandParameterV1Dto
{
    public required string Key { get; init; }
    public required string Value { get; init; }
}
