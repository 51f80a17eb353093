/*
 * Serves GET v{version}/system/checks. It asks the check service for a new run, registers three
 * checks on that run by type with their options and titles, awaits RunChecks, then maps the
 * finished run through AutoMapper to SystemCheckRunDtoV1 and returns it with status 200. The run
 * object is the shared state. Checks must be added before RunChecks, and mapping must come after
 * it, or the DTO would carry missing or partial results.
 */
using AutoMapper;
using HeadlessElements.Base.Aspects;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Jalsavo.RilNetBase.Services.SystemCheck;
using Jalsavo.RilNetBase.Services.SystemCheck.CheckRepository.ConcreteTests;
using Jalsavo.RilNetBase.Services.SystemCheck.Entities;

namespace HeadlessElements.Endpoints.SystemCheck;

[ApiVersion("1.0")]
[ApiController]
[Tags("System")]
[Route("v{version:apiVersion}/system")]
public class SystemCheckV1Controller : ControllerBase
{
    private readonly ISystemCheckService _systemCheckService;
    private readonly IMapper _mapper;
    
    public SystemCheckV1Controller(ISystemCheckService systemCheckService, IMapper mapper)
    {
        _systemCheckService = systemCheckService;
        _mapper = mapper;
    }

    /// <summary>
    /// Runs a simple system check test.
    /// </summary>
    /// <remarks>
    /// Sample request:
    ///
    ///     GET /system/checks
    /// 
    /// </remarks>
    /// <returns></returns>
    /// <response code="200">Returns results</response>
    [Route("checks")]
    [HttpGet]
    [Log]
    public async Task<IActionResult> GetSystemCheck()
    {
        var systemCheckRun = _systemCheckService.SpawnSystemCheckRun();
        _systemCheckService.AddCheck(systemCheckRun, typeof(UsbControllerVersion3AvailableCheck),
            options: null, title: "USB Controller Version 3");
        _systemCheckService.AddCheck(systemCheckRun, typeof(MinimumMemoryCheck),
            options: new SystemCheckOptions { Options = { { "minimum", "8" } } },
            title: "Minimum Memory");
        // ErrorIsWarning is set only on this check. The minimum thresholds are passed as strings
        // in the Options dictionary, not as numbers.
        _systemCheckService.AddCheck(systemCheckRun, typeof(FreeMemoryCheck), options: new SystemCheckOptions
        {
            Options = { { "minimum", "2" } },
            ErrorIsWarning = true
        }, title: "Free Memory");
        await _systemCheckService.RunChecks(systemCheckRun);
        var dto = _mapper.Map<SystemCheckRunDtoV1>(systemCheckRun);
        return Ok(dto);
    }
}
