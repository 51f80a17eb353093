/*
 * Exposes two POST endpoints on the versioned lifecycle route that start and stop two injected
 * device services. Initialize maps the request body once to the SDK's service settings and passes
 * that same settings object to the devices service and then to the scan service. Shutdown stops
 * the two services in the same order.
 */
using Asp.Versioning;
using AutoMapper;
using HeadlessElements.Base.Aspects;
using HeadlessElements.Endpoints.Lifecycle.Satellite;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Jalsavo.Sdk.Devices.Business.Services.Devices;
using Jalsavo.Sdk.Devices.Business.Services.DevicesScan;

namespace HeadlessElements.Endpoints.Lifecycle;

[ApiController]
[ApiVersion("1.0")]
[Tags("Lifecycle")]
[Route("v{version:apiVersion}/lifecycle")]
public class LifecycleV1Controller : ControllerBase
{
    private IDevicesService DevicesService{ get;set; }
    private IDevicesScanService ScanService{ get;set; }
    private IMapper Mapper { get; set; }

    public LifecycleV1Controller(
        IDevicesService devicesService,
        IDevicesScanService deviceScanService,
        IMapper mapper)
    {
        this.DevicesService = devicesService;
        this.ScanService = deviceScanService;
        Mapper = mapper;
    }

    [HttpPost("initialize")]
    [Log]
    public async Task<ActionResult> InitializeServices(ServiceSettingsV1Dto settings)
    {
        var serviceSettings = this.Mapper.Map<Jalsavo.Sdk.Devices.Business.Entities.ServiceSettings>(settings);
        // Each await finishes before the next call starts, so if the devices service throws, the
        // scan service is never initialized and no OK is returned.
        await this.DevicesService.InitializeService(serviceSettings);
        await this.ScanService.InitializeService(serviceSettings);

        return Ok("Initialization complete.");
    }

    [HttpPost("shutdown")]
    [Log]
    public async Task<ActionResult> ShutdownServices()
    {
        await this.DevicesService.ShutdownService();
        await this.ScanService.ShutdownService();
        
        return Ok("Service shutdown complete.");
    }
}
