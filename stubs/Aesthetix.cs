// Stand-in for Jalsavo.Sdk.Devices.Aesthetix.Business, another instrument's SDK that this project
// does not hold: its scanner finds nothing and its device refuses to connect.
using Jalsavo.DataVault.Entities.Business.Measurements;
using Jalsavo.Sdk.Devices.Business.Entities;
using Jalsavo.Sdk.Devices.Business.Services.DevicesScan.Entities;

namespace Jalsavo.Sdk.Devices.Aesthetix.Business
{
    public class AesthetixDeviceScanner(ILifecycle lifecycle) : DeviceScanner
    {
        public override event EventHandler<AvailableDevice>? DeviceFound;
        public override event EventHandler<AvailableDevice>? DeviceLost;
        public override event EventHandler<DeviceScanStatus>? StatusChanged;
        public override event EventHandler? ScanTerminated;

        protected override Task<bool> StartScanProcess()
        {
            StatusChanged?.Invoke(this, DeviceScanStatus.Running);
            StatusChanged?.Invoke(this, DeviceScanStatus.Idle);
            return Task.FromResult(true);
        }

        protected override Task<bool> StopScanProcess()
        {
            ScanTerminated?.Invoke(this, EventArgs.Empty);
            return Task.FromResult(true);
        }
    }

    public class AesthetixDevice(ILifecycle lifecycle) : ConnectedDevice
    {
        public override Task<bool> Connect() => Task.FromResult(false);
        public override Task<bool> Disconnect() => Task.FromResult(true);
        public override Task ExecuteCommand(string commandKey, IEnumerable<DeviceCommandParameter>? parameters = null) => Task.CompletedTask;
        public override Task<(byte[] imageData, string mediaType)> GetImage(string sourceKey, double? exposureTimeMilliseconds) => throw new NotSupportedException();
        public override Task<MeasurementComponent> ExecuteMeasurement(string measurementKey, IEnumerable<DeviceCommandParameter>? parameters = null) => throw new NotSupportedException();
        public override Task<IEnumerable<DeviceCommandDefinition>> GetCommands() => Task.FromResult(Enumerable.Empty<DeviceCommandDefinition>());
        public override Task<IEnumerable<DeviceCommandDefinition>> GetMeasurementTriggers() => Task.FromResult(Enumerable.Empty<DeviceCommandDefinition>());
    }
}

namespace Jalsavo.Sdk.Devices.Aesthetix.Business.Mock
{
    public class AesthetixMockDeviceScanner(ILifecycle lifecycle) : AesthetixDeviceScanner(lifecycle);

    public class AesthetixMockDevice(ILifecycle lifecycle) : AesthetixDevice(lifecycle);
}
