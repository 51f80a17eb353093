/*
 * Exposes the device-scan HTTP endpoints under a versioned route, and the injected scan service
 * does all the scan work. Each action calls the service and then uses AutoMapper to turn service
 * entities into ActiveDeviceScanV1Dto records, or the other way round for a start request. The
 * read actions turn a null scan from the service into an ApiNotFound response carrying the
 * scan-not-found error code. The single-property action reads a value from the service entity by
 * reflection rather than from the DTO. The controller keeps no scan state of its own between
 * requests.
 */
using AutoMapper;
using HeadlessElements.Base.Aspects;
using HeadlessElements.Business.Errors;
using HeadlessElements.Endpoints.Scan.Satellite;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Jalsavo.RilNetBase.Helpers;
using Jalsavo.Sdk.Devices.Business.Services.DevicesScan;
using StartScanRequest = Jalsavo.Sdk.Devices.Business.Services.DevicesScan.Entities.StartScanRequest;

namespace HeadlessElements.Endpoints.Scan
{
    /// <summary>
    /// Scan controller. Responsible for all scan endpoints.
    /// </summary>
    [Tags("Scans")]
    [ApiController]
    [ApiVersion("1.0")]
    [Route("v{version:apiVersion}/device-scans")]
    public class ScanV1Controller : ControllerBase
    {
        /// <summary>
        /// Both dependencies come from the constructor and are the only state the actions share.
        /// </summary>
        private readonly IDevicesScanService deviceScanService;
        private readonly IMapper mapper;

        /// <summary>
        /// Sets up the Scan endpoint controller.
        /// </summary>
        /// <param name="deviceScanService"></param>
        /// <param name="mapper"></param>
        public ScanV1Controller(IDevicesScanService deviceScanService, IMapper mapper)
        {
            this.deviceScanService = deviceScanService;
            this.mapper = mapper;
        }
        
        /// <summary>
        /// Gets a list of active device scans.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<ActiveDeviceScanV1Dto>), 200, "application/json")]
        [Log]
        public IEnumerable<ActiveDeviceScanV1Dto> GetScans()
        {
            var scans = this.deviceScanService.GetActiveScans();
            // The mapper converts the whole collection in one call, so an empty service result
            // gives an empty JSON array.
            return this.mapper.Map<IEnumerable<ActiveDeviceScanV1Dto>>(scans);
        }

        /// <summary>
        /// Gets a specific device scan.
        /// </summary>
        /// <param name="scanId"></param>
        /// <returns></returns>
        [HttpGet("{scanId}")]
        [ProducesResponseType(typeof(ActiveDeviceScanV1Dto), 200, "application/json")]
        [Log]
        public ActionResult<ActiveDeviceScanV1Dto> GetScan(string scanId)
        {
            // A null result means the scan id is unknown and stops the action before any mapping.
            var scan = this.deviceScanService.GetScan(scanId);
            if (scan == null)
            {
                return new ApiNotFound(ErrorCodes.E1DeviceScanNotFound, $"Device scan \"{scanId}\" not found.");
            }

            var scanDto = this.mapper.Map<ActiveDeviceScanV1Dto>(scan);
            return this.Ok(scanDto);
        }
        
        /// <summary>
        /// Gets a single property of a specific device scan.
        /// </summary>
        /// <param name="scanId"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        [HttpGet("{scanId}/{propertyName}")]
        [ProducesResponseType(typeof(object), 200, "application/json")]
        [Log]
        public ActionResult<object> GetScanProperty(string scanId, string propertyName)
        {
            var scan = this.deviceScanService.GetScan(scanId);
            if (scan == null)
            {
                return new ApiNotFound(ErrorCodes.E1DeviceScanNotFound, $"Device scan \"{scanId}\" not found.");
            }

            // The lookup uses the runtime type of the service entity, so the accepted property
            // names follow that type rather than ActiveDeviceScanV1Dto.
            var property = scan.GetType().GetPropertyCaseInsensitive(propertyName);
            if (property == null)
            {
                // This reuses the scan-not-found error code, so a caller can tell an unknown
                // property from an unknown scan only by the message text.
                return new ApiNotFound(ErrorCodes.E1DeviceScanNotFound, $"Device scan property \"{propertyName}\" for scan \"{scanId}\" not found.");
            }

            // The value is returned without mapping, so it is serialized in the entity's own
            // shape.
            var result = property.GetValue(scan);
            return this.Ok(result);
        }

        /// <summary>
        /// Starts a new device scan.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [ProducesResponseType(typeof(ActiveDeviceScanV1Dto), 200, "application/json")]
        [Log]
        public async Task<ActiveDeviceScanV1Dto> StartScan(StartScanRequestV1Dto request)
        {
            // The service accepts only its own StartScanRequest type, which is aliased in the
            // usings, so the incoming DTO is mapped first.
            var serviceRequest = this.mapper.Map<StartScanRequest>(request);
            var scan = await this.deviceScanService.StartScan(serviceRequest);
            var scanDto = this.mapper.Map<ActiveDeviceScanV1Dto>(scan);

            return scanDto;
        }
        
        /// <summary>
        /// Stops a device scan.
        /// </summary>
        /// <param name="scanId"></param>
        /// <returns></returns>
        [HttpDelete("{scanId}")]
        [ProducesResponseType(typeof(ActiveDeviceScanV1Dto), 200, "application/json")]
        [Log]
        public async Task<ActiveDeviceScanV1Dto> StopScan(string scanId)
        {
            // The scan returned by the service is mapped to the same DTO that the read endpoints
            // return.
            var scan = await this.deviceScanService.StopScan(scanId);
            var scanDto = this.mapper.Map<ActiveDeviceScanV1Dto>(scan);

            return scanDto;
        }
    }
}
