/*
 * Drives the running service over HTTP through the collection fixture's client, covering the
 * Swagger redirect, version, machine checks, log, lifecycle, device-scan and available-device
 * endpoints. Redirects are not followed, so the root test sees the redirect answer itself. The
 * device tests first start a scan for the "id-inline-mock" class through StartScan, then look up
 * the found device "id-inline-mock-12345". The error tests check both the 404 status and the code
 * at the start of the body.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace HeadlessElements.Tests;

/// <summary>
/// The service's existing endpoints, started through Program.Main as the start command does.
/// </summary>
[Collection("service")]
public class ServiceTests(ServiceFixture service)
{
    /// <summary>
    /// Each test instance gets its own client, but every client talks to the one service held by
    /// the collection fixture.
    /// </summary>
    private readonly HttpClient _client = service.CreateClient();

    [Fact]
    public async Task RootRedirectsToSwaggerWhichDocumentsTheV1Api()
    {
        var root = await _client.GetAsync("/");
        Assert.Equal(HttpStatusCode.Redirect, root.StatusCode);
        // Location is compared as the service sends it, the relative "/swagger/".
        Assert.Equal("/swagger/", root.Headers.Location?.ToString());

        var document = await _client.GetFromJsonAsync<JsonElement>("/swagger/v1/swagger.json");
        var paths = document.GetProperty("paths").EnumerateObject().Select(path => path.Name).ToList();
        // Paths are matched as templates, with route parameters in braces, as they appear in the
        // Swagger document.
        Assert.Contains("/v1/device-scans/{scanId}", paths);
        Assert.Contains("/v1/devices/{deviceId}/measurements", paths);
    }

    [Fact]
    public async Task VersionAnswersTheRunningAssemblysVersion()
    {
        var version = await _client.GetFromJsonAsync<JsonElement>("/v1/system/version");

        // Only a leading major.minor pair is required, so any further version parts still match.
        Assert.Matches(@"^\d+\.\d+", version.GetProperty("version").GetString());
        Assert.Equal("demo", version.GetProperty("environment").GetString());
    }

    [Fact]
    public async Task ChecksMeasureThisMachineAndPassOnlyWithoutFailures()
    {
        var run = await _client.GetFromJsonAsync<JsonElement>("/v1/system/checks");

        var results = run.GetProperty("runs").EnumerateArray().ToList();
        // Each run's details text is cut at its first colon, which leaves the check's name. The
        // names must come in the order USB, minimum memory, free memory.
        Assert.Equal(["USB Controller Version 3", "Minimum Memory", "Free Memory"],
            results.Select(result => result.GetProperty("details").GetString()!.Split(':')[0]));
        // The Minimum Memory details must report total memory with exactly one decimal, for
        // example "Memory: 15.6 GB total".
        Assert.Matches(@"Memory: \d+\.\d GB total", results[1].GetProperty("details").GetString());
        // The Free Memory check may answer any status except Failed.
        Assert.NotEqual("Failed", results[2].GetProperty("status").GetString());
        // passed must equal "no run Failed", so a run with any other status still counts toward
        // passing.
        Assert.Equal(results.All(result => result.GetProperty("status").GetString() != "Failed"), run.GetProperty("passed").GetBoolean());
    }

    [Fact]
    public async Task LogsAnswerTheRunningLogFile()
    {
        var log = await _client.GetStringAsync("/v1/logs");

        Assert.Contains("Initializing", log);
    }

    [Fact]
    public async Task LifecycleInitializeCreatesBothFoldersAndShutdownAnswers()
    {
        // A fresh temporary root, so initialize must create both subfolders itself. The root is
        // deleted recursively at the end.
        var root = Directory.CreateTempSubdirectory().FullName;
        var settings = new { dataDirectory = Path.Combine(root, "data"), logDirectory = Path.Combine(root, "logs") };

        var initialize = await _client.PostAsJsonAsync("/v1/lifecycle/initialize", settings);
        var shutdown = await _client.PostAsync("/v1/lifecycle/shutdown", null);

        Assert.Equal("Initialization complete.", await initialize.Content.ReadAsStringAsync());
        Assert.True(Directory.Exists(settings.dataDirectory) && Directory.Exists(settings.logDirectory));
        Assert.Equal("Service shutdown complete.", await shutdown.Content.ReadAsStringAsync());
        Directory.Delete(root, true);
    }

    [Fact]
    public async Task MockScanIsListedWithItsDeviceUntilStopped()
    {
        var scan = await StartScan(_client, "id-inline-mock");
        var scanId = scan.GetProperty("identifier").GetString();

        Assert.Equal(["id-inline-mock-12345"], scan.GetProperty("foundDevices").EnumerateArray().Select(device => device.GetString()));
        Assert.Contains(scanId, await _client.GetStringAsync("/v1/device-scans"));
        Assert.Equal(3, await _client.GetFromJsonAsync<int>($"/v1/device-scans/{scanId}/status"));

        // The delete answers a body with status SCAN_STOPPED, and after that the scan's id no
        // longer appears in the list.
        var stopped = await (await _client.DeleteAsync($"/v1/device-scans/{scanId}")).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal("SCAN_STOPPED", stopped.GetProperty("status").GetString());
        Assert.DoesNotContain(scanId!, await _client.GetStringAsync("/v1/device-scans"));
    }

    [Fact]
    public async Task AvailableDeviceIsListedAndItsPropertiesRead()
    {
        await StartScan(_client, "id-inline-mock");

        Assert.Contains("\"id-inline-mock-12345\"", await _client.GetStringAsync("/v1/available-devices"));
        // Lookup by identifier ignores case: the upper-case form finds the device that is listed
        // in lower case.
        var device = await _client.GetFromJsonAsync<JsonElement>("/v1/available-devices/ID-INLINE-MOCK-12345");
        Assert.Equal("id-inline-mock", device.GetProperty("deviceClass").GetString());
        // The property endpoint answers the bare value as text, here the part of the identifier
        // after the class name.
        Assert.Equal("12345", await _client.GetStringAsync("/v1/available-devices/id-inline-mock-12345/serialNumber"));
    }

    /// <summary>
    /// An unknown scan answers with code E1. An unknown device answers with E3, whether the device
    /// itself or one of its properties is asked for.
    /// </summary>
    [Theory]
    [InlineData("/v1/device-scans/unknown", "E1: ")]
    [InlineData("/v1/available-devices/unknown", "E3: ")]
    [InlineData("/v1/available-devices/unknown/serialNumber", "E3: ")]
    public async Task UnknownScansAndDevicesAnswerNotFoundWithTheirCode(string path, string code)
    {
        var response = await _client.GetAsync(path);

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        Assert.StartsWith(code, await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task UnknownPropertiesAnswerNotFoundWithTheirCode()
    {
        var scanId = (await StartScan(_client, "id-inline-mock")).GetProperty("identifier").GetString();

        // An unknown property of a known scan still answers E1, while an unknown property of a
        // known device answers E4, which tells a missing property apart from the missing device of
        // E3.
        Assert.StartsWith("E1: ", await (await _client.GetAsync($"/v1/device-scans/{scanId}/unknown")).Content.ReadAsStringAsync());
        var response = await _client.GetAsync("/v1/available-devices/id-inline-mock-12345/unknown");
        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        Assert.StartsWith("E4: ", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task ScanWithoutDeviceClassIsRefused()
    {
        // An empty deviceClass string is refused with 400 instead of starting a scan.
        var response = await _client.PostAsJsonAsync("/v1/device-scans", new { deviceClass = "" });

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    /// <summary>
    /// EnsureSuccessStatusCode throws on any non-success answer, so a refused scan fails the
    /// calling test before the body is parsed.
    /// </summary>
    internal static async Task<JsonElement> StartScan(HttpClient client, string deviceClass)
    {
        var response = await client.PostAsJsonAsync("/v1/device-scans", new { deviceClass });
        return await response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<JsonElement>();
    }
}
