using System.Reflection;
using System.Runtime.InteropServices;
using Jalsavo.Sdk.Devices.Id.Business;
using Jalsavo.Sdk.Devices.Id.Business.IdInline;

namespace HeadlessElements.Tests;

/// <summary>
/// The id-inline camera through the stand-in: opening, grabbing and the auto exposure. Each test leaves the
/// camera closed and puts back the frame variable and IdInlineProcessing's public statics.
/// </summary>
public class IdInlineDeviceTests : IDisposable
{
    private readonly Dictionary<FieldInfo, object?> saved = typeof(IdInlineProcessing)
        .GetFields(BindingFlags.Public | BindingFlags.Static)
        .ToDictionary(field => field, field => field.GetValue(null));

    private readonly string? frame = Environment.GetEnvironmentVariable("STEMMER_CVB_FRAME");

    public void Dispose()
    {
        IdInlineCommunications.StopCamera();
        Environment.SetEnvironmentVariable("STEMMER_CVB_FRAME", frame);
        foreach (var (field, value) in saved)
        {
            field.SetValue(null, value);
        }
    }

    // Discovers the stand-in camera on a uniform frame at the given pixel level, opens it and reads it as a 10-bit camera.
    private static async Task OpenOnAUniformFrame(ushort level)
    {
        var path = Path.Combine(AppContext.BaseDirectory, $"LEVEL{level}.raw");
        var pixels = new byte[2048 * 1536 * 2];
        MemoryMarshal.Cast<byte, ushort>(pixels.AsSpan()).Fill(level);
        File.WriteAllBytes(path, pixels);
        Environment.SetEnvironmentVariable("STEMMER_CVB_FRAME", path);
        IdInlineCommunications.StopCamera();
        await IdInlineCommunications.DiscoverCameras();
        await IdInlineCommunications.Open_Camera(0);
        IdInlineProcessing.CameraBitsPerPixel = 10;
    }

    [Fact]
    public async Task ConnectReturnsWithTheCameraOpenAndStreaming()
    {
        CameraFrame.Plug();
        IdInlineCommunications.StopCamera();
        await IdInlineCommunications.DiscoverCameras();

        Assert.True(await new IdInlineDevice(null!).Connect());

        Assert.True(IdInlineCommunications.CameraOpen);
        Assert.Equal(2048 * 1536 * 2, IdInlineCommunications.GetImageData().Item1.Length);
    }

    [Fact]
    public async Task OpeningACameraThatWasNotDiscoveredFaultsTheAwaitedTask()
    {
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => IdInlineCommunications.Open_Camera(IdInlineCommunications.DeviceList.Count));
    }

    [Fact]
    public void GrabBeforeAnyCameraWasOpenedAnswersAnEmptyImage()
    {
        IdInlineCommunications.StopCamera();
        // No frame-rate node yet, as before the first open.
        typeof(IdInlineCommunications).GetField("_cameraFrameRate", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);

        Assert.Empty(IdInlineCommunications.GetImageData().Item1);
    }

    // The stand-in's frames don't follow the exposure time: a saturated frame stays saturated at the shortest time,
    // a dark one stays dark however long the time grows.
    [Theory]
    [InlineData(1023)]
    [InlineData(0)]
    [InlineData(100)]
    public async Task TenBitAutoExposureEndsOnAFrameThatCannotReachTheTarget(ushort level)
    {
        await OpenOnAUniformFrame(level);

        // On a thread of its own, so a loop that never ends cannot starve the timeout.
        var exposure = Task.Factory.StartNew(IdInlineProcessing.RunAutoExposure, TaskCreationOptions.LongRunning).Unwrap();

        Assert.Equal(0, await exposure.WaitAsync(TimeSpan.FromSeconds(60)));
    }
}
