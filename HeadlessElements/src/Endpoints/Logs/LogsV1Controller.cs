/*
 * Serves the current log file as a plain-text download, or returns 404 when no file name is set or
 * no file exists at that path.
 */
using Asp.Versioning;
using HeadlessElements.Base.Aspects;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Jalsavo.RilNetBase.Logger;

namespace HeadlessElements.Endpoints.Logs;

[ApiController]
[ApiVersion("1.0")]
[Tags("Logs")]
[Route("v{version:apiVersion}")]
public class LogsV1Controller : ControllerBase
{
    [Route("logs")]
    [HttpGet]
    [Log]
    public IActionResult GetLogs()
    {
        var logFile = RLog.LogFilename;

        if (string.IsNullOrEmpty(logFile) || !global::System.IO.File.Exists(logFile))
        {
            return NotFound("Log file not found.");
        }

        // ReadWrite sharing lets the open succeed while another handle is writing the file, and
        // the final true enables range requests.
        var stream = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        return File(stream, "text/plain", Path.GetFileName(logFile), true);
    }
}
