/*
 * Fetches an image by passing the source key and optional exposure time straight to the device's
 * GetImage. It adds no checks, so anything the device throws reaches the caller.
 */
using Jalsavo.Sdk.Devices.Business.Entities;

namespace Jalsavo.Sdk.Devices.Business.Services.DevicesCommands;

public interface IDevicesCommandsService
{
    Task<(byte[] imageContent, string imageContentMimeType)> GetImage(ConnectedDevice device, string sourceKey, double? exposureTimeMilliseconds);
}

public class DevicesCommandsService : IDevicesCommandsService
{
    public async Task<(byte[] imageContent, string imageContentMimeType)> GetImage(ConnectedDevice device, string sourceKey, double? exposureTimeMilliseconds)
        => await device.GetImage(sourceKey, exposureTimeMilliseconds);
}
