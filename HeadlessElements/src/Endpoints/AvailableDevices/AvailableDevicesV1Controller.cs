using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using HeadlessElements.Base.Aspects;
using HeadlessElements.Business.Errors;
using HeadlessElements.Endpoints.AvailableDevices.Satellite;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Jalsavo.RilNetBase.Helpers;
using Jalsavo.Sdk.Devices.Business.Entities;
using Jalsavo.Sdk.Devices.Business.Services.Devices;

namespace HeadlessElements.Endpoints.AvailableDevices;

/// <summary>
/// This endpoint provides details on all available devices.
/// </summary>
[ApiController]
[ApiVersion("1.0")]
[Tags("AvailableDevices")]
[Route("v{version:apiVersion}/available-devices")]
public class AvailableDevicesV1Controller : ControllerBase
{
    private IDevicesService _deviceService;
    private IMapper _mapper;

    /// <summary>
    /// Injects the service handling device operations
    /// </summary>
    /// <param name="deviceService">Service handling device operations</param>
    /// <param name="mapper">Service providing object-object mapping</param>
    public AvailableDevicesV1Controller(IDevicesService deviceService, IMapper mapper)
    {
        _deviceService = deviceService;
        _mapper = mapper;
    }

   /// <summary>
   /// Gets details on all available devices.
   /// </summary>
   [HttpGet]
   [ProducesResponseType(typeof(IEnumerable<AvailableDeviceV1Dto>), 200, "application/json")]
   [Log]
   public IEnumerable<AvailableDeviceV1Dto> GetAvailableDevices()
   {
      var devices = _deviceService.GetAvailableDevices();
      // AllowNullCollections is set in the mapper configuration, so a null from the service maps
      // to null rather than to an empty list.
      var dtos = _mapper.Map<IEnumerable<AvailableDeviceV1Dto>>(devices);

      return dtos;
   }

    /// <summary>
    /// Gets the device with the given id.
    /// </summary>
    /// <param name="deviceId">The device to get</param>
    [HttpGet("{deviceId}")]
    [ProducesResponseType(typeof(AvailableDeviceV1Dto), 200, "application/json")]
    [Log]
    public ActionResult<AvailableDeviceV1Dto> GetAvailableDevice(string deviceId)
    {
       // The service is queried with the lowercased id, so the caller's casing does not matter.
       // The error message shows the lowercased form, not the one sent.
       var lowCaseDeviceId = deviceId.ToLowerInvariant();
       var device = _deviceService.GetAvailableDevice(lowCaseDeviceId);
       if (device == null) return new ApiNotFound(ErrorCodes.E3AvailableDeviceNotFound, $"Available device \"{lowCaseDeviceId}\" not found.");
       var dto = _mapper.Map<AvailableDeviceV1Dto>(device);
       return Ok(dto);
    }

   /// <summary>
   /// Gets the value of the given property of the device with the given id.
   /// </summary>
   [HttpGet("{deviceId}/{propertyName}")]
   [ProducesResponseType(typeof(object), 200, "application/json")]
   [Log]
   public ActionResult<object> GetDeviceProperty(string deviceId, string propertyName)
   {
      var lowCaseDeviceId = deviceId.ToLowerInvariant();
      var device = _deviceService.GetAvailableDevice(lowCaseDeviceId);
      if (device == null) return new ApiNotFound(ErrorCodes.E3AvailableDeviceNotFound, $"Available device \"{lowCaseDeviceId}\" not found.");

      // The runtime type is inspected, so properties declared only on derived device classes can
      // be read as well.
      var deviceType =  device.GetType();
      var info = deviceType.GetPropertyCaseInsensitive(propertyName);

      // A missing property has its own error code, apart from a missing device, so clients can
      // tell the two 404 responses apart.
      if (info == null) return new ApiNotFound(ErrorCodes.E4DevicePropertyNotFound, $"Device property \"{propertyName}\" for device \"{lowCaseDeviceId}\" not found.");

      var valueToReturn = info.GetValue(device);
      // The value is returned as object, so the shape of the response body depends on the
      // property's type.
      return Ok(valueToReturn);
   }
}
