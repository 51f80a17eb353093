/*
 * Serves GET v{version}/system/version under API version 1.0. The injected version service
 * supplies the current version string, which is wrapped in a VersionV1Dto with an empty component
 * map and returned with status 200.
 */
using HeadlessElements.Base.Aspects;
using HeadlessElements.Endpoints.System.Satellite;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Jalsavo.RilNetBase.Services.Version;

namespace HeadlessElements.Endpoints.System;

[ApiVersion("1.0")]
[ApiController]
[Tags("System")]
[Route("v{version:apiVersion}/system")]
public class SystemV1Controller : ControllerBase
{
    private readonly IVersionService _versionService;
    
    public SystemV1Controller(IVersionService versionService)
    {
        _versionService = versionService;
    }

    /// <summary>
    /// Gets the version of the current server.
    /// </summary>
    /// <remarks>
    /// Sample request:
    ///
    ///     GET /system/version
    /// 
    /// </remarks>
    /// <returns></returns>
    /// <response code="200">Returns version</response>
    [Route("version")]
    [HttpGet]
    [ProducesResponseType(typeof(VersionV1Dto), 200, "application/json")]
    [Log]
    public IActionResult GetVersion()
    {
        // ComponentVersions is a required member of the record, so an empty dictionary must be
        // supplied; clients receive an empty JSON object for it.
        var response = new VersionV1Dto
        {
            Version = _versionService.GetCurrentVersion()!,
            ComponentVersions = new Dictionary<string, string>()
        };
        
        return Ok(response);
    }
}
