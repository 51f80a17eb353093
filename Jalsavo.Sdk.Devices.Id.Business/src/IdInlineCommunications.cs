using System;
using System.Collections.Generic;
using Stemmer.Cvb;
using Stemmer.Cvb.Driver;
using Stemmer.Cvb.GenApi;
using System.Text.RegularExpressions;
using Jalsavo.Sdk.Devices.Business.Errors;
using System.Runtime.InteropServices;
using System.Diagnostics;

using System.Threading.Tasks;

namespace Jalsavo.Sdk.Devices.Id.Business
{
    public static class IdInlineCommunications
    {
        private static Stemmer.Cvb.Driver.DiscoveryInformation _selectedDevice;
        public static IdtxDevice DeviceConfiguration;
        private static Stemmer.Cvb.Device _activeCamera;
        private static Stemmer.Cvb.Driver.Stream _activeCameraStream;
        private static Stemmer.Cvb.GenApi.NodeMap _deviceNodeMap;
        public static bool CameraOpen = false;
        private static Stemmer.Cvb.GenApi.CommandNode _cameraTrigger;
        private static Stemmer.Cvb.GenApi.FloatNode _cameraFrameRate;
        private static readonly object _imageGrabLockObject = new object();
        public static readonly IList<object> DeviceList = new List<object>();
        private static int _frames = 0;
        private static int _framesRaw = 0;

        private static readonly System.Timers.Timer _timer = new System.Timers.Timer(1000);

