/*
 * Simulates device discovery. Starting a scan raises SCAN_STARTED and then at once reports one
 * fixed mock device through DeviceFound. Stopping raises SCAN_STOPPED followed by ScanTerminated.
 * DeviceLost is declared but never raised here.
 */
using System;
using System.Threading.Tasks;
using Jalsavo.Sdk.Devices.Business.Entities;
using Jalsavo.Sdk.Devices.Business.Services.DevicesScan.Entities;

namespace Jalsavo.Sdk.Devices.Id.Business.Mock
{
    public class IdInlineMockDeviceScanner : DeviceScanner
    {
        public IdInlineMockDeviceScanner(ILifecycle lifecycle)
        {
        }

        public override event EventHandler<AvailableDevice>? DeviceFound;
        public override event EventHandler<AvailableDevice>? DeviceLost;
        public override event EventHandler<DeviceScanStatus>? StatusChanged;
        public override event EventHandler? ScanTerminated;

        private void UpdateStatus(DeviceScanStatus status)
        {
            StatusChanged?.Invoke(this, status);
        }

        protected override Task<bool> StartScanProcess()
        {
            UpdateStatus(DeviceScanStatus.SCAN_STARTED);

            // A new AvailableDevice is built with the current UTC time on each start, so repeated
            // scans report the same class and serial with fresh timestamps.
            var mockDevice = new AvailableDevice
            {
                Discovered = DateTime.UtcNow,
                DeviceClass = "id-inline-mock",
                SerialNumber = "12345"
            };

            // With no DeviceFound subscribers, the device is simply dropped and the scan still
            // reports true.
            DeviceFound?.Invoke(this, mockDevice);

            return Task.FromResult(true);
        }

        protected override async Task<bool> StopScanProcess()
        {
            // Status is raised before ScanTerminated, so listeners see SCAN_STOPPED first.
            UpdateStatus(DeviceScanStatus.SCAN_STOPPED);

            ScanTerminated?.Invoke(this, EventArgs.Empty);

            return true;
        }
    }
}
