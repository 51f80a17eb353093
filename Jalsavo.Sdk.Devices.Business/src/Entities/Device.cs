using Jalsavo.DataVault.Entities.Business.Measurements;

namespace Jalsavo.Sdk.Devices.Business.Entities;

public class Device
{
    public string Identifier { get; set; } = string.Empty;
    public string DeviceClass { get; set; } = string.Empty;
    public string SerialNumber { get; set; } = string.Empty;
}

/// <summary>
/// A device that a scan found and that can be connected.
/// </summary>
public class AvailableDevice : Device
{
    public DateTime Discovered { get; set; }
}

/// <summary>
/// Base of every device class; the devices service builds one, passing itself as the lifecycle.
/// </summary>
public abstract class ConnectedDevice : Device
{
    public abstract Task<bool> Connect();
    public abstract Task<bool> Disconnect();
    public abstract Task ExecuteCommand(string commandKey, IEnumerable<DeviceCommandParameter>? parameters = null);
    public abstract Task<(byte[] imageData, string mediaType)> GetImage(string sourceKey, double? exposureTimeMilliseconds);
    public abstract Task<MeasurementComponent> ExecuteMeasurement(string measurementKey, IEnumerable<DeviceCommandParameter>? parameters = null);
    public abstract Task<IEnumerable<DeviceCommandDefinition>> GetCommands();
    public abstract Task<IEnumerable<DeviceCommandDefinition>> GetMeasurementTriggers();
}
