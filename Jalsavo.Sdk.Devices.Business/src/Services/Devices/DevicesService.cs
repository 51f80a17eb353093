/*
 * Holds three concurrent registries keyed by string: device classes by key, available devices by
 * id and connected devices by id. Scans fill the available registry through AddAvailableDevice and
 * RemoveAvailableDevice. ConnectDevice turns an available entry into an instance of the class
 * registered under its DeviceClass, connects it and keeps it until ShutdownService disconnects it.
 * Device classes must be registered before connecting, or ConnectDevice returns null.
 */
using System.Collections.Concurrent;
using Jalsavo.Sdk.Devices.Business.Entities;

namespace Jalsavo.Sdk.Devices.Business.Services.Devices;

public interface IDevicesService : ILifecycle
{
    void RegisterDeviceClass<T>(string key) where T : ConnectedDevice;
    IEnumerable<AvailableDevice> GetAvailableDevices();
    AvailableDevice? GetAvailableDevice(string deviceId);
    ConnectedDevice? GetConnectedDevice(string deviceId);
    void AddAvailableDevice(AvailableDevice device);
    void RemoveAvailableDevice(string deviceId);
    Task<ConnectedDevice?> ConnectDevice(string deviceId);
}

/// <summary>
/// Keeps the available devices that scans hand over and connects them as the device class
/// registered under their DeviceClass.
/// </summary>
public class DevicesService : IDevicesService
{
    /// <summary>
    /// Keys match case-sensitively, so an available device's DeviceClass must equal a registration
    /// key exactly.
    /// </summary>
    private readonly ConcurrentDictionary<string, Type> _deviceClasses = new();
    private readonly ConcurrentDictionary<string, AvailableDevice> _availableDevices = new();
    private readonly ConcurrentDictionary<string, ConnectedDevice> _connectedDevices = new();

    public ServiceSettings? Settings { get; private set; }

    public void RegisterDeviceClass<T>(string key) where T : ConnectedDevice => _deviceClasses[key] = typeof(T);

    /// <summary>
    /// Returns a snapshot list, so callers can enumerate it while scans add or remove devices.
    /// </summary>
    public IEnumerable<AvailableDevice> GetAvailableDevices() => _availableDevices.Values.ToList();

    public AvailableDevice? GetAvailableDevice(string deviceId) => _availableDevices.GetValueOrDefault(deviceId);

    public ConnectedDevice? GetConnectedDevice(string deviceId) => _connectedDevices.GetValueOrDefault(deviceId);

    /// <summary>
    /// A device with an Identifier that is already present replaces the earlier entry.
    /// </summary>
    public void AddAvailableDevice(AvailableDevice device) => _availableDevices[device.Identifier] = device;

    public void RemoveAvailableDevice(string deviceId) => _availableDevices.TryRemove(deviceId, out _);

    /// <summary>
    /// Returns null when the id is unknown, the device refuses the connection or connecting throws.
    /// </summary>
    public async Task<ConnectedDevice?> ConnectDevice(string deviceId)
    {
        // An id that is already connected returns the existing instance without checking
        // availability or reconnecting.
        if (_connectedDevices.TryGetValue(deviceId, out var connected)) return connected;
        if (GetAvailableDevice(deviceId) is not { } available) return null;

        try
        {
            // The class needs a public constructor that accepts this service as its one argument.
            // A missing key or constructor throws and ends in the catch.
            var device = (ConnectedDevice)Activator.CreateInstance(_deviceClasses[available.DeviceClass], this)!;
            device.Identifier = available.Identifier;
            device.DeviceClass = available.DeviceClass;
            device.SerialNumber = available.SerialNumber;

            // On refusal nothing is stored, and the device stays only in the available registry.
            if (!await device.Connect()) return null;
            // The available entry is kept, so the device is listed both as available and as
            // connected.
            return _connectedDevices[deviceId] = device;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return null;
        }
    }

    public Task InitializeService(ServiceSettings settings)
    {
        Settings = settings;
        Directory.CreateDirectory(settings.DataDirectory);
        Directory.CreateDirectory(settings.LogDirectory);
        return Task.CompletedTask;
    }

    public async Task ShutdownService()
    {
        // Keys is a snapshot; TryRemove makes each device disconnect once. A Disconnect that
        // throws leaves the loop, and later devices are not visited.
        foreach (var deviceId in _connectedDevices.Keys)
        {
            if (_connectedDevices.TryRemove(deviceId, out var device)) await device.Disconnect();
        }
    }
}
