/*
 * Serves GET requests that list the commands a connected device offers. The device id from the
 * route is lower-cased and looked up through the devices service. The device's command definitions
 * are then mapped to version-1 DTOs with AutoMapper and returned with status 200. An unknown
 * device id yields a not-found error with code E5ConnectedDeviceNotFound.
 */
using AutoMapper;
using HeadlessElements.Base.Aspects;
using HeadlessElements.Business.Errors;
using HeadlessElements.Endpoints.ConnectedDevices.Satellite;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Jalsavo.Sdk.Devices.Business.Services.Devices;

namespace HeadlessElements.Endpoints.ConnectedDevices;

[ApiController]
[ApiVersion("1.0")]
[Tags("Commands")]
[Route("v{version:apiVersion}/devices/{deviceId}/commands")]
public class ConnectedDevicesCommandsV1Controller : ControllerBase
{
    private IDevicesService DeviceService { get; }
    private IMapper Mapper { get; }

    public ConnectedDevicesCommandsV1Controller(IDevicesService deviceService, IMapper mapper)
    {
        DeviceService = deviceService;
        Mapper = mapper;
    }

    [HttpGet(Order = 1)]
    [ProducesResponseType(typeof(object), StatusCodes.Status200OK, "application/json")]
    [Log]
    public async Task<ActionResult<IEnumerable<object>>> GetAvailableCommands(string deviceId)
    {
        // Lower-casing before the lookup lets "Cam01" and "cam01" reach the same device, and the
        // not-found message shows the lower-cased form.
        deviceId = deviceId.ToLowerInvariant();

        var device = DeviceService.GetConnectedDevice(deviceId);

        if (device is null)
        {
            return new ApiNotFound(ErrorCodes.E5ConnectedDeviceNotFound,
                $"Connected device \"{deviceId}\" not found.");
        }

        // The device supplies its own command definitions asynchronously.
        var commandDefinitions = await device.GetCommands();

        var commandDefinitionsDto =
            Mapper.Map<IEnumerable<DeviceCommandDefinitionV1Dto>>(commandDefinitions);

        return Ok(commandDefinitionsDto);
    }
}
