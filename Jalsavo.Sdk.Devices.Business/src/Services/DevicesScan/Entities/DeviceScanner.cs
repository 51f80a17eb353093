/*
 * Abstract base for scanner classes. A concrete scanner reports discoveries, losses, status
 * changes and termination through the four events, and implements the protected start and stop
 * processes. The public StartScan and StopScan forward to these unchanged. DevicesScanService
 * ignores their bool results.
 */
using Jalsavo.Sdk.Devices.Business.Entities;

namespace Jalsavo.Sdk.Devices.Business.Services.DevicesScan.Entities;

/// <summary>
/// Base of every scanner class; the scan service builds one per scan and listens to its events.
/// </summary>
public abstract class DeviceScanner
{
    public abstract event EventHandler<AvailableDevice>? DeviceFound;
    public abstract event EventHandler<AvailableDevice>? DeviceLost;
    public abstract event EventHandler<DeviceScanStatus>? StatusChanged;
    public abstract event EventHandler? ScanTerminated;

    protected abstract Task<bool> StartScanProcess();
    protected abstract Task<bool> StopScanProcess();

    public Task<bool> StartScan() => StartScanProcess();
    public Task<bool> StopScan() => StopScanProcess();
}

public enum DeviceScanStatus
{
    Idle,
    Running,
    Stopping,
    SCAN_STARTED,
    SCAN_STOPPED
}

public record ScanFilter
{
    public string DeviceClass { get; set; } = string.Empty;
    public string? SerialNumberFilter { get; set; }
}

/// <summary>
/// Adds nothing to ScanFilter; a null or empty SerialNumberFilter turns filtering off.
/// </summary>
public record StartScanRequest : ScanFilter;

public class ActiveDeviceScan
{
    public required string Identifier { get; init; }
    public required ScanFilter ScanFilter { get; init; }
    public DeviceScanStatus Status { get; set; }
    /// <summary>
    /// Holds device ids that DevicesScanService adds and removes under a lock on this list; an id
    /// can appear more than once.
    /// </summary>
    public List<string> FoundDevices { get; } = new();
}
