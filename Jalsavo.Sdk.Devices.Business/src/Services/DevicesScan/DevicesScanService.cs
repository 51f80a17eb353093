/*
 * Registers scanner classes by device-class key and runs one new scanner per scan. StartScan wires
 * the scanner's events to the scan record and to the devices service before starting it. Found
 * devices that pass the optional serial filter get a lowercase id and become available; lost ones
 * are removed; termination drops the scan from the active set. StopScan only asks the scanner to
 * stop, and the scan leaves the set once the scanner raises ScanTerminated.
 */
using System.Collections.Concurrent;
using Jalsavo.Sdk.Devices.Business.Entities;
using Jalsavo.Sdk.Devices.Business.Services.Devices;
using Jalsavo.Sdk.Devices.Business.Services.DevicesScan.Entities;

namespace Jalsavo.Sdk.Devices.Business.Services.DevicesScan;

public interface IDevicesScanService : ILifecycle
{
    void RegisterDeviceScanner<T>(string key) where T : DeviceScanner;
    Task<ActiveDeviceScan> StartScan(StartScanRequest request);
    Task<ActiveDeviceScan?> StopScan(string scanId);
    ActiveDeviceScan? GetScan(string scanId);
    IEnumerable<ActiveDeviceScan> GetActiveScans();
}

/// <summary>
/// Runs the scanner registered under a request's device class and hands the devices it finds to
/// the devices service as available devices.
/// </summary>
public class DevicesScanService(IDevicesService devicesService) : IDevicesScanService
{
    private readonly ConcurrentDictionary<string, Type> _scannerClasses = new();
    private readonly ConcurrentDictionary<string, (ActiveDeviceScan Scan, DeviceScanner Scanner)> _activeScans = new();

    public void RegisterDeviceScanner<T>(string key) where T : DeviceScanner => _scannerClasses[key] = typeof(T);

    public async Task<ActiveDeviceScan> StartScan(StartScanRequest request)
    {
        // An unregistered DeviceClass throws KeyNotFoundException to the caller. The scanner class
        // needs a public constructor that accepts this service, such as one taking ILifecycle.
        var scanner = (DeviceScanner)Activator.CreateInstance(_scannerClasses[request.DeviceClass], this)!;
        var scan = new ActiveDeviceScan
        {
            Identifier = Guid.NewGuid().ToString(),
            ScanFilter = new ScanFilter { DeviceClass = request.DeviceClass, SerialNumberFilter = request.SerialNumberFilter }
        };

        // Handlers are attached before the scan starts, so events raised during start are not
        // missed.
        scanner.StatusChanged += (_, status) => scan.Status = status;
        scanner.DeviceFound += (_, device) =>
        {
            // The filter is an ordinal substring match: "A1" accepts serial "XA12" but not "xa12".
            if (!string.IsNullOrEmpty(request.SerialNumberFilter) && !device.SerialNumber.Contains(request.SerialNumberFilter)) return;
            device.Identifier = DeviceId(device);
            devicesService.AddAvailableDevice(device);
            // FoundDevices is a plain List, so the lock on it serializes handlers called from
            // different threads. A device found twice is added twice.
            lock (scan.FoundDevices) scan.FoundDevices.Add(device.Identifier);
        };
        // Lost devices are not filtered; removing an id that was never added changes nothing in
        // either store.
        scanner.DeviceLost += (_, device) =>
        {
            var deviceId = DeviceId(device);
            devicesService.RemoveAvailableDevice(deviceId);
            lock (scan.FoundDevices) scan.FoundDevices.Remove(deviceId);
        };
        // After this, GetScan and StopScan return null for the id.
        scanner.ScanTerminated += (_, _) => _activeScans.TryRemove(scan.Identifier, out _);

        // The entry is stored before the scanner starts, so a scanner that terminates during start
        // removes an entry that already exists.
        _activeScans[scan.Identifier] = (scan, scanner);
        await scanner.StartScan();
        return scan;
    }

    /// <summary>
    /// Class "Cam" with serial "SN-01" gives "cam-sn-01", so every scan gives the same device the
    /// same id.
    /// </summary>
    private static string DeviceId(AvailableDevice device) => $"{device.DeviceClass}-{device.SerialNumber}".ToLowerInvariant();

    public async Task<ActiveDeviceScan?> StopScan(string scanId)
    {
        // An unknown or terminated scan gives null. The scanner's bool result is ignored, and the
        // scan may change status afterwards.
        if (!_activeScans.TryGetValue(scanId, out var active)) return null;
        await active.Scanner.StopScan();
        return active.Scan;
    }

    public ActiveDeviceScan? GetScan(string scanId) => _activeScans.TryGetValue(scanId, out var active) ? active.Scan : null;

    public IEnumerable<ActiveDeviceScan> GetActiveScans() => _activeScans.Values.Select(active => active.Scan).ToList();

    public Task InitializeService(ServiceSettings settings) => Task.CompletedTask;

    public async Task ShutdownService()
    {
        // Keys is a snapshot, so scans removed by ScanTerminated during the loop do not disturb
        // it.
        foreach (var scanId in _activeScans.Keys) await StopScan(scanId);
    }
}
