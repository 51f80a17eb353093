/*
 * Device data returned by the API, where all three string members must be set when the object is
 * created.
 */
namespace HeadlessElements.Business.Entities;
/// <summary>
/// Describes a device
/// </summary>
public record DeviceV1Dto
{

    public required string Identifier { get; init; }
    public required string DeviceClass { get; init; }
    public required string SerialNumber { get; init; }
}
