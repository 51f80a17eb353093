using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Jalsavo.AppearanceElements.Porters.Business;
using Jalsavo.Sdk.Devices.Id.Business;

namespace HeadlessElements.Tests;

/// <summary>
/// Connecting a scanned device and driving it through the service's endpoints.
/// </summary>
[Collection("service")]
public class ConnectedDeviceTests(ServiceFixture service)
{
    /// <summary>
    /// The mock device's base path; the tests expect an "id-inline-mock" scan to offer this
    /// lowercase id.
    /// </summary>
    private const string Mock = "/v1/devices/id-inline-mock-12345";
    private readonly HttpClient _client = service.CreateClient();

    /// <summary>
    /// The scan runs first because it is what puts the device among the available ones; the empty
    /// POST then connects it by id.
    /// </summary>
    private async Task<HttpResponseMessage> Connect(string deviceClass, string deviceId)
    {
        await ServiceTests.StartScan(_client, deviceClass);
        return await _client.PostAsync($"/v1/devices/{deviceId}", null);
    }

    /// <summary>
    /// In the tests below, container format 0 answers a binary RAE file, 1 answers a JSON one, and
    /// 7 is refused with E16.
    /// </summary>
    private Task<HttpResponseMessage> Trigger(string device, string key, int format) =>
        _client.PostAsJsonAsync($"{device}/measurements", new { measurementKey = key, containerFormat = format, parameters = new[] { new { key = "align", value = "false" } } });

    [Fact]
    public async Task ConnectAnswersTheConnectedDevice()
    {
        // The id is sent in upper case and answered in lower case, so connecting matches the id
        // without regard to case.
        var device = await (await Connect("id-inline-mock", "ID-INLINE-MOCK-12345")).EnsureSuccessStatusCode().Content.ReadFromJsonAsync<JsonElement>();

        Assert.Equal("id-inline-mock-12345", device.GetProperty("identifier").GetString());
        Assert.Equal("id-inline-mock", device.GetProperty("deviceClass").GetString());
        Assert.Equal("[]", await _client.GetStringAsync($"{Mock}/commands"));
    }

    [Fact]
    public async Task ImageIsTheDevicesBitmap()
    {
        await Connect("id-inline-mock", "id-inline-mock-12345");

        var response = await _client.GetAsync($"{Mock}/images/raw");
        var image = await response.Content.ReadAsByteArrayAsync();

        Assert.Equal("image/bmp", response.Content.Headers.ContentType?.MediaType, StringComparer.OrdinalIgnoreCase);
        // A BMP file starts with "BM", and its header holds the width and height as little-endian
        // 32-bit integers at bytes 18 and 22; the mock's bitmap is 1280 × 1024.
        Assert.Equal("BM"u8.ToArray(), image[..2]);
        Assert.Equal((1280, 1024), (BitConverter.ToInt32(image, 18), BitConverter.ToInt32(image, 22)));
    }

    [Fact]
    public async Task TriggersListTareAndMeasureWithMeasuresParameters()
    {
        await Connect("id-inline-mock", "id-inline-mock-12345");

        var triggers = (await _client.GetFromJsonAsync<JsonElement>($"{Mock}/measurements")).EnumerateArray().ToList();

        Assert.Equal(["tare", "measure"], triggers.Select(trigger => trigger.GetProperty("identifier").GetString()));
        var parameters = triggers[1].GetProperty("parameters").EnumerateArray().ToList();
        Assert.Equal(["align", "expose", "include-attachments"], parameters.Select(parameter => parameter.GetProperty("key").GetString()));
        Assert.All(parameters, parameter => Assert.Equal("BooleanType", parameter.GetProperty("type").GetString()));
    }

    [Fact]
    public async Task MeasurementAnswersARaeBinaryFileThatImportsBack()
    {
        await Connect("id-inline-mock", "id-inline-mock-12345");

        var response = await Trigger(Mock, "measure", 0);

        Assert.Equal(RaeFileSettings.MimeTypeBinary, response.Content.Headers.ContentType?.MediaType);
        var (_, measurements) = await new RaeFileImporter().ImportMeasurementsFromByteArray(await response.Content.ReadAsByteArrayAsync());
        var measurement = Assert.Single(measurements);
        Assert.Equal("measure", measurement.Meta.Name);
        Assert.Equal(11, measurement.Component.Components!.Count);
        // The mock's second component holds 0.9, and the JSON test below finds it named
        // haze.id:avg.
        Assert.Equal(0.9, measurement.Component.Components[1].Data!.Value);
    }

    [Fact]
    public async Task MeasurementAnswersARaeJsonFile()
    {
        await Connect("id-inline-mock", "id-inline-mock-12345");

        var response = await Trigger(Mock, "measure", 1);

        Assert.Equal(RaeFileSettings.MimeTypeJson, response.Content.Headers.ContentType?.MediaType);
        var file = await response.Content.ReadFromJsonAsync<JsonElement>();
        // The JSON container wraps the measurements in "data" and names their type in "format".
        Assert.Equal("MeasurementComponentMetaTuple[]", file.GetProperty("format").GetString());
        Assert.Equal("haze.id:avg", file.GetProperty("data")[0].GetProperty("Component").GetProperty("comp")[1].GetProperty("name").GetString());
    }

    [Fact]
    public async Task CameraTareRunsOnTheFrameAndAnswersARaeFile()
    {
        CameraFrame.Plug();
        var device = $"/v1/devices/id-inline-{CameraFrame.Serial}";
        (await Connect("id-inline", $"id-inline-{CameraFrame.Serial}")).EnsureSuccessStatusCode();
        Assert.True(IdInlineCommunications.CameraOpen);

        var response = await Trigger(device, "tare", 0);

        var (_, measurements) = await new RaeFileImporter().ImportMeasurementsFromByteArray(await response.EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync());
        Assert.Equal("tare", Assert.Single(measurements).Meta.Name);
        // A tare on the camera leaves the transmission tare in the static IdInlineProcessing
        // state.
        Assert.NotNull(IdInlineProcessing.ROI_Transmission_Tare_Data);
    }

    [Fact]
    public async Task UnknownDevicesTriggersAndFormatsAreRefusedWithTheirCodes()
    {
        await Connect("id-inline-mock", "id-inline-mock-12345");

        // E3 answers an unknown id to connect, E5 an unknown device for the measurement list or a
        // trigger, and E15 an unknown trigger key, all as 404; E16 answers an unsupported
        // container format as 400.
        await AssertRefused(HttpStatusCode.NotFound, "E3: ", _client.PostAsync("/v1/devices/unknown", null));
        await AssertRefused(HttpStatusCode.NotFound, "E5: ", _client.GetAsync("/v1/devices/unknown/measurements"));
        await AssertRefused(HttpStatusCode.NotFound, "E5: ", Trigger("/v1/devices/unknown", "measure", 0));
        await AssertRefused(HttpStatusCode.NotFound, "E15: ", Trigger(Mock, "unknown", 0));
        await AssertRefused(HttpStatusCode.BadRequest, "E16: ", Trigger(Mock, "measure", 7));
    }

    /// <summary>
    /// The body must begin with the error code, which is followed by a colon and a space.
    /// </summary>
    private static async Task AssertRefused(HttpStatusCode status, string code, Task<HttpResponseMessage> request)
    {
        var response = await request;
        Assert.Equal(status, response.StatusCode);
        Assert.StartsWith(code, await response.Content.ReadAsStringAsync());
    }
}
