/*
 * Stands in for an inline device with no hardware behind it. Connect, Disconnect and commands only
 * log to the console and report success. Image requests return a freshly drawn BMP, and
 * measurements return a fixed tree of sample results. Command and trigger definitions are not
 * built here; they come from a temporary IdInlineDevice created with the same lifecycle, device
 * class and serial number, so the mock offers the same definitions. Nothing is kept between calls
 * apart from the lifecycle passed at construction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Jalsavo.DataVault.Entities.Business.Measurements;
using Jalsavo.Sdk.Devices.Business.Entities;
using Jalsavo.Sdk.Devices.Id.Business.IdInline;

namespace Jalsavo.Sdk.Devices.Id.Business.Mock
{
    public class IdInlineMockDevice(ILifecycle lifecycle) : ConnectedDevice
    {
        /// <summary>
        /// This field exists only to be handed to the IdInlineDevice instances created in
        /// GetCommands and GetMeasurementTriggers.
        /// </summary>
        private readonly ILifecycle lifecycle = lifecycle;

        /// <summary>
        /// Always completes successfully at once without contacting any device.
        /// </summary>
        public override Task<bool> Connect()
        {
            Console.WriteLine("IdInlineMockDevice.Connect()");
            return Task.FromResult(true);
        }

        /// <summary>
        /// Like Connect, this always succeeds at once, and the result does not depend on any
        /// earlier call.
        /// </summary>
        public override Task<bool> Disconnect()
        {
            Console.WriteLine("IdInlineMockDevice.Disconnect()");
            return Task.FromResult(true);
        }

        public override async Task ExecuteCommand(string commandKey, IEnumerable<DeviceCommandParameter>? parameters = null)
        {
            // Null parameters print as an empty list through the ?? fallback. Only the parameter
            // values are shown, not their names, so values 5 and on print as "Command key, 5, on".
            Console.WriteLine($"IdInlineMockDevice.Command {commandKey}, {string.Join(", ", parameters?.Select(parameter => parameter.Value) ?? [])}");

            // The command is not carried out; callers simply wait two seconds before the task
            // completes.
            await Task.Delay(2000);
        }

        /// <summary>
        /// sourceKey only decides the text that is drawn, and exposureTimeMilliseconds is not used.
        /// Every call yields a new image with random colours.
        /// </summary>
        public override Task<(byte[] imageData, string mediaType)> GetImage(string sourceKey, double? exposureTimeMilliseconds)
        {
            // At 1280 by 1024 pixels, the 256-pixel grid fits exactly five blocks across and four
            // down, 20 blocks in all.
            using var currentImage = new System.Drawing.Bitmap(1280, 1024);
            // A new Random on each call means block colours differ from one call to the next.
            var random = new Random();

            using (var graphics = System.Drawing.Graphics.FromImage(currentImage))
            {
                // Draw random colored grid of 256x256 blocks to make it look like a test image
                for (var x = 0; x < currentImage.Width; x += 256)
                {
                    for (var y = 0; y < currentImage.Height; y += 256)
                    {
                        // Next(256) gives 0 to 255 for each channel, and alpha is left fully
                        // opaque.
                        var color = System.Drawing.Color.FromArgb(random.Next(256), random.Next(256), random.Next(256));
                        using var brush = new System.Drawing.SolidBrush(color);

                        graphics.FillRectangle(brush, x, y, 256, 256);
                    }
                }

                // Draw "sourceKey" string to middle of image
                using var font = new System.Drawing.Font("Arial", 48);
                using var textBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White);

                var textSize = graphics.MeasureString(sourceKey, font);
                // Centres the text. For example, text measuring 300 by 70 starts at (490, 477).
                // Text wider than the image gets a negative x and is clipped on both sides.
                var textPoint = new System.Drawing.PointF((currentImage.Width - textSize.Width) / 2, (currentImage.Height - textSize.Height) / 2);

                graphics.DrawString(sourceKey, font, textBrush, textPoint);
            }

            using var ms = new System.IO.MemoryStream();
            // The bitmap is encoded as BMP while it is still alive. ToArray copies the stream's
            // bytes, so the returned array stays valid after the stream is disposed at method
            // exit.
            currentImage.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);

            // The media type is returned exactly as written, with a capitalised subtype.
            return Task.FromResult((ms.ToArray(), "image/Bmp"));
        }

        public override Task<MeasurementComponent> ExecuteMeasurement(string measurementKey, IEnumerable<DeviceCommandParameter>? parameters = null)
        {
            // A new tree is built on every call, and measurementKey and parameters have no effect
            // on it. The container holds one embedded image. It also holds five metrics: haze,
            // sharpness, clarity, waviness and transmission. Each metric has a scalar average
            // named with an :avg suffix and a four-value array under a roi.rect name. All five
            // arrays carry the same numbers.
            var currentMeasurement = new MeasurementComponent
            {
                Name = "Mock Measurement",
                Type = Jalsavo.DataVault.Entities.Business.Measurements.MeasurementTypes.Container,
                Components =
                [
                    new MeasurementComponent
                    {
                        // The image bytes come from an embedded Base64 literal labelled as PNG,
                        // and they are decoded again on every call.
                        Name = "image.id",
                        Type = Jalsavo.DataVault.Entities.Business.Measurements.MeasurementTypes.Image,
                        Data = new Jalsavo.DataVault.Entities.Business.Measurements.FileBinaryData
                        {
                            BinaryData = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAACAAAAAgCAYAAABzenr0AAAALElEQVRYw+3OMQEAAAgDoGn/zjOGDyRg2jaPNs8EBAQEBAQEBAQEBAQEBAQOTYgEPEjp2O4AAAAASUVORK5CYII="),
                            MimeType = "image/png",
                            FileIdentifier = "image"
                        }
                    },
                    new MeasurementComponent
                    {
                        Name = "haze.id:avg",
                        Type = Jalsavo.DataVault.Entities.Business.Measurements.MeasurementTypes.Decimal,
                        Data = new Jalsavo.DataVault.Entities.Business.Measurements.SingleMeasurementData
                        {
                            Value = 0.9
                        }
                    },
                    new MeasurementComponent
                    {
                        Name = "roi.rect.id.haze",
                        Type = Jalsavo.DataVault.Entities.Business.Measurements.MeasurementTypes.DecimalArray,
                        Data = new Jalsavo.DataVault.Entities.Business.Measurements.SingleMeasurementData
                        {
                            Value = new double[4] { 0.9, 0.92, 0.96, 0.97 }
                        }
                    },
                    new MeasurementComponent
                    {
                        Name = "sharpness.id:avg",
                        Type = Jalsavo.DataVault.Entities.Business.Measurements.MeasurementTypes.Decimal,
                        Data = new Jalsavo.DataVault.Entities.Business.Measurements.SingleMeasurementData
                        {
                            Value = 0.5
                        }
                    },
                    new MeasurementComponent
                    {
                        Name = "roi.rect.id.sharpness",
                        Type = Jalsavo.DataVault.Entities.Business.Measurements.MeasurementTypes.DecimalArray,
                        Data = new Jalsavo.DataVault.Entities.Business.Measurements.SingleMeasurementData
                        {
                            Value = new double[4] { 0.9, 0.92, 0.96, 0.97 }
                        }
                    },
                    new MeasurementComponent
                    {
                        Name = "clarity.id:avg",
                        Type = Jalsavo.DataVault.Entities.Business.Measurements.MeasurementTypes.Decimal,
                        Data = new Jalsavo.DataVault.Entities.Business.Measurements.SingleMeasurementData
                        {
                            Value = 0.2
                        }
                    },
                    new MeasurementComponent
                    {
                        Name = "roi.rect.id.clarity",
                        Type = Jalsavo.DataVault.Entities.Business.Measurements.MeasurementTypes.DecimalArray,
                        Data = new Jalsavo.DataVault.Entities.Business.Measurements.SingleMeasurementData
                        {
                            Value = new double[4] { 0.9, 0.92, 0.96, 0.97 }
                        }
                    },
                    new MeasurementComponent
                    {
                        Name = "waviness.id:avg",
                        Type = Jalsavo.DataVault.Entities.Business.Measurements.MeasurementTypes.Decimal,
                        Data = new Jalsavo.DataVault.Entities.Business.Measurements.SingleMeasurementData
                        {
                            Value = 42.0
                        }
                    },
                    new MeasurementComponent
                    {
                        Name = "roi.rect.id.waviness",
                        Type = Jalsavo.DataVault.Entities.Business.Measurements.MeasurementTypes.DecimalArray,
                        Data = new Jalsavo.DataVault.Entities.Business.Measurements.SingleMeasurementData
                        {
                            Value = new double[4] { 0.9, 0.92, 0.96, 0.97 }
                        }
                    },
                    new MeasurementComponent
                    {
                        Name = "transmission.id:avg",
                        Type = Jalsavo.DataVault.Entities.Business.Measurements.MeasurementTypes.Decimal,
                        Data = new Jalsavo.DataVault.Entities.Business.Measurements.SingleMeasurementData
                        {
                            Value = 0.4
                        }
                    },
                    new MeasurementComponent
                    {
                        Name = "roi.rect.id.transmission",
                        Type = Jalsavo.DataVault.Entities.Business.Measurements.MeasurementTypes.DecimalArray,
                        Data = new Jalsavo.DataVault.Entities.Business.Measurements.SingleMeasurementData
                        {
                            Value = new double[4] { 0.9, 0.92, 0.96, 0.97 }
                        }
                    },
                ]
            };

            // The task is already completed when returned; no asynchronous work happens.
            return Task.FromResult(currentMeasurement);
        }

        public override Task<IEnumerable<DeviceCommandDefinition>> GetCommands()
        {
            // This throwaway IdInlineDevice copies DeviceClass and SerialNumber so that its
            // definitions are built for this mock's identity. It is not connected anywhere in this
            // code.
            var device = new IdInlineDevice(lifecycle)
            {
                DeviceClass = DeviceClass,
                SerialNumber = SerialNumber
            };

            return device.GetCommands();
        }

        public override Task<IEnumerable<DeviceCommandDefinition>> GetMeasurementTriggers()
        {
            // Same delegation as GetCommands, so triggers stay in step with what IdInlineDevice
            // defines.
            var device = new IdInlineDevice(lifecycle)
            {
                DeviceClass = DeviceClass,
                SerialNumber = SerialNumber
            };

            return device.GetMeasurementTriggers();
        }
    }
}
