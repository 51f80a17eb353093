/*
 * Defines the commands and measurement triggers that devices offer, their parameter definitions
 * and the key/value parameters sent when one runs.
 */
namespace Jalsavo.Sdk.Devices.Business.Entities;

public record DeviceCommandDefinition
{
    public string Identifier { get; set; } = string.Empty;
    public string? Title { get; set; }
    public string? Category { get; set; }
    public List<DeviceCommandParameterDefinition>? Parameters { get; set; }
}

public record DeviceCommandParameterDefinition
{
    public string Key { get; set; } = string.Empty;
    public DeviceCommandParameterTypes Type { get; set; }
    public string? Description { get; set; }
}

public enum DeviceCommandParameterTypes
{
    /// <summary>
    /// As the only member and the default value, every parameter definition's Type reaches the DTO
    /// as "BooleanType".
    /// </summary>
    BooleanType
}

public record DeviceCommandParameter
{
    public string Key { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
}
