/*
 * Joins a devices service and a scan service over it, with AppService registering the device
 * classes, and checks scanning and connecting without HTTP. A scan puts what it finds among the
 * available devices, and ConnectDevice turns an available device into a connected one. Stopping a
 * scan removes it, and shutting the service down drops its connected devices.
 */
using HeadlessElements.Business.Core;
using Jalsavo.Sdk.Devices.Business.Services.Devices;
using Jalsavo.Sdk.Devices.Business.Services.DevicesScan;
using Jalsavo.Sdk.Devices.Business.Services.DevicesScan.Entities;
using Jalsavo.Sdk.Devices.Id.Business;
using Jalsavo.Sdk.Devices.Id.Business.IdInline;
using Jalsavo.Sdk.Devices.Id.Business.Mock;

namespace HeadlessElements.Tests;

/// <summary>
/// The device services joined as the service joins them: scans over the devices service, with the
/// device classes registered by AppService.
/// </summary>
public class DeviceServiceTests
{
    private readonly DevicesService _devices = new();
    private readonly DevicesScanService _scans;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with empty services;
    /// Initialize registers the device classes that the scans below ask for.
    /// </summary>
    public DeviceServiceTests()
    {
        _scans = new DevicesScanService(_devices);
        new AppService(_scans, _devices).Initialize();
    }

    [Fact]
    public async Task MockScanMakesItsDeviceAvailableAndConnectableUntilStopped()
    {
        var scan = await _scans.StartScan(new StartScanRequest { DeviceClass = "id-inline-mock" });

        Assert.Equal(["id-inline-mock-12345"], scan.FoundDevices);
        Assert.Equal("12345", _devices.GetAvailableDevice("id-inline-mock-12345")?.SerialNumber);
        var device = Assert.IsType<IdInlineMockDevice>(await _devices.ConnectDevice("id-inline-mock-12345"));
        Assert.Equal("id-inline-mock-12345", device.Identifier);
        Assert.Same(device, _devices.GetConnectedDevice("id-inline-mock-12345"));

        await _scans.StopScan(scan.Identifier);
        Assert.Empty(_scans.GetActiveScans());
        Assert.Null(_scans.GetScan(scan.Identifier));
    }

    [Fact]
    public async Task SerialFilterThatDoesNotMatchFindsNothing()
    {
        // The mock's only serial is 12345, so the filter "999" leaves the scan empty and adds
        // nothing to the available devices.
        var scan = await _scans.StartScan(new StartScanRequest { DeviceClass = "id-inline-mock", SerialNumberFilter = "999" });

        Assert.Empty(scan.FoundDevices);
        Assert.Empty(_devices.GetAvailableDevices());
    }

    [Fact]
    public async Task CameraScanFindsTheCameraAndConnectsIt()
    {
        CameraFrame.Plug();

        var scan = await _scans.StartScan(new StartScanRequest { DeviceClass = "id-inline", SerialNumberFilter = CameraFrame.Serial });

        // The serial is upper case, but the device id is expected in lower case.
        var deviceId = $"id-inline-{CameraFrame.Serial}".ToLowerInvariant();
        Assert.Contains(deviceId, scan.FoundDevices);
        Assert.IsType<IdInlineDevice>(await _devices.ConnectDevice(deviceId));
        Assert.True(IdInlineCommunications.CameraOpen);
        await _devices.ShutdownService();
        Assert.Null(_devices.GetConnectedDevice(deviceId));
    }

    [Fact]
    public async Task DeviceThatRefusesToConnectIsNotKept()
    {
        // This device is added by hand without a scan; connecting it answers null and leaves no
        // connected device.
        _devices.AddAvailableDevice(new() { Identifier = "aesthetix-1", DeviceClass = "aesthetix", SerialNumber = "1" });

        Assert.Null(await _devices.ConnectDevice("aesthetix-1"));
        Assert.Null(_devices.GetConnectedDevice("aesthetix-1"));
    }
}