        /// <summary>
        /// To Connect to a Camera, the SDK must scan for avaliable devices on the system.
        /// </summary>
        public static Task DiscoverCameras()
        {
            try
            {
                DeviceList.Clear();
                var devices = Stemmer.Cvb.DeviceFactory.Discover();
                foreach (var currentDevice in devices)
                {
                    // Only devices whose model property equals "FILTER" are kept. The list is
                    // cleared first, so it holds the cameras of this discovery only.
                    if (currentDevice[Stemmer.Cvb.Driver.DiscoveryProperties.DeviceModel] == "FILTER")
                    {
                        DeviceList.Add(currentDevice);
                    }
                }
            }
            catch (Exception e)
            {
                // Discovery errors are only logged, and the returned task always completes
                // successfully.
                System.Console.WriteLine(e);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens the given camera Index, from the previously populated DeviceList
        /// </summary>
        /// <param name="cameraIndex">Index on the list of discovered cameras via DiscoverCameras()</param>
        /// <returns>a task that completes once the camera is open and streaming, or faults with the failure</returns>
        public static async Task Open_Camera(int cameraIndex)
        {
            await Task.Run(async () =>
            {
                // cameraIndex must be valid for DeviceList as filled by DiscoverCameras, otherwise
                // the indexer throws inside the task.
                _selectedDevice = (Stemmer.Cvb.Driver.DiscoveryInformation)DeviceList[cameraIndex];
                // set parameter MUST be used before camera opened, this is since the camera must be reinitialised to apply the requested pixelformat
                _selectedDevice.SetParameter("PixelFormat", "0");
                _activeCamera = Stemmer.Cvb.DeviceFactory.Open(_selectedDevice, AcquisitionStack.PreferVin);
                _deviceNodeMap = _activeCamera.NodeMaps["Device"];

                var pixelFormat = (EnumerationNode)_deviceNodeMap["PixelFormat"];
                pixelFormat.Value = "Mono12";

                var reverseX = (BooleanNode)_deviceNodeMap["ReverseX"];
                reverseX.Value = true;

                var reverseY = (BooleanNode)_deviceNodeMap["ReverseY"];
                reverseY.Value = true;

                // The maximum sensor dimensions are taken here, so buffer sizing assumes the full
                // frame is always delivered.
                var cameraWidth = (IntegerNode)_deviceNodeMap["WidthMax"];
                IdInlineProcessing.CameraWidth = (int)cameraWidth.Value;

                var cameraHeight = (IntegerNode)_deviceNodeMap["HeightMax"];
                IdInlineProcessing.CameraHeight = (int)cameraHeight.Value;

                var acquisitionMode = (EnumerationNode)_deviceNodeMap["AcquisitionMode"];
                acquisitionMode.Value = "Continuous";

                // Continuous acquisition with a software trigger means frames arrive only when
                // GetImageData executes TriggerSoftware.
                var triggerMode = (EnumerationNode)_deviceNodeMap["TriggerMode"];
                triggerMode.Value = "On";

                var triggerSource = (EnumerationNode)_deviceNodeMap["TriggerSource"];
                triggerSource.Value = "Software";

                // Surf Z is designed to work in external lighting, during Id measurment situations polarising filters are used
                // removing the need for this function. Camera integration has been updated to drastically reduce exposure times
                // therefore should not pose any limitation to exposure speeds.
                var autoExposureSource = (EnumerationNode)_deviceNodeMap["ExposureAuto"];
                autoExposureSource.Value = "Off";

                // Auto-exposure is switched off above, so these limits only matter if ExposureAuto
                // is turned on again.
                var autoExposureTimeLowerLimit = (IntegerNode)_deviceNodeMap["AutoExposureTimeLowerLimit"];
                autoExposureTimeLowerLimit.Value = 15;

                var autoExposureTimeUpperLimit = (IntegerNode)_deviceNodeMap["AutoExposureTimeUpperLimit"];
                autoExposureTimeUpperLimit.Value = 9999500;

                var streamNodeMap = _activeCamera.NodeMaps["TLDatastream"];

                // With resend and corrupt-frame passing both off, a damaged frame should surface
                // as a failed wait, and the grab retry loop handles that.
                var enablePacketResend = (BooleanNode)streamNodeMap["EnablePacketResend"];
                enablePacketResend.Value = false;

                var passCorruptFrames = (BooleanNode)streamNodeMap["PassCorruptFrames"];
                passCorruptFrames.Value = false;

                // as-casts leave these null if the node is absent. The trigger call tolerates
                // that, but the frame-rate read in GetImageData does not.
                _cameraTrigger = _deviceNodeMap["TriggerSoftware"] as CommandNode;
                _cameraFrameRate = _deviceNodeMap["Cust::ResultingFrameRate"] as FloatNode;


                // set to ensure camera full frame is captured
                IdInlineProcessing.CameraBitsPerPixel = int.Parse(Regex.Replace(pixelFormat.Value.ToString(), "[^0-9]", ""));
                // Bits are rounded up to whole bytes, so Mono12 gives 12 / 8 = 1.5, which becomes
                // 2 bytes per pixel.
                IdInlineProcessing.CameraBytesPerPixel = (int)Math.Round((double)IdInlineProcessing.CameraBitsPerPixel / 8, 0, MidpointRounding.AwayFromZero);
                IdInlineProcessing.CameraPixelCount = IdInlineProcessing.CameraWidth * IdInlineProcessing.CameraHeight;

                // The buffer is sized from WidthMax and HeightMax, not the current ROI. For
                // example, 2048 x 1536 at 2 bytes is 6,291,456 bytes.
                IdInlineProcessing.Raw_Image_Buffer = new byte[(IdInlineProcessing.CameraPixelCount * IdInlineProcessing.CameraBytesPerPixel)];

                // due to SDK not be able to shutdown camera feed, ensure all camera features are updated to initial
                _activeCamera.ImageRect.Update();

                CameraOpen = true;
                StartCamera();
            });
        }

        /// <summary>
        /// Opens camera stream to enable application capture of images from camera.
        /// </summary>
        private static void StartCamera()
        {
            // The stream is started once per open. A second call does nothing while a stream
            // exists.
            if (_activeCameraStream == null && _activeCamera != null)
            {
                _activeCameraStream = _activeCamera.Stream;
                _activeCameraStream.Start();
                // The handler is attached on every start, but the timer itself is never started
                // here.
                _timer.Elapsed += TimerElapsed;
                IdInlineConfiguration.Remote_Mode = true;
            }
        }

        /// <summary>
        /// Abort camera feed, and close camera, wrapper for inline use.
        /// </summary>
        public static void StopCamera()
        {
            _activeCameraStream?.Abort();
            CloseCamera();
        }

        /// <summary>
        /// Closes the camera communication and dispose of allocated resources.
        /// </summary>
        private static void CloseCamera()
        {
            // The node map, stream and device are disposed before the references are cleared. This
            // lets StartCamera run again after a new open.
            _deviceNodeMap?.Dispose();
            _activeCameraStream?.Dispose();
            _activeCamera?.Dispose();
            _deviceNodeMap = null;
            _activeCamera = null;
            _activeCameraStream = null;
            IdInlineConfiguration.Remote_Mode = false;
            CameraOpen = false;
        }

        /// <summary>
        /// Sets the camera to have a given integration, typically used to reduce camera integration to speed up measurement.
        /// </summary>
        /// <param name="value">integration time in microseconds</param>
        public static void Set_Integration_Time(string value)
        {
            if (_deviceNodeMap != null)
            {
                var exposureTime = (FloatNode)_deviceNodeMap["ExposureTime"];
                // Parsing happens before the cached value is stored, so bad input throws and
                // leaves the processing value unchanged. The int.Parse below also rejects
                // fractional microseconds.
                exposureTime.Value = float.Parse(value);
            }
            IdInlineProcessing.Camera_Integration_Time = value;

            // update local configuration, if exists
            // used with machine vision
            if (DeviceConfiguration != null)
            {
                DeviceConfiguration.Integration_Time = int.Parse(value);
            }
        }

        private static void TimerElapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            // Interval is in ms, so this divides by seconds, which is 1 with the 1000 ms interval.
            Debug.WriteLine("FPS: " + _frames / (_timer.Interval / 1000));
            Debug.WriteLine("FPS raw: " + _framesRaw / (_timer.Interval / 1000));
            _frames = 0;
            _framesRaw = 0;
        }

        /// <summary>
        /// Issues a request to camera to send out next avaliable frame, and place into standard array for use in image processing
        /// </summary>
        /// <returns>the captured image data, empty on failure, and its content type</returns>
        public static (Byte[], string) GetImageData()
        {
            // Callers are serialised because every grab writes into the one shared
            // Raw_Image_Buffer, and the same array is returned to each caller.
            lock (_imageGrabLockObject)
            {
                int retryCount = 10; // the level of retries to attempt before declaring capture failure
                try
                {
                    // Wait three frame periods before timing out. At 50 fps that is (1000 / 50) * 3 =
                    // 60 ms. The division is done in double and then truncated to whole milliseconds.
                    TimeSpan frameTimeout = new TimeSpan(0, 0, 0, 0, (int)((1000 / _cameraFrameRate.Value) * 3)); // has to be at least frame rate x 3 to ensure detection of incoming frame.
                    StreamImage image;
                    WaitStatus status;

                    // The loop runs while retryCount >= 0, so there are up to 11 triggers in all:
                    // the first attempt plus 10 retries.
                    while (retryCount >= 0)
                    {
                        _cameraTrigger?.Execute();
                        image = _activeCameraStream.WaitFor(frameTimeout, out status);

                        if (status == WaitStatus.Ok)
                        {
                            // This copies exactly the pixel count times the bytes per pixel into
                            // the shared buffer. It relies on the buffer sized in Open_Camera and
                            // on the frame matching the full sensor size.
                            Marshal.Copy(image.Planes[0].GetLinearAccess().BasePtr, IdInlineProcessing.Raw_Image_Buffer, 0, IdInlineProcessing.CameraPixelCount * IdInlineProcessing.CameraBytesPerPixel);

                            break; // success, image captured! we exit retry while loop
                        }
                        else
                        {
                            // The limit is checked before decrementing, so the throw only happens
                            // after the attempt made with retryCount at 0 has failed.
                            if (retryCount <= 0)
                            {
                                throw new DeviceException(ErrorCodes.E24UnableToCaptureFrameAfterRetries, "Unable to capture camera frame after multiple retries.");
                            }
                            else
                            {
                                retryCount--;
                            }
                        }
                    }

                    // capture success, return image data
                    return (IdInlineProcessing.Raw_Image_Buffer, "image/png");
                }
                catch (Exception)
                {
                    // Any failure ends up here, including the retry exception and a null stream or
                    // frame-rate node. A missing node makes _cameraFrameRate.Value throw inside
                    // the try. Callers must check for an empty array.
                    return ([], "image/png"); // capture failure, return empty array to prevent application failure
                }
            }
        }
    }
}
