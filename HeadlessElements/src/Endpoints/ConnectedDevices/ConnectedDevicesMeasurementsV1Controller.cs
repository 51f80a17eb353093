/*
 * Lists a connected device's measurement triggers and runs one of them over HTTP, returning the
 * result as a .rae file. Both actions lowercase the device id and look it up among connected
 * devices through IDevicesService, answering ApiNotFound when it is missing. Trigger definitions
 * reach the client as DTOs through the AutoMapper profile, and request parameters travel the other
 * way. A measurement runs only after its key is matched against the device's triggers. The
 * returned component is then wrapped with a new id and a UTC timestamp and exported by IExporter
 * in the requested container format.
 */
using System.Globalization;
using AutoMapper;
using HeadlessElements.Base.Aspects;
using HeadlessElements.Business.Errors;
using HeadlessElements.Endpoints.ConnectedDevices.Satellite;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Jalsavo.AppearanceElements.Porters.Business;
using Jalsavo.DataVault.Entities.Business.Meta;
using Jalsavo.DataVault.Entities.Business.Tuples;
using Jalsavo.Sdk.Devices.Business.Entities;
using Jalsavo.Sdk.Devices.Business.Services.Devices;
using Jalsavo.Sdk.Porter;
using Jalsavo.Sdk.Porter.Business;

namespace HeadlessElements.Endpoints.ConnectedDevices;

[ApiController]
[ApiVersion("1.0")]
[Tags("Measurements")]
[Route("v{version:apiVersion}/devices/{deviceId}/measurements")]
public class ConnectedDevicesMeasurementsV1Controller : ControllerBase
{
    private IDevicesService DeviceService { get; }
    private IExporter Exporter { get; }
    private IMapper Mapper { get; }

    public ConnectedDevicesMeasurementsV1Controller(IDevicesService deviceService, IExporter exporter, IMapper mapper)
    {
        DeviceService = deviceService;
        Exporter = exporter;
        Mapper = mapper;
    }

    /// <summary>
    /// Gets the measurement triggers of a connected device.
    /// </summary>
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<DeviceCommandDefinitionV1Dto>), StatusCodes.Status200OK, "application/json")]
    [Log]
    public async Task<ActionResult<IEnumerable<DeviceCommandDefinitionV1Dto>>> GetMeasurementTriggers(string deviceId)
    {
        // Scan ids are built in lowercase and the lookup is case-sensitive, so "Cam-A1" finds the
        // device stored as "cam-a1" only after this step.
        deviceId = deviceId.ToLowerInvariant();

        var device = DeviceService.GetConnectedDevice(deviceId);

        // Only connected devices are found here, so a device that a scan reported must first be
        // connected through the devices POST endpoint.
        if (device is null)
        {
            return new ApiNotFound(ErrorCodes.E5ConnectedDeviceNotFound,
                $"Connected device \"{deviceId}\" not found.");
        }

        var triggers = await device.GetMeasurementTriggers();

        return Ok(Mapper.Map<IEnumerable<DeviceCommandDefinitionV1Dto>>(triggers));
    }

    /// <summary>
    /// Triggers a measurement and answers it as a .rae binary or .rae JSON file.
    /// </summary>
    [HttpPost]
    [ProducesResponseType(typeof(byte[]), StatusCodes.Status200OK, RaeFileSettings.MimeTypeBinary, RaeFileSettings.MimeTypeJson)]
    [Log]
    public async Task<ActionResult> TriggerMeasurement(string deviceId, TriggerMeasurementRequestV1Dto request)
    {
        deviceId = deviceId.ToLowerInvariant();

        var device = DeviceService.GetConnectedDevice(deviceId);

        if (device is null)
        {
            return new ApiNotFound(ErrorCodes.E5ConnectedDeviceNotFound,
                $"Connected device \"{deviceId}\" not found.");
        }

        var triggers = await device.GetMeasurementTriggers();

        // All is true over an empty list, so a device with no triggers rejects every key with E15;
        // keys are compared case-sensitively.
        if (triggers.All(trigger => trigger.Identifier != request.MeasurementKey))
        {
            return new ApiNotFound(ErrorCodes.E15MeasurementTriggerNotFound,
                $"Measurement trigger \"{request.MeasurementKey}\" for device \"{deviceId}\" not found.");
        }

        var component = await device.ExecuteMeasurement(request.MeasurementKey,
            Mapper.Map<IEnumerable<DeviceCommandParameter>>(request.Parameters));

        // The new GUID names the measurement and, in the binary branch, also the download file;
        // Name carries the trigger key.
        var measurement = new MeasurementComponentMetaTuple
        {
            Meta = new MeasurementMeta
            {
                Identifier = Guid.NewGuid().ToString(),
                Name = request.MeasurementKey,
                Timestamp = DateTimeOffset.UtcNow
            },
            Component = component
        };
        // The export language follows the current UI culture of the request thread, for example
        // "de-DE".
        var language = CultureInfo.CurrentUICulture.Name;

        switch (request.ContainerFormat)
        {
            case MeasurementContainerFormats.RaeBinary:
                // The first tuple element is discarded; the bytes go out as a file named
                // "{guid}.{extension}".
                var (_, bytes) = await Exporter.ExportMeasurementsToByteArray([measurement],
                    new RaeBinaryExportOptions { Language = language, CompressionLevel = ExportCompressionLevel.Balanced });
                return File(bytes, RaeFileSettings.MimeTypeBinary, $"{measurement.Meta.Identifier}.{RaeFileSettings.FileExtension}");
            case MeasurementContainerFormats.RaeJson:
                var (_, json) = await Exporter.ExportMeasurementsToJsonString([measurement],
                    new RaeJsonExportOptions { Language = language });
                // JSON is returned as the response body, without a file name.
                return Content(json, RaeFileSettings.MimeTypeJson);
            // Any format not matched above gives 400 with E16.
            default:
                return new ApiBadRequest(ErrorCodes.E16ContainerFormatNotRecognized,
                    $"Container format \"{request.ContainerFormat}\" not recognized.");
        }
    }
}
