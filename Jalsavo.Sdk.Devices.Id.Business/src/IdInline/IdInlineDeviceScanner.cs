/*
 * Turns camera discovery into scanner events. StartScanProcess runs discovery through
 * IdInlineCommunications and then raises DeviceFound for each entry in the shared DeviceList,
 * tagging it with the IdInline device class and the entry's serial number. IdInlineDevice.Connect
 * later reads entry 0 of the same list. StopScanProcess reports Stopping and raises
 * ScanTerminated.
 */
using Jalsavo.Sdk.Devices.Business.Entities;
using Jalsavo.Sdk.Devices.Business.Services.DevicesScan.Entities;
using Stemmer.Cvb.Driver;
using System;
using System.Threading.Tasks;

namespace Jalsavo.Sdk.Devices.Id.Business.IdInline
{
    public class IdInlineDeviceScanner : DeviceScanner
    {
        /// <summary>
        /// Static, so every scanner instance shares it; after a scan it holds the last device
        /// reported.
        /// </summary>
        private static AvailableDevice _availableDevice;

        public IdInlineDeviceScanner(ILifecycle lifecycle)
        {
        }

        public override event EventHandler<AvailableDevice> DeviceFound;
        public override event EventHandler<AvailableDevice> DeviceLost;
        public override event EventHandler<DeviceScanStatus> StatusChanged;
        public override event EventHandler ScanTerminated;

        private void UpdateStatus(Jalsavo.Sdk.Devices.Business.Services.DevicesScan.Entities.DeviceScanStatus status)
        {
            StatusChanged?.Invoke(this, status);
        }

        protected override async Task<bool> StartScanProcess()
        {
            Console.WriteLine("IdInlineDeviceScanner.StartScanProcess");
            return await StartScanImplementation();
        }

        protected override async Task<bool> StopScanProcess()
        {
            // Only status and the termination event are signalled here; nothing else is stopped.
            UpdateStatus(DeviceScanStatus.Stopping);
            ScanTerminated?.Invoke(this, EventArgs.Empty);
            return true;
        }

        private async Task<bool> StartScanImplementation()
        {
            UpdateStatus(DeviceScanStatus.Running);

            try
            {
                await IdInlineCommunications.DiscoverCameras();

                // Idle is reported once discovery finishes, before any DeviceFound events are
                // raised.
                UpdateStatus(DeviceScanStatus.Idle);

                // Each entry produces one DeviceFound; an empty list raises none and still returns
                // true.
                foreach (DiscoveryInformation connection in IdInlineCommunications.DeviceList)
                {

                    _availableDevice = new AvailableDevice()
                    {
                        Discovered = DateTime.UtcNow,
                        DeviceClass = Constants.IdInlineDeviceClass,

                        SerialNumber = connection[DiscoveryProperties.DeviceSerialNumber]
                    };

                    DeviceFound?.Invoke(this, _availableDevice);
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }
    }
}
