/*
 * Runs two measurement passes for an inline camera instrument, with shared static arrays on
 * IdInlineProcessing as the working store. Tare_Instrument_Async captures a series of images and
 * reduces them to per-ROI sharpness, transmission and waviness tare values, leaving them in those
 * static fields. TakeMeasurement later captures a single image into row 0 of the same fields. It
 * then averages haze, sharpness, clarity and waviness over the horizontal and/or vertical ROI
 * groups and packs averages and per-ROI vectors into a MeasurementComponent tree. Both methods
 * reassign the static arrays at the start, so they must not run at the same time.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Jalsavo.DataVault.Entities.Business.Measurements;
using static System.Math;

namespace Jalsavo.Sdk.Devices.Id.Business
{
    /// <summary>
    /// Holds no instance state: every intermediate result lives in static fields of
    /// IdInlineProcessing, which both methods overwrite.
    /// </summary>
    public class IdInlineMeasurements
    {
        /// <summary>
        /// HAZE through WAVINESS index the four-slot horizontal and vertical average arrays.
        /// TRANSMISSION (4) is valid only for the five-slot individualAverage array.
        /// </summary>
        public static int HAZE = 0;
        public static int SHARPNESS = 1;
        public static int CLARITY = 2;
        public static int WAVINESS = 3;
        public static int TRANSMISSION = 4;

        /// <summary>
        /// Reduces numberOfImages captures into tare data in a fixed order: capture every image
        /// first, then compute haze, then the averages for sharpness, transmission and waviness.
        /// numberOfImages should be at least 2; see the waviness offset below.
        /// </summary>
        public static async Task Tare_Instrument_Async(int numberOfImages, IdtxDevice currentDevice)
        {
            // Task.Run unwraps the async lambda, so awaiting it waits for the inner awaits and the
            // whole averaging. An exception inside faults the returned task.
            await Task.Run(async () =>
               {
                   // Per-image arrays get one row per capture and are filled later by index.
                   // ROI_Raw_Data, ROI_ESF_data and ROI_MTF_data instead get one row per ROI, not
                   // per image.
                   IdInlineProcessing.ROI_Sharpness_Data = new double[numberOfImages][][];
                   IdInlineProcessing.ROI_Sharpness_Percentages = new double[numberOfImages][];
                   IdInlineProcessing.ROI_Haze_Percentages = new double[numberOfImages][];
                   IdInlineProcessing.ROI_Raw_ID_Percentages = new double[numberOfImages][];
                   IdInlineProcessing.ROI_Transmittance_Measurment_Data = new int[numberOfImages][][];
                   IdInlineProcessing.ROI_Transmission_Temp_Data = new int[numberOfImages][][];
                   IdInlineProcessing.ROI_Waviness_Measurment_Data = new double[numberOfImages][];
                   IdInlineProcessing.ROI_Waviness_Temp_Data = new double[numberOfImages][][];
                   // The transmission tare total is reset to zero before any image is taken.
                   IdInlineProcessing.Transmission_Tare_Total_Average = 0;

                   IdInlineProcessing.ROI_Raw_Data = new int[IdInlineProcessing.Number_Of_ID_ROIs][];

                   IdInlineProcessing.ROI_ESF_data = new double[IdInlineProcessing.Number_Of_ID_ROIs][,];
                   IdInlineProcessing.ROI_MTF_data = new double[IdInlineProcessing.Number_Of_ID_ROIs][];

                   // Exposure, alignment and configuration all complete, in this order, before the
                   // first image is captured.
                   await IdInlineProcessing.RunAutoExposure();

                   await IdInlineProcessing.AlignInstrument(currentDevice);

                   IdInlineConfiguration.ApplyConfigurationSettings(currentDevice);

                   for (int Image_Counter = 0; Image_Counter < numberOfImages; Image_Counter++)
                   {
                       // Only the first tuple element, the raw image bytes, is used.
                       var Measurement_ImageData = (IdInlineCommunications.GetImageData()).Item1;
                       int[] Combined_Image_Data = IdInlineProcessing.Process_the_Image(Measurement_ImageData);

                       // Image_Counter is the row index these calls receive. The averaging loops
                       // below read rows 0 to numberOfImages-1 of the per-image arrays reset
                       // above.
                       IdInlineCalculations.Gather_ROI_Data(Combined_Image_Data, Image_Counter, currentDevice);
                       IdInlineCalculations.Gather_Transmission_Data(Combined_Image_Data, Image_Counter, currentDevice);

                       // tare: true is passed here, whereas TakeMeasurement passes false for its
                       // single image.
                       IdInlineCalculations.Calculate_Waviness(Image_Counter, tare: true, currentDevice);

                       // Copies the row references of this image's first Number_Of_Trans_ROIs
                       // transmittance ROIs into the temp array. The int arrays themselves are
                       // shared, not copied.
                       IdInlineProcessing.ROI_Transmission_Temp_Data[Image_Counter] = new int[IdInlineProcessing.Number_Of_Trans_ROIs][];
                       for (int ROI_Count = 0; ROI_Count < IdInlineProcessing.Number_Of_Trans_ROIs; ROI_Count++)
                       {
                           IdInlineProcessing.ROI_Transmission_Temp_Data[Image_Counter][ROI_Count] = IdInlineProcessing.ROI_Transmittance_Measurment_Data[Image_Counter][ROI_Count];
                       }
                   }

                   // Haze runs once, after all captures, on ROI_ESF_data. That array has one entry
                   // per ROI rather than one per image.
                   IdInlineCalculations.CalculateHaze(IdInlineProcessing.ROI_ESF_data, true, currentDevice);

                   // Data_Average is a single accumulator reused for every ROI and data point, so
                   // it is reset after each mean.
                   double Data_Average = 0;

                   //Average Sharpness Tare
                   IdInlineProcessing.ROI_Sharpness_Tare_Data = new double[IdInlineProcessing.Number_Of_ID_ROIs][];
                   // For each ROI, averages only the first Sample_Size / 2 sharpness points across
                   // all images. Example: values 10, 12 and 14 at one point over 3 images give a
                   // tare value of 12.
                   for (int ROI_Count = 0; ROI_Count < IdInlineProcessing.Number_Of_ID_ROIs; ROI_Count++)
                   {
                       IdInlineProcessing.ROI_Sharpness_Tare_Data[ROI_Count] = new double[IdInlineProcessing.Sample_Size / 2];
                       for (int Data_Counter = 0; Data_Counter < IdInlineProcessing.Sample_Size / 2; Data_Counter++)
                       {
                           for (int Image_Counter = 0; Image_Counter < numberOfImages; Image_Counter++)
                           {
                               Data_Average += IdInlineProcessing.ROI_Sharpness_Data[Image_Counter][ROI_Count][Data_Counter];
                           }

                           IdInlineProcessing.ROI_Sharpness_Tare_Data[ROI_Count][Data_Counter] = (Data_Average / numberOfImages);
                           Data_Average = 0;
                       }
                   }

                   //Calculate Transmission
                   IdInlineProcessing.ROI_Transmission_Tare_Data = new double[IdInlineProcessing.Number_Of_Trans_ROIs];
                   // Sums each image's mean count per transmission ROI. Dividing by the image
                   // count later turns this into a mean of per-image means.
                   for (int Image_Counter = 0; Image_Counter < numberOfImages; Image_Counter++)
                   {
                       for (int ROI_Count = 0; ROI_Count < IdInlineProcessing.Number_Of_Trans_ROIs; ROI_Count++)
                       {
                           try
                           {
                               IdInlineProcessing.ROI_Transmission_Tare_Data[ROI_Count] += IdInlineProcessing.ROI_Transmission_Temp_Data[Image_Counter][ROI_Count].Average();
                           }
                           catch
                           {
                               //Exceeded ROI Bounds
                           }
                       }
                   }
                   //Calculate Average Transmission
                   for (int ROI_Count = 0; ROI_Count < IdInlineProcessing.Number_Of_Trans_ROIs; ROI_Count++)
                   {
                       // Turns the summed means into a dark-corrected rate per integration time.
                       // Example: sums of 3000 over 3 images, Dark_Value 100 and
                       // Camera_Integration_Time "10" give (1000 - 100) / 10 = 90. double.Parse
                       // throws on a non-numeric string, and that exception faults the task.
                       IdInlineProcessing.ROI_Transmission_Tare_Data[ROI_Count] = ((IdInlineProcessing.ROI_Transmission_Tare_Data[ROI_Count] / numberOfImages) - currentDevice.Dark_Value) / double.Parse(IdInlineProcessing.Camera_Integration_Time);
                   }

                   //Calculate Average Waviness
                   double[] averageDataHolder = new double[IdInlineProcessing.Number_Of_ID_ROIs];

                   // The waviness offset and tare arrays get one slot per ID ROI and are replaced
                   // on every tare.
                   IdInlineProcessing.ROI_Waviness_Tare_Offset = new double[IdInlineProcessing.Number_Of_ID_ROIs];
                   IdInlineProcessing.ROI_Waviness_Tare_Data = new double[IdInlineProcessing.Number_Of_ID_ROIs][];

                   // A single pass builds both results: an element-wise sum of waviness data for
                   // the tare profile, and a sum of absolute changes in standard deviation between
                   // consecutive images for the offset.
                   for (int Image_Counter = 0; Image_Counter < numberOfImages; Image_Counter++)
                   {
                       for (int ROI_Count = 0; ROI_Count < IdInlineProcessing.Number_Of_ID_ROIs; ROI_Count++)
                       {
                           if (Image_Counter == 0)
                           {
                               // Each ROI's tare profile takes its length from the first image's
                               // waviness data. Later images are added index by index up to their
                               // own lengths.
                               IdInlineProcessing.ROI_Waviness_Tare_Data[ROI_Count] = new double[IdInlineProcessing.ROI_Waviness_Temp_Data[Image_Counter][ROI_Count].Length];
                           }
                           // The first image has no predecessor, so only images 1..n-1
                           // contribute a difference of standard deviations; that gives
                           // numberOfImages - 1 terms per ROI.
                           if (Image_Counter != 0)
                               averageDataHolder[ROI_Count] += Abs(IdInlineCalculations.StdDev(IdInlineProcessing.ROI_Waviness_Temp_Data[Image_Counter][ROI_Count]) - IdInlineCalculations.StdDev(IdInlineProcessing.ROI_Waviness_Temp_Data[Image_Counter - 1][ROI_Count]));
                           // Element-wise sum over images; it becomes a mean once divided by
                           // numberOfImages below.
                           for (int index = 0; index < IdInlineProcessing.ROI_Waviness_Temp_Data[Image_Counter][ROI_Count].Length; index++)
                           {
                               IdInlineProcessing.ROI_Waviness_Tare_Data[ROI_Count][index] += IdInlineProcessing.ROI_Waviness_Temp_Data[Image_Counter][ROI_Count][index];
                           }
                       }
                   }

                   for (int ROI_Count = 0; ROI_Count < IdInlineProcessing.Number_Of_ID_ROIs; ROI_Count++)
                   {
                       // Converts the summed waviness profile into its per-index mean over all
                       // images.
                       for (int index = 0; index < IdInlineProcessing.ROI_Waviness_Tare_Data[ROI_Count].Length; index++)
                       {
                           IdInlineProcessing.ROI_Waviness_Tare_Data[ROI_Count][index] /= numberOfImages;
                       }
                       // The offset is the mean of the numberOfImages - 1 differences, divided
                       // once per ROI. With numberOfImages of 1 the divisor is zero and the offset
                       // becomes NaN.
                       averageDataHolder[ROI_Count] /= numberOfImages - 1;
                       // Example: standard deviations of 1.0, 1.5 and 1.2 over three images give
                       // differences 0.5 and 0.3, so the offset is 0.8 / 2 = 0.4.
                       IdInlineProcessing.ROI_Waviness_Tare_Offset[ROI_Count] = averageDataHolder[ROI_Count];
                   }
               });
        }

        /// <summary>
        /// Takes one image and returns a tree of average and per-ROI results. align and expose
        /// choose whether alignment and auto exposure run first. attachments adds the cropped raw
        /// image as a PNG.
        /// </summary>
        public static async Task<MeasurementComponent> TakeMeasurement(bool align, bool expose, bool attachments, int delay, IdtxDevice device)
        {
            // The root component is created before the try block, so it is returned even when a
            // later step fails.
            var measurementResult = new MeasurementComponent()
            {
                Name = "IdInline Result",
                Type = MeasurementTypes.Tree,
                Components = new()
            };

            // Five slots indexed by the class constants. All start at zero, so a value stays 0
            // when its group is disabled.
            double[] individualAverage = new double[5] { 0, 0, 0, 0, 0 };
            double[] averagesHorizontal = new double[4] { 0, 0, 0, 0 };
            double[] averagesVertical = new double[4] { 0, 0, 0, 0 };
            double[] ROI_Sharpness_Value_Array = new double[IdInlineProcessing.Number_Of_ID_ROIs];
            double[] ROI_Clarity_Value_Array = new double[IdInlineProcessing.Number_Of_ID_ROIs];
            double[] ROI_Transmission_Value_Array = new double[IdInlineProcessing.Number_Of_Trans_ROIs];
            double[] ROI_Haze_Value_Array = new double[IdInlineProcessing.Number_Of_ID_ROIs];
            double[] ROI_Waviness_Value_Array = new double[IdInlineProcessing.Number_Of_ID_ROIs];

            // The ROI counters become the divisors for the horizontal and vertical means.
            // averagesLock guards them and both average arrays inside Parallel.For.
            int Horz_ROI_Counter = 0;
            int Vert_ROI_Counter = 0;
            object averagesLock = new object();

            // Each per-image array is reset to a single row, and every call below uses row 0. The
            // tare arrays are not reset here, so values from the last Tare_Instrument_Async stay
            // in place.
            IdInlineProcessing.ROI_Sharpness_Data = new double[1][][];
            IdInlineProcessing.ROI_Sharpness_Percentages = new double[1][];
            IdInlineProcessing.ROI_Transmittance_Percentages = new double[1][];
            IdInlineProcessing.ROI_Transmittance_Measurment_Data = new int[1][][];
            IdInlineProcessing.ROI_Haze_Percentages = new double[1][];
            IdInlineProcessing.ROI_Raw_ID_Percentages = new double[1][];
            IdInlineProcessing.ROI_Waviness_Measurment_Data = new double[1][];
            IdInlineProcessing.ROI_Raw_Data = new int[IdInlineProcessing.Number_Of_ID_ROIs][];

            IdInlineProcessing.ROI_ESF_data = new double[IdInlineProcessing.Number_Of_ID_ROIs][,];
            IdInlineProcessing.ROI_MTF_data = new double[IdInlineProcessing.Number_Of_ID_ROIs][];
            try
            {
                // Unlike the tare pass, exposure and alignment are optional here and chosen by the
                // caller.
                if (expose)
                {
                    await IdInlineProcessing.RunAutoExposure();
                }

                if (align)
                {
                    //NOTE: This will check the alignment before taking the measurement.
                    await IdInlineProcessing.AlignInstrument(device);
                }

                byte[] Filler_Image_Data;

                // Only the image bytes from the tuple are kept; this single image is the whole
                // measurement.
                Filler_Image_Data = (IdInlineCommunications.GetImageData()).Item1;

                int[] Combined_Image_Data = IdInlineProcessing.Process_the_Image(Filler_Image_Data);

                IdInlineCalculations.Gather_ROI_Data(Combined_Image_Data, 0, device);
                IdInlineCalculations.Gather_Transmission_Data(Combined_Image_Data, 0, device);
                // Percentages are computed only after ROI and transmission data have been gathered
                // for row 0.
                IdInlineCalculations.CalculateSharpnessAndHazePercentages(0, device);
                IdInlineCalculations.Calculate_Waviness(0, tare: false, device);
                IdInlineCalculations.Calculate_Transmission_Percentages(0, device);

                //Calculate Average
                Parallel.For(0, IdInlineProcessing.Number_Of_ID_ROIs, (Roi_Counter) =>
                {
                    // The third value in each ROI location row selects the group: 1 or 2 counts as
                    // horizontal, 3 or 4 as vertical. Any other value leaves the ROI out of both
                    // averages.
                    var location = device.ROI_Locations[Roi_Counter][2];

                    // The lock covers the whole body, so the additions run one at a time. Their
                    // order still varies between runs, so the floating-point sums can differ in
                    // the last bits.
                    lock (averagesLock)
                    {
                        if (location == 1 || location == 2)
                        {
                            // A failure while adding is swallowed, but the counter below still
                            // increments. A failed ROI therefore still counts in the divisor, even
                            // if some of its values were added before the failure.
                            try
                            {
                                averagesHorizontal[HAZE] += IdInlineProcessing.ROI_Haze_Percentages[0][Roi_Counter];
                                averagesHorizontal[SHARPNESS] += IdInlineProcessing.ROI_Sharpness_Percentages[0][Roi_Counter];
                                averagesHorizontal[CLARITY] += IdInlineCalculations.Convert_Sharpness_To_Clarity(IdInlineProcessing.ROI_Sharpness_Percentages[0][Roi_Counter]);
                                averagesHorizontal[WAVINESS] += IdInlineProcessing.ROI_Waviness_Measurment_Data[0][Roi_Counter];
                            }
                            catch { }
                            Horz_ROI_Counter++;
                        }
                        else if (location == 3 || location == 4)
                        {
                            try
                            {
                                averagesVertical[HAZE] += IdInlineProcessing.ROI_Haze_Percentages[0][Roi_Counter];
                                averagesVertical[SHARPNESS] += IdInlineProcessing.ROI_Sharpness_Percentages[0][Roi_Counter];
                                averagesVertical[CLARITY] += IdInlineCalculations.Convert_Sharpness_To_Clarity(IdInlineProcessing.ROI_Sharpness_Percentages[0][Roi_Counter]);
                                averagesVertical[WAVINESS] += IdInlineProcessing.ROI_Waviness_Measurment_Data[0][Roi_Counter];
                            }
                            catch { }
                            Vert_ROI_Counter++;
                        }
                    }
                });

                // Turns the group sums into means. If a group has no ROIs, its count is zero and
                // its averages become NaN; this matters only when that group is enabled below.
                for (int averageCounter = 0; averageCounter < 4; averageCounter++)
                {
                    averagesVertical[averageCounter] /= Vert_ROI_Counter;
                    averagesHorizontal[averageCounter] /= Horz_ROI_Counter;
                }

                Vert_ROI_Counter = 0;
                Horz_ROI_Counter = 0;

                // Transmission is not averaged over ROIs. It takes the element at index 6 of the
                // percentage row, whichever ROI groups are enabled.
                individualAverage[TRANSMISSION] += IdInlineProcessing.ROI_Transmittance_Percentages[0][6];

                // Each enabled group adds its four means into individualAverage. If neither group
                // is enabled, these four values stay 0.
                if (IdInlineConfiguration.Horizontal_ROIS_Enabled)
                {
                    individualAverage[HAZE] += averagesHorizontal[HAZE];
                    individualAverage[SHARPNESS] += averagesHorizontal[SHARPNESS];
                    individualAverage[CLARITY] += averagesHorizontal[CLARITY];
                    individualAverage[WAVINESS] += averagesHorizontal[WAVINESS];
                }

                if (IdInlineConfiguration.Vertical_ROIS_Enabled)
                {
                    individualAverage[HAZE] += averagesVertical[HAZE];
                    individualAverage[SHARPNESS] += averagesVertical[SHARPNESS];
                    individualAverage[CLARITY] += averagesVertical[CLARITY];
                    individualAverage[WAVINESS] += averagesVertical[WAVINESS];
                }

                // With both groups enabled, the result is the mean of the two group means.
                // Example: horizontal haze 2.0 and vertical haze 4.0 give 3.0, however many ROIs
                // each group has.
                if (IdInlineConfiguration.Horizontal_ROIS_Enabled && IdInlineConfiguration.Vertical_ROIS_Enabled == true)
                {
                    //If using both, find the average of both sets
                    individualAverage[HAZE] /= 2;
                    individualAverage[SHARPNESS] /= 2;
                    individualAverage[CLARITY] /= 2;
                    individualAverage[WAVINESS] /= 2;
                }

                // Only waviness is rounded, to one decimal place; for example, 1.26 becomes 1.3.
                individualAverage[WAVINESS] = Round(individualAverage[WAVINESS], 1);

                ROI_Sharpness_Value_Array = new double[IdInlineProcessing.Number_Of_ID_ROIs];
                ROI_Clarity_Value_Array = new double[IdInlineProcessing.Number_Of_ID_ROIs];
                ROI_Transmission_Value_Array = new double[IdInlineProcessing.Number_Of_ID_ROIs];
                ROI_Haze_Value_Array = new double[IdInlineProcessing.Number_Of_ID_ROIs];
                ROI_Waviness_Value_Array = new double[IdInlineProcessing.Number_Of_ID_ROIs];

                // These assignments replace the arrays allocated just above with the row-0 arrays
                // of IdInlineProcessing. The vector components therefore refer to those arrays
                // rather than to copies.
                ROI_Sharpness_Value_Array = IdInlineProcessing.ROI_Sharpness_Percentages[0];
                ROI_Transmission_Value_Array = IdInlineProcessing.ROI_Transmittance_Percentages[0];
                ROI_Haze_Value_Array = IdInlineProcessing.ROI_Haze_Percentages[0];
                ROI_Waviness_Value_Array = IdInlineProcessing.ROI_Waviness_Measurment_Data[0];
                // Clarity is the only vector built here, by converting each sharpness percentage.
                // It covers the first seven ROIs, so fewer than seven ROIs or sharpness entries
                // throws and ends in the catch below.
                for (int ResultCount = 0; ResultCount < 7; ResultCount++)
                {
                    ROI_Clarity_Value_Array[ResultCount] += IdInlineCalculations.Convert_Sharpness_To_Clarity(IdInlineProcessing.ROI_Sharpness_Percentages[0][ResultCount]);
                }

                if (attachments)
                {
                    // Crops the raw image buffer into a bitmap and encodes it as PNG into memory.
                    // The bytes become the image component, which is added before any result
                    // values.
                    var image = IdInlineProcessing.Create_A_Bitmap_Image_With_Crop(IdInlineProcessing.Raw_Image_Buffer);
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(image));

                    byte[] toSave;
                    using (var ms = new MemoryStream())
                    {
                        encoder.Save(ms);
                        toSave = ms.ToArray();
                    }

                    //add raw image 
                    measurementResult.Components.Add(new()
                    {
                        Name = "image.id",
                        Type = MeasurementTypes.Image,
                        Data = new FileBinaryData
                        {
                            BinaryData = toSave,
                            MimeType = "image/png",
                            FileIdentifier = "image"
                        }
                    });
                }

                // Results are added as average/vector pairs in the order haze, sharpness, clarity,
                // waviness, transmission.
                measurementResult.Components.Add(new()
                {
                    Name = "haze.id:avg",
                    Type = MeasurementTypes.Real,
                    Data = new SingleMeasurementData
                    { Value = individualAverage[HAZE] }
                });
                measurementResult.Components.Add(new()
                {
                    Name = "roi.rect.id.haze",
                    Type = MeasurementTypes.Vector,
                    Data = new SingleMeasurementData
                    { Value = ROI_Haze_Value_Array }
                });
                measurementResult.Components.Add(new()
                {
                    Name = "sharpness.id:avg",
                    Type = MeasurementTypes.Real,
                    Data = new SingleMeasurementData
                    { Value = individualAverage[SHARPNESS] }
                });
                measurementResult.Components.Add(new()
                {
                    Name = "roi.rect.id.sharpness",
                    Type = MeasurementTypes.Vector,
                    Data = new SingleMeasurementData
                    { Value = ROI_Sharpness_Value_Array }
                });
                measurementResult.Components.Add(new()
                {
                    Name = "clarity.id:avg",
                    Type = MeasurementTypes.Real,
                    Data = new SingleMeasurementData
                    { Value = individualAverage[CLARITY] }
                });
                measurementResult.Components.Add(new()
                {
                    Name = "roi.rect.id.clarity",
                    Type = MeasurementTypes.Vector,
                    Data = new SingleMeasurementData
                    { Value = ROI_Clarity_Value_Array }
                });
                measurementResult.Components.Add(new()
                {
                    Name = "waviness.id:avg",
                    Type = MeasurementTypes.Real,
                    Data = new SingleMeasurementData
                    { Value = individualAverage[WAVINESS] }
                });
                measurementResult.Components.Add(new()
                {
                    Name = "roi.rect.id.waviness",
                    Type = MeasurementTypes.Vector,
                    Data =
                        new SingleMeasurementData
                        { Value = ROI_Waviness_Value_Array }
                });
                measurementResult.Components.Add(new()
                {
                    Name = "transmission.id:avg",
                    Type = MeasurementTypes.Real,
                    Data = new SingleMeasurementData
                    { Value = individualAverage[TRANSMISSION] }
                });
                measurementResult.Components.Add(new()
                {
                    Name = "roi.rect.id.transmission",
                    Type = MeasurementTypes.Vector,
                    Data = new SingleMeasurementData
                    { Value = ROI_Transmission_Value_Array }
                });

                Filler_Image_Data = null;
                Combined_Image_Data = null;
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown. The returned tree keeps only the components added
                // before the failure, for example none if exposure or alignment failed.
                individualAverage = new double[5] { 0, 0, 0, 0, 0 };
                averagesHorizontal = new double[4] { 0, 0, 0, 0 };
                averagesVertical = new double[4] { 0, 0, 0, 0 };

                Vert_ROI_Counter = 0;
                Horz_ROI_Counter = 0;
            }
            return measurementResult;
        }
    }
}
