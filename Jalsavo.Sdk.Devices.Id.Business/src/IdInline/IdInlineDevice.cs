/*
 * Adapts a camera reached through IdInlineCommunications to the ConnectedDevice contract. Connect
 * opens camera 0 and stores a configuration built from its discovered serial number in
 * IdInlineCommunications.DeviceConfiguration, which tare and measure later read, so Connect must
 * run first. GetImage crops the captured frame and re-encodes it as PNG. ExecuteMeasurement
 * handles the "tare" and "measure" triggers that GetMeasurementTriggers advertises, while
 * GetCommands advertises none and ExecuteCommand only logs and waits.
 */
using Jalsavo.DataVault.Entities.Business.Measurements;
using Jalsavo.Sdk.Devices.Business.Entities;
using Stemmer.Cvb.Driver;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using RLog = Jalsavo.RilNetBase.Logger.RLog;
namespace Jalsavo.Sdk.Devices.Id.Business.IdInline
{
    public class IdInlineDevice : ConnectedDevice
    {
        private double _storedExposureTime = 50d;

        public IdInlineDevice(ILifecycle lifecycle)
        {
        }

        public override async Task<bool> Connect()
        {
            Console.WriteLine("IdInlineDevice.Connect()");

            await IdInlineCommunications.Open_Camera(0);
            // The serial is read from DeviceList[0], so discovery must have filled the list first.
            // An empty list has already thrown from Open_Camera(0). The entry must be the same
            // camera that Open_Camera(0) opened.
            IdtxDevice config = new IdtxDevice() { Serial_Number = ((DiscoveryInformation)IdInlineCommunications.DeviceList[0])[DiscoveryProperties.DeviceSerialNumber].ToString(), Device_Type = "IdInline" };

            // The configuration lives on IdInlineCommunications rather than on this instance, so
            // every later read of DeviceConfiguration in this class sees the value set here.
            IdInlineCommunications.DeviceConfiguration = config;

            // Runs after the assignment so it receives the configuration just built.
            IdInlineConfiguration.mock_config(IdInlineCommunications.DeviceConfiguration);

            RLog.Info($"Instrument Serial Number: {config.Serial_Number}");

            return true;
        }

        /// <summary>
        /// Stops the camera synchronously and reports true in every case.
        /// </summary>
        public override Task<bool> Disconnect()
        {
            Console.WriteLine("IdInlineDevice.Disconnect()");

            IdInlineCommunications.StopCamera();

            return Task.FromResult(true);
        }

        public override async Task ExecuteCommand(string commandKey, IEnumerable<DeviceCommandParameter>? parameters = null)
        {
            // Null parameters become an empty array, so the log ends with ", " and nothing after
            // it, e.g. "IdInlineDevice.Command reset, ".
            Console.WriteLine("IdInlineDevice.Command " + commandKey + ", " + string.Join(", ", (parameters ?? Array.Empty<DeviceCommandParameter>()).Select(parameter => parameter.Value)));

            // No device action is taken; the call only completes after two seconds.
            await Task.Delay(2000);
        }

        public override async Task<(byte[] imageData, string mediaType)> GetImage(string sourceKeyRaw, double? exposureTimeMilliseconds)
        {
            var (bytes, media) = IdInlineCommunications.GetImageData();
            using (var outStream = new MemoryStream())
            {
                PngBitmapEncoder enc = new PngBitmapEncoder();
                // The raw bytes are cropped into a bitmap, which becomes the single PNG frame.
                enc.Frames.Add(BitmapFrame.Create(IdInlineProcessing.Create_A_Bitmap_Image_With_Crop(bytes)));
                enc.Save(outStream);
                // The raw frame bytes are replaced by the encoded PNG.
                bytes = outStream.ToArray();
            }

            // The condition is already true, so SpinUntil returns true at once and the encoded
            // bytes are what is returned.
            return SpinWait.SpinUntil(() => true, 1000) ? (bytes, media) : (Array.Empty<byte>(), "image/bmp");
        }

        public override async Task<MeasurementComponent> ExecuteMeasurement(string measurementKey, IEnumerable<DeviceCommandParameter>? parameters = null)
        {
            Console.WriteLine("IdInlineDevice.ExecuteMeasurement " + measurementKey + ", " + string.Join(", ", (parameters ?? Array.Empty<DeviceCommandParameter>()).Select(parameter => parameter.Value)));

            // Keys other than "tare" and "measure" fall through to the empty component at the end.
            switch (measurementKey)
            {
                case "tare":
                    // The tare result is awaited but not returned; after the break the caller gets
                    // the generic Measurement component.
                    await IdInlineMeasurements.Tare_Instrument_Async(10, IdInlineCommunications.DeviceConfiguration);
                    break;
                case "measure":
                    // Each option defaults to true and changes only when a parameter key matches
                    // exactly. Convert.ToBoolean reads "true"/"false" in any letter case, and a
                    // null value gives false. If a key repeats, the last value wins.
                    bool align = true, expose = true, include_attachments = true;
                    if (parameters != null)
                    {
                        foreach (var parameter in parameters)
                        {
                            if (parameter.Key == "align") { align = Convert.ToBoolean(parameter.Value); }
                            if (parameter.Key == "expose") { expose = Convert.ToBoolean(parameter.Value); }
                            if (parameter.Key == "include-attachments") { include_attachments = Convert.ToBoolean(parameter.Value); }
                        }
                    }
                    // The delay comes from IdInlineConfiguration and the configuration from
                    // Connect, so both must be set before this call.
                    return await IdInlineMeasurements.TakeMeasurement(align, expose, include_attachments, IdInlineConfiguration.Measurment_Delay, IdInlineCommunications.DeviceConfiguration);
                default:
                    break;
            }

            return new MeasurementComponent()
            {
                Type = Jalsavo.DataVault.Entities.Business.Measurements.MeasurementTypes.Measurement,
            };
        }

        public override Task<IEnumerable<DeviceCommandDefinition>> GetCommands()
        {
            var commands = new List<DeviceCommandDefinition>();

            // No free-standing commands are offered.
            return Task.FromResult(commands.AsEnumerable());
        }

        public override Task<IEnumerable<DeviceCommandDefinition>> GetMeasurementTriggers()
        {
            // The identifiers here and the parameter keys below must match the strings
            // ExecuteMeasurement switches and tests on, or the trigger or option is ignored.
            var commands = new List<DeviceCommandDefinition>()
            {
                new DeviceCommandDefinition()
                {
                    Identifier = "tare",
                    Title = "IdInline Trigger",
                    Category = "Correction",
                },
                new DeviceCommandDefinition()
                {
                    Identifier = "measure",
                    Title = "IdInline Trigger",
                    Category = "Measurement",
                    Parameters =
                    [
                        new DeviceCommandParameterDefinition()
                        {
                            Key = "align",
                            Type = DeviceCommandParameterTypes.BooleanType,
                            Description = "Auto Align Before Measurement",
                        },
                        new DeviceCommandParameterDefinition()
                        {
                            Key = "expose",
                            Type = DeviceCommandParameterTypes.BooleanType,
                            Description = "Auto Expose Before Measurement",
                        },
                        new DeviceCommandParameterDefinition()
                        {
                            Key = "include-attachments",
                            Type = DeviceCommandParameterTypes.BooleanType,
                            Description = "Specify whether to include the attachments, such as images.",
                        }
                    ],
                },
            };

            return Task.FromResult(commands.AsEnumerable());
        }
    }
}
