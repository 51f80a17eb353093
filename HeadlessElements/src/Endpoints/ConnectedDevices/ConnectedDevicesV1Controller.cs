/*
 * Connects a device that a scan reported, through a POST to v1/devices/{id}. An id no scan has
 * reported gets 404 with E3, and a connection attempt that fails gets 400 with E8; otherwise the
 * connected device is returned as DeviceV1Dto.
 */
using AutoMapper;
using HeadlessElements.Base.Aspects;
using HeadlessElements.Business.Entities;
using HeadlessElements.Business.Errors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Jalsavo.Sdk.Devices.Business.Services.Devices;

namespace HeadlessElements.Endpoints.ConnectedDevices;

[ApiController]
[ApiVersion("1.0")]
[Tags("Devices")]
[Route("v{version:apiVersion}/devices")]
public class ConnectedDevicesV1Controller : ControllerBase
{
    private IDevicesService DeviceService { get; }
    private IMapper Mapper { get; }

    public ConnectedDevicesV1Controller(IDevicesService deviceService, IMapper mapper)
    {
        DeviceService = deviceService;
        Mapper = mapper;
    }

    /// <summary>
    /// Connects the available device with the given id.
    /// </summary>
    [HttpPost("{deviceId}")]
    [ProducesResponseType(typeof(DeviceV1Dto), StatusCodes.Status200OK, "application/json")]
    [Log]
    public async Task<ActionResult<DeviceV1Dto>> ConnectDevice(string deviceId)
    {
        deviceId = deviceId.ToLowerInvariant();

        // This checks available devices only, so a connected device that its scanner has since
        // reported lost gets 404, although ConnectDevice would return the existing connection.
        if (DeviceService.GetAvailableDevice(deviceId) is null)
        {
            return new ApiNotFound(ErrorCodes.E3AvailableDeviceNotFound,
                $"Available device \"{deviceId}\" not found.");
        }

        var device = await DeviceService.ConnectDevice(deviceId);

        // Null covers a refused connection, an unregistered device class and any exception, which
        // DevicesService catches and prints to the console.
        if (device is null)
        {
            return new ApiBadRequest(ErrorCodes.E8UnableToConnectToDevice,
                $"Unable to connect to device \"{deviceId}\".");
        }

        return Ok(Mapper.Map<DeviceV1Dto>(device));
    }
}
