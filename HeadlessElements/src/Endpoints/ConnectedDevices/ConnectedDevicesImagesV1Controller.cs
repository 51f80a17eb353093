/*
 * Returns one image from a connected device, chosen by a source key and, if given, an exposure
 * time in milliseconds. The device id is lower-cased and looked up as in the commands endpoint,
 * and a missing device yields the same not-found error. The devices-commands service fetches the
 * image. The response is its raw bytes with the MIME type the service reports, which the route
 * documents as PNG or BMP.
 */
using HeadlessElements.Base.Aspects;
using HeadlessElements.Business.Errors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Jalsavo.Sdk.Devices.Business.Services.Devices;
using Jalsavo.Sdk.Devices.Business.Services.DevicesCommands;

namespace HeadlessElements.Endpoints.ConnectedDevices;

[ApiController]
[ApiVersion("1.0")]
[Tags("Images")]
[Route("v{version:apiVersion}/devices/{deviceId}/images")]
public class ConnectedDevicesImagesV1Controller : ControllerBase
{
    private IDevicesService DeviceService { get; }
    private IDevicesCommandsService DevicesCommandsService { get; }
    
    public ConnectedDevicesImagesV1Controller(IDevicesService deviceService, IDevicesCommandsService devicesCommandsService)
    {
        DeviceService = deviceService;
        DevicesCommandsService = devicesCommandsService;
    }

    [HttpGet("{sourceKey}")]
    [ProducesResponseType(typeof(byte[]), StatusCodes.Status200OK, "image/png", "image/bmp")]
    [Log]
    public async Task<ActionResult<byte[]>> GetImage(string deviceId, string sourceKey, double? exposureTimeMilliseconds = null)
    {
        deviceId = deviceId.ToLowerInvariant();

        var device = DeviceService.GetConnectedDevice(deviceId);

        if (device is null)
        {
            return new ApiNotFound(ErrorCodes.E5ConnectedDeviceNotFound,
                $"Connected device \"{deviceId}\" not found.");
        }

        // exposureTimeMilliseconds stays null when the query omits it and is passed on unchanged.
        var image = await DevicesCommandsService.GetImage(device, sourceKey, exposureTimeMilliseconds);

        var okResponse = Ok(image.imageContent);

        // Each image carries its own MIME type, so the Content-Type header is set per response
        // rather than fixed on the action.
        Response.ContentType = image.imageContentMimeType;

        return okResponse;
    }
}
