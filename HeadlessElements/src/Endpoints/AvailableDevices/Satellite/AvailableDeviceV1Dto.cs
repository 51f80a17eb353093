/*
 * Device DTO extended with the discovery time as formatted text.
 */
using HeadlessElements.Business.Entities;

namespace HeadlessElements.Endpoints.AvailableDevices.Satellite;

public record AvailableDeviceV1Dto : DeviceV1Dto
{
    public string Discovered { get; init; }
}
