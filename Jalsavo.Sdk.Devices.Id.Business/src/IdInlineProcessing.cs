/*
 * Converts raw camera frames into 16-bit grayscale data, tunes the camera's integration time, and
 * locates a grid of lines in the image from which crop margins and regions of interest are
 * derived. Every member is static, so camera geometry, bit depth, the current integration time,
 * ROI sizes and the image buffers are shared by all callers, and whatever one routine changes is
 * what the next one reads. Frames arrive as bytes from IdInlineCommunications.GetImageData and are
 * unpacked by Process_the_Image into one int per pixel. RunAutoExposure averages the brightest
 * pixels of successive frames, while AlignInstrument reverses the array and passes it to
 * Edge_Detection, then turns the returned line positions into values stored on the device object.
 * For display, Create_A_Bitmap_Image_With_Crop scales, reverses and crops a frame through
 * Convert_To_16BitPerPixel_With_Crop into a frozen Gray16 bitmap.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System;
using System.Threading.Tasks;

namespace Jalsavo.Sdk.Devices.Id.Business
{
    /// <summary>
    /// Every field is static, so there is one camera configuration, one set of tare and measurement
    /// arrays and one set of image buffers for the whole process, and a change made by one method,
    /// such as a new integration time or new ROI offsets, is seen by every later call.
    /// </summary>
    public class IdInlineProcessing
    {
        /// <summary>
        /// When false, Create_A_Bitmap_Image_With_Crop skips the conversion and returns null.
        /// </summary>
        public static bool Images_Enabled = true;
        public static bool Highlight_Edges = false;
        /// <summary>
        /// Enables the run-length filter in Edge_Detection that clears weak or short gradients;
        /// AlignInstrument sets it to true before detecting edges, and it stays true afterwards.
        /// </summary>
        public static bool Highlight_Edges_Filter = true;

        public static bool Live_View_Active = false;
        /// <summary>
        /// While this is false, AlignInstrument captures nothing and returns 0.
        /// </summary>
        public static bool Allignment_Auto = true;

        /// <summary>
        /// Kept as the text of a whole number, because RunAutoExposure reads it back with
        /// double.Parse and int.Parse and stores rounded results here as text.
        /// </summary>
        public static string Camera_Integration_Time = "189";
        /// <summary>
        /// Selects the bit shift in both 16-bit conversions (10, 12 or 16) and the thresholds and
        /// targets in RunAutoExposure; for any other value the conversions return buffers that are
        /// all zero.
        /// </summary>
        public static int CameraBitsPerPixel = 10;
        public static int CameraBytesPerPixel = 2;
        public static int CameraWidth = 1280;
        public static int CameraHeight = 1024;
        /// <summary>
        /// Static initialisers run once, in textual order, so this product is taken from the
        /// default 1280 and 1024; assigning new dimensions later does not update it, and the crop
        /// conversion and Edge_Detection's Pixel_Spread both read it.
        /// </summary>
        public static int CameraPixelCount = CameraWidth * CameraHeight;
        public static int DPI = 92;
        /// <summary>
        /// AlignInstrument writes ID ROI slots 0 to 6 and transmission slots 0 to 5 by fixed index,
        /// so these counts must be at least 7 and 6, or those writes throw and the method returns
        /// 1.
        /// </summary>
        public static int Number_Of_ID_ROIs = 7;
        public static int Number_Of_Trans_ROIs = 7;
        public static int SquareSize = 4;
        public static int Sample_Size = 512;
        public static int ROI_Height_Modifier = 2;
        public static int ROI_Height = 150;
        /// <summary>
        /// Computed once from Sample_Size when the type initialises (512 + 20 = 532); changing
        /// Sample_Size later leaves it at 532.
        /// </summary>
        public static int ROI_Width = Sample_Size + 20;
        /// <summary>
        /// AlignInstrument overwrites this and ROI_Height from the measured pixel scale, so the
        /// values given here only hold until the first successful alignment.
        /// </summary>
        public static int Trans_ROI_Size = 250;
        public static int Trans_ROI_Size_Mod = 50;
        /// <summary>
        /// AlignInstrument recomputes the four offsets as margins around the detected rectangle.
        /// Each takes its Max_ counterpart below, unless the rectangle lies closer than that to the
        /// frame edge, in which case it takes the room actually available.
        /// </summary>
        public static int Top_Offset = 137;
        public static int Bottom_Offset = 170;
        public static int Left_Offset = 22;
        public static int Right_Offset = 22;
        public static int Max_Top_Offset = 207;
        public static int Max_Bottom_Offset = 250;
        public static int Max_Left_Offset = 36;
        public static int Max_Right_Offset = 36;
        public static int[][] ROI_Raw_Data;
        public static double[] ROI_Haze_Tare_data;
        public static double[][] ROI_Sharpness_Tare_Data;
        public static double[] ROI_Transmission_Tare_Data;
        public static double Transmission_Tare_Total_Average = 0;
        public static double[][] ROI_Waviness_Tare_Data;
        public static double[] ROI_Waviness_Tare_Offset;
        public static double[][,] ROI_ESF_data;
        public static double[][] ROI_MTF_data;
        public static double[][] ROI_PosMax_data;
        public static double[][] ROI_Raw_ID_Percentages;
        public static double[][] ROI_Haze_Percentages;
        public static double[][] ROI_Transmittance_Percentages;
        public static int[][][] ROI_Transmittance_Measurment_Data;
        public static double[][][] ROI_Sharpness_Data;
        public static double[][] ROI_Sharpness_Percentages;
        public static double[][] ROI_Waviness_Measurment_Data;
        public static int[][][] ROI_Transmission_Temp_Data;
        public static double[][][] ROI_Sharpness_Temp_Data;
        public static double[][][] ROI_Waviness_Temp_Data;

        public static byte[] Raw_Image_Buffer;
        public static byte[] Measurment_Image_Buffer;
        public static byte[] Live_View_Image_Buffer;
        /// <summary>
        /// RunAutoExposure and AlignInstrument overwrite this with every frame they fetch, so it
        /// holds the most recent one.
        /// </summary>
        public static byte[] General_Image_Buffer;

        /// <summary>
        /// Crop margins in pixels: indices 0 and 1 reduce the bitmap height and 2 and 3 reduce its
        /// width in Create_A_Bitmap_Image_With_Crop, the same layout AlignInstrument writes into a
        /// device's Image_Crop_Data.
        /// </summary>
        public static int[] Image_Crop_Offsets = new int[4];

        /// <summary>
        /// Unpacks a frame into one int per pixel: element index is read from bytes 2*index and
        /// 2*index+1 as a signed 16-bit value in the machine's byte order, with no scaling. Each
        /// parallel iteration writes only its own slot of the output array.
        /// </summary>
        public static int[] Process_the_Image(byte[] Input)
        {
            // Integer halving: a 5-byte input gives 2 values, and its last byte is ignored.
            int buffersize = Input.Count() / 2;
            int[] Output_Values = new int[buffersize];
            Parallel.For(0, buffersize, (index) =>
            {
                Output_Values[index] = BitConverter.ToInt16(Input, index * 2);
            });
            return Output_Values;
        }

        /// <summary>
        /// Converts packed two-byte pixels to Gray16 while reversing their order. The loop walks
        /// pairs from the end of the input and writes them from the start of the output, so the
        /// last pixel comes first, which turns a row-major frame by 180 degrees. The output has the
        /// input's length, and it stays all zero for a bit depth other than 10, 12 or 16.
        /// </summary>
        public static byte[] Convert_To_16BitPerPixel(byte[] buffer)
        {
            int i;
            int indexcount = 0;
            byte[] Final_Buffer = new byte[buffer.Length];
            if (CameraBitsPerPixel == 10)
            {
                // i points at the high byte of each pair, starting from the last index; with an
                // even length the final pass is i = 1, which handles bytes 0 and 1, so every pair
                // is converted.
                for (i = Final_Buffer.Length - 1; i > 0; i -= 2)
                {
                    // Shifting a 10-bit value left by 6 spreads it over the 16-bit range, split
                    // across bytes. The low output byte gets the input low byte's bottom two bits
                    // in its top, and the high output byte joins the two high input bits with the
                    // low byte's top six. Example: 1023 stored as 0xFF, 0x03 becomes 0xC0, 0xFF,
                    // that is 0xFFC0 = 65472.
                    Final_Buffer[indexcount] = (byte)(buffer[i - 1] << 6);
                    Final_Buffer[indexcount + 1] = (byte)((buffer[i] << 6) | (byte)(buffer[i - 1] >> 2));
                    indexcount += 2;
                }
            }
            else if (CameraBitsPerPixel == 12)
            {
                for (i = Final_Buffer.Length - 1; i > 0; i -= 2)
                {
                    // The same scheme with a shift of 4 for 12-bit values: 4095 stored as 0xFF,
                    // 0x0F becomes 0xF0, 0xFF, that is 0xFFF0 = 65520.
                    Final_Buffer[indexcount] = (byte)(buffer[i - 1] << 4);
                    Final_Buffer[indexcount + 1] = (byte)((buffer[i] << 4) | (byte)(buffer[i - 1] >> 4));
                    indexcount += 2;
                }
            }
            else if (CameraBitsPerPixel == 16)
            {
                for (i = Final_Buffer.Length - 1; i > 0; i -= 2)
                {
                    // 16-bit samples need no scaling, so each pair is copied unchanged into its
                    // reversed position.
                    Final_Buffer[indexcount] = buffer[i - 1];
                    Final_Buffer[indexcount + 1] = buffer[i];
                    indexcount += 2;
                }
            }
            return Final_Buffer;
        }

        /// <summary>
        /// Uses the same reversal and scaling as Convert_To_16BitPerPixel but drops border pixels
        /// given by Image_Crop_Offsets. Input bytes are read at the same indices as the output
        /// length, so only the frame minus Image_Crop_Offsets[0] rows is visited. Kept pixels are
        /// packed from the start of the output, and any bytes past them stay zero.
        /// </summary>
        public static byte[] Convert_To_16BitPerPixel_With_Crop(byte[] buffer)
        {
            int i;
            int indexcount = 0;
            int x_index = 0;
            // Example with offsets {10, 20, 5, 7} on 1280 x 1024: (1310720 - 12800) * 2 = 2595840
            // bytes. That covers the 2536-byte stride times 994 rows that the bitmap reads.
            byte[] Final_Buffer = new byte[(CameraPixelCount - (CameraWidth * Image_Crop_Offsets[0])) * 2];
            if (CameraBitsPerPixel == 10)
            {
                // The walk stops once i reaches CameraWidth * Image_Crop_Offsets[1]; with that
                // offset at zero it runs down to i = 1, like the uncropped conversion.
                for (i = Final_Buffer.Length - 1; i > (CameraWidth * Image_Crop_Offsets[1]); i -= 2)
                {
                    // x_index is the position along the row in walking order, so 0 is the last
                    // pixel of an input row. Positions in the first Image_Crop_Offsets[2] or last
                    // Image_Crop_Offsets[3] places are skipped: with 5 and 7, positions 5 to 1272
                    // are kept, 1268 pixels per row, which matches the bitmap width.
                    if (x_index >= Image_Crop_Offsets[2] && x_index < (CameraWidth - Image_Crop_Offsets[3]))
                    {
                        Final_Buffer[indexcount] = (byte)(buffer[i - 1] << 6);
                        Final_Buffer[indexcount + 1] = (byte)((buffer[i] << 6) | (byte)(buffer[i - 1] >> 2));
                        indexcount += 2;
                    }
                    // Wrapping after CameraWidth - 1 keeps x_index aligned with rows, because the
                    // output length is a whole number of rows, so the walk starts on the last
                    // pixel of a row.
                    if (x_index == CameraWidth - 1)
                    {
                        x_index = 0;
                    }
                    else
                    {
                        x_index = x_index + 1;
                    }
                }
            }
            else if (CameraBitsPerPixel == 12)
            {
                // The 12-bit and 16-bit branches repeat the same walk, column test and row wrap,
                // and differ only in the byte conversion, which matches the uncropped method.
                for (i = Final_Buffer.Length - 1; i > (CameraWidth * Image_Crop_Offsets[1]); i -= 2)
                {
                    if (x_index >= Image_Crop_Offsets[2] && x_index < (CameraWidth - Image_Crop_Offsets[3]))
                    {
                        Final_Buffer[indexcount] = (byte)(buffer[i - 1] << 4);
                        Final_Buffer[indexcount + 1] = (byte)((buffer[i] << 4) | (byte)(buffer[i - 1] >> 4));
                        indexcount += 2;
                    }
                    if (x_index == CameraWidth - 1)
                    {
                        x_index = 0;
                    }
                    else
                    {
                        x_index = x_index + 1;
                    }
                }
            }
            else if (CameraBitsPerPixel == 16)
            {
                for (i = Final_Buffer.Length - 1; i > (CameraWidth * Image_Crop_Offsets[1]); i -= 2)
                {
                    if (x_index >= Image_Crop_Offsets[2] && x_index < (CameraWidth - Image_Crop_Offsets[3]))
                    {
                        Final_Buffer[indexcount] = buffer[i - 1];
                        Final_Buffer[indexcount + 1] = buffer[i];
                        indexcount += 2;
                    }
                    if (x_index == CameraWidth - 1)
                    {
                        x_index = 0;
                    }
                    else
                    {
                        x_index = x_index + 1;
                    }
                }
            }
            return Final_Buffer;
        }

        /// <summary>
        /// Builds a Gray16 bitmap from a raw frame, scaled to 16 bits, turned by the reversal in
        /// the conversion and cropped by Image_Crop_Offsets; returns null when Images_Enabled is
        /// false.
        /// </summary>
        public static BitmapSource Create_A_Bitmap_Image_With_Crop(byte[] buffer)
        {
            if (Images_Enabled)
            {
                byte[] Final_Buffer = Convert_To_16BitPerPixel_With_Crop(buffer);
                // Width and height subtract the column and row offsets, and the stride is two
                // bytes per pixel of the cropped width; with offsets {10, 20, 5, 7} that is 1268 x
                // 994 with a stride of 2536.
                var Live_View_Image = BitmapSource.Create(CameraWidth - (Image_Crop_Offsets[2] + Image_Crop_Offsets[3]), CameraHeight - (Image_Crop_Offsets[0] + Image_Crop_Offsets[1]), DPI, DPI, PixelFormats.Gray16, null, Final_Buffer, (CameraWidth - (Image_Crop_Offsets[2] + Image_Crop_Offsets[3])) * 2);
                // Freezing makes the bitmap read-only, which WPF requires before another thread
                // can use it.
                Live_View_Image.Freeze();
                return Live_View_Image;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Auto-exposure in two phases. Phase one starts from a fixed integration time and divides
        /// it by ten whenever the brightest pixels look saturated, until readings settle. Phase two
        /// rescales the time in proportion, to bring the mean of the brightest 10000 pixels to 700
        /// for 10-bit or 3700 for 12-bit. Returns 0 when done and 1 if anything throws, such as a
        /// frame under 10000 pixels, a parse failure or a camera error. With no await, it runs
        /// synchronously to the end before its task completes.
        /// </summary>
        public static async Task<int> RunAutoExposure()
        {
            try
            {
                // Bounds on the time: a minimum of 1 for 10-bit, and 36 to 1179594 for 12-bit. For
                // any other depth the stored time is kept, the minimum is 36 and the maximum stays
                // 0; phase one still applies its divide-by-ten rule, but phase two never changes
                // the time.
                int Camera_Minimum = 36;
                int Camera_Maximum = 0;
                if (IdInlineProcessing.CameraBitsPerPixel == 10)
                {
                    IdInlineProcessing.Camera_Integration_Time = "60";
                    Camera_Minimum = 1;
                }
                else if (IdInlineProcessing.CameraBitsPerPixel == 12)
                {
                    IdInlineProcessing.Camera_Integration_Time = "10000";
                    Camera_Minimum = 36;
                    Camera_Maximum = 1179594;
                }
                IdInlineCommunications.Set_Integration_Time(Camera_Integration_Time);
                int White_Value = 0;
                // Starting the previous reading far above any possible value forces at least one
                // pass of the loop.
                int Previouse_White_Value = 1000000;
                int Tolerance = 20;
                int Images_Compared = 0;
                // Images_Compared counts the frames still needed before the loop may stop: 10-bit
                // uses 4 frames and a tolerance of 5, other depths 1 frame and 20.
                int Images_Compared_Max = 1;
                if (IdInlineProcessing.CameraBitsPerPixel == 10)
                {
                    Images_Compared_Max = 4;
                    Tolerance = 5;
                }
                Images_Compared = Images_Compared_Max;
                // The loop ends only when two successive readings differ by no more than Tolerance
                // and the countdown has reached zero. With 4 and no cut, the fourth frame brings
                // it to zero. A cut resets it to 4, and the decrement at the end of the pass
                // leaves 3, so three more frames follow the cut.
                while (White_Value < Previouse_White_Value - Tolerance || White_Value > Previouse_White_Value + Tolerance || Images_Compared > 0)
                {
                    IdInlineProcessing.General_Image_Buffer = IdInlineCommunications.GetImageData().Item1;
                    int[] Image_Data = IdInlineProcessing.Process_the_Image(IdInlineProcessing.General_Image_Buffer);
                    Previouse_White_Value = White_Value;

                    // Sorting ascending and then reversing puts the brightest pixels first, so the
                    // sum covers the 10000 largest values. The integer division truncates the
                    // mean: a sum of 7005000 gives 700.
                    Array.Sort(Image_Data);
                    Array.Reverse(Image_Data);
                    White_Value = 0;
                    for (int Index = 0; Index < 10000; Index++)
                    {
                        White_Value += Image_Data[Index];
                    }
                    White_Value /= 10000;
                    Console.WriteLine(White_Value.ToString());

                    if (IdInlineProcessing.CameraBitsPerPixel == 10)
                    {
                        // At 800 or above the 10-bit image is treated as near saturation, where a
                        // proportional step would be unreliable. The time is therefore cut
                        // tenfold, clamped at Camera_Minimum, and the settle count restarts. Once
                        // the time sits at Camera_Minimum no further cut is tried, so an image
                        // still saturated there lets the loop settle.
                        if (White_Value >= 800 && IdInlineProcessing.Camera_Integration_Time != Camera_Minimum.ToString())
                        {
                            // Math.Round without a mode rounds halves to even. From "60" the cuts
                            // give 6, then 0.6 rounds to 1, which equals Camera_Minimum, so no
                            // further cut is tried.
                            IdInlineProcessing.Camera_Integration_Time = Math.Round(double.Parse(IdInlineProcessing.Camera_Integration_Time) / 10).ToString();
                            if (int.Parse(IdInlineProcessing.Camera_Integration_Time) <= Camera_Minimum)
                            {
                                IdInlineProcessing.Camera_Integration_Time = Camera_Minimum.ToString();
                            }
                            IdInlineCommunications.Set_Integration_Time(IdInlineProcessing.Camera_Integration_Time);
                            Images_Compared = Images_Compared_Max;
                        }
                    }
                    else
                    {
                        // For 12-bit and any other depth, 4000 or above triggers the same tenfold
                        // cut with the clamp. Unlike the 10-bit branch it does not check whether
                        // the time already sits at Camera_Minimum, so each such frame restarts the
                        // count even at the minimum. Example: 10000 becomes 1000, then 100, then
                        // 10, which is clamped to 36.
                        if (White_Value >= 4000)
                        {
                            IdInlineProcessing.Camera_Integration_Time = Math.Round(double.Parse(IdInlineProcessing.Camera_Integration_Time) / 10).ToString();
                            if (int.Parse(IdInlineProcessing.Camera_Integration_Time) <= Camera_Minimum)
                            {
                                IdInlineProcessing.Camera_Integration_Time = Camera_Minimum.ToString();
                            }
                            IdInlineCommunications.Set_Integration_Time(IdInlineProcessing.Camera_Integration_Time);
                            Images_Compared = Images_Compared_Max;
                        }
                    }
                    Images_Compared -= 1;
                }
                // The settled time is scaled once by target over reading, treating brightness as
                // proportional to integration time. 10-bit: a reading of 350 at time 60 gives 700
                // / 350 * 60 = 120. 12-bit: a reading of 1850 at 1000 gives 2000, clamped to
                // 1179594 if larger.
                double Current_Integration_Time = Int32.Parse(IdInlineProcessing.Camera_Integration_Time);
                if (IdInlineProcessing.CameraBitsPerPixel == 10)
                {
                    Current_Integration_Time = Math.Round((700.0 / White_Value) * Current_Integration_Time, 0, MidpointRounding.AwayFromZero);
                }
                else if (IdInlineProcessing.CameraBitsPerPixel == 12)
                {
                    Current_Integration_Time = Math.Round((3700.0 / White_Value) * Current_Integration_Time, 0, MidpointRounding.AwayFromZero);
                    if (Current_Integration_Time > Camera_Maximum)
                    {
                        Current_Integration_Time = Camera_Maximum;
                    }
                }
                IdInlineCommunications.Set_Integration_Time(((int)Current_Integration_Time).ToString());
                // Phase two starts a fresh countdown, while White_Value and Previouse_White_Value
                // still hold the last two readings from phase one, so its first stability test
                // compares those two.
                Images_Compared = Images_Compared_Max;
                while (White_Value < Previouse_White_Value - Tolerance || White_Value > Previouse_White_Value + Tolerance || Images_Compared > 0)
                {
                    IdInlineProcessing.General_Image_Buffer = IdInlineCommunications.GetImageData().Item1;
                    int[] Image_Data = IdInlineProcessing.Process_the_Image(IdInlineProcessing.General_Image_Buffer);
                    Previouse_White_Value = White_Value;

                    Array.Sort(Image_Data);
                    Array.Reverse(Image_Data);
                    White_Value = 0;
                    for (int Index = 0; Index < 10000; Index++)
                    {
                        White_Value += Image_Data[Index];
                    }
                    White_Value /= 10000;
                    Console.WriteLine(White_Value.ToString());

                    if (IdInlineProcessing.CameraBitsPerPixel == 10)
                    {
                        // A reading from 695 to 705 counts as on target and leaves the time alone;
                        // otherwise the time is rescaled by 700 over the reading from its current
                        // value. Example: 650 at 120 gives 129.23, which rounds to 129.
                        if (White_Value < 700 - Tolerance || White_Value > 700 + Tolerance)
                        {
                            // The settle count restarts only when the whole microseconds set on the
                            // camera change. A time that no longer moves (it rounds to itself, or
                            // stays at the largest int for an image too dark to reach the target)
                            // lets the loop settle.
                            double Previouse_Integration_Time = Current_Integration_Time;
                            Current_Integration_Time = Math.Round((700.0 / White_Value) * Current_Integration_Time, 0, MidpointRounding.AwayFromZero);
                            IdInlineCommunications.Set_Integration_Time(((int)Current_Integration_Time).ToString());
                            if ((int)Current_Integration_Time != (int)Previouse_Integration_Time) Images_Compared = Images_Compared_Max;
                        }
                    }
                    else if (IdInlineProcessing.CameraBitsPerPixel == 12)
                    {
                        // Outside 3680 to 3720 the time is rescaled by 3700 over the reading and
                        // clamped at Camera_Maximum; once it sits there no further change is made,
                        // so a frame still too dark lets the loop settle. Example: 3000 at 1000
                        // gives 1233.33, which rounds to 1233.
                        if ((White_Value < 3700 - Tolerance || White_Value > 3700 + Tolerance) && Current_Integration_Time != Camera_Maximum)
                        {
                            Current_Integration_Time = Math.Round((3700.0 / White_Value) * Current_Integration_Time, 0, MidpointRounding.AwayFromZero);
                            if (Current_Integration_Time > Camera_Maximum)
                            {
                                Current_Integration_Time = Camera_Maximum;
                            }
                            IdInlineCommunications.Set_Integration_Time(((int)Current_Integration_Time).ToString());
                            Images_Compared = Images_Compared_Max;
                        }
                    }
                    Images_Compared -= 1;
                }
                return 0;
            }
            catch (Exception Ex)
            {
                return 1;
            }
        }
        /// <summary>
        /// Captures one frame, finds the grid of lines with Edge_Detection, and derives from it the
        /// pixel scale, crop margins and ROI rectangles stored on the given device. It also sets
        /// the static Trans_ROI_Size, ROI_Height and the four offsets. Returns 0 on success or when
        /// Allignment_Auto is false, and 1 when detection fails, the scale is too small or anything
        /// throws; device arrays allocated before such a failure keep whatever was written.
        /// </summary>
        public static async Task<int> AlignInstrument(IdtxDevice Current_Selected_Device)
        {
            //ROI Locations set for inspecting edge detection images          
            //H1_ID,(Horizonal) 0, H2_ID,(Horizonal) 1, H3_ID,(Horizonal) 2, H4_ID,(Horizonal) 3,V1_ID,(Verticle) 4, V2_ID,(Verticle) 5, V3_ID,(Verticle) 6,
            try
            {
                if (Allignment_Auto)
                {
                    // The filter is forced on because without it no gradient is cleared, and every
                    // nonzero gradient in the frame becomes an edge point.
                    if (Highlight_Edges_Filter == false)
                    {
                        Highlight_Edges_Filter = true;
                    }
                    General_Image_Buffer = IdInlineCommunications.GetImageData().Item1;
                    // The pixel array is reversed before detection, matching the 180-degree turn
                    // in the displayed images, so every Result coordinate is in the turned frame,
                    // on the interior grid that starts at pixel (1, 1).
                    Edge_Detection_Result Result = Edge_Detection(Process_the_Image(General_Image_Buffer).Reverse().ToArray());
                    if (Result.Success)
                    {
                        // Arrays are allocated only when missing; existing ones are reused and
                        // their entries overwritten below.
                        if (Current_Selected_Device.Measurement_Area_Size_Data == null)
                        {
                            Current_Selected_Device.Measurement_Area_Size_Data = new double[4];
                        }
                        if (Current_Selected_Device.Image_Crop_Data == null)
                        {
                            Current_Selected_Device.Image_Crop_Data = new int[4];
                        }
                        // The scale is the distance between the outermost vertical lines divided
                        // by 12: lines at 100 and 580 give 40. A scale under Trans_ROI_Size_Mod /
                        // 4, which is 12 after integer division, returns 1 before any static field
                        // changes.
                        double Pixels_Per_mm = (Result.ROI_T_Top_Right.X - Result.ROI_T_Top_Left.X) / 12;
                        if(Pixels_Per_mm< Trans_ROI_Size_Mod/4)
                        {
                            return 1;
                        }
                        // With a scale of 40, Trans_ROI_Size = 160 - 50 = 110 and ROI_Height = 2 *
                        // 40 = 80; the int casts truncate fractional scales.
                        IdInlineProcessing.Trans_ROI_Size = (int)(4 * Pixels_Per_mm) - Trans_ROI_Size_Mod;
                        IdInlineProcessing.ROI_Height = (int)(ROI_Height_Modifier * Pixels_Per_mm);
                        double XCoord = Result.ROI_T_Top_Left.X;
                        double YCoord = Result.ROI_T_Top_Left.Y;
                        // The +1 makes height and width inclusive pixel counts: edges at 100 and
                        // 580 give a width of 481.
                        double Rct_Height = Result.ROI_T_Bottom_Left.Y - Result.ROI_T_Top_Left.Y + 1;
                        double Rct_Width = Result.ROI_T_Top_Right.X - Result.ROI_T_Top_Left.X + 1;
                        // Each margin keeps its maximum unless the rectangle lies nearer the frame
                        // edge, in which case it becomes the available room. A top edge at row 150
                        // gives Top_Offset = 207 + (150 - 207) = 150; a bottom edge at 900 gives
                        // Bottom_Offset = 250 + (1024 - 900 - 250) = 124.
                        if ((Result.ROI_T_Top_Left.Y - Max_Top_Offset) < 0)
                        {
                            IdInlineProcessing.Top_Offset = Max_Top_Offset + ((int)Result.ROI_T_Top_Left.Y - Max_Top_Offset);
                        }
                        else
                        {
                            IdInlineProcessing.Top_Offset = Max_Top_Offset;
                        }
                        if ((Result.ROI_T_Bottom_Left.Y + Max_Bottom_Offset) > CameraHeight)
                        {
                            IdInlineProcessing.Bottom_Offset = Max_Bottom_Offset + (CameraHeight - (int)Result.ROI_T_Bottom_Left.Y - Max_Bottom_Offset);
                        }
                        else
                        {
                            IdInlineProcessing.Bottom_Offset = Max_Bottom_Offset;
                        }
                        if (Result.ROI_T_Top_Left.X - Max_Left_Offset < 0)
                        {
                            IdInlineProcessing.Left_Offset = Max_Left_Offset + ((int)Result.ROI_T_Top_Left.X - Max_Left_Offset);
                        }
                        else
                        {
                            IdInlineProcessing.Left_Offset = Max_Left_Offset;
                        }
                        if ((Result.ROI_T_Top_Right.X + Max_Right_Offset) > CameraWidth)
                        {
                            IdInlineProcessing.Right_Offset = Max_Right_Offset + (CameraWidth - (int)Result.ROI_T_Top_Right.X - Max_Right_Offset);
                        }
                        else
                        {
                            IdInlineProcessing.Right_Offset = Max_Right_Offset;
                        }
                        // Each crop is the space outside the rectangle plus its margin. Continuing
                        // the example: the top crop is 150 - 150 = 0, and the bottom crop is 1024
                        // - (150 + 124 + 751) = -1, because the inclusive height adds a row; the
                        // loop below raises that to 0. Fractional coordinates round half away from
                        // zero.
                        Current_Selected_Device.Image_Crop_Data[0] = (int)Math.Round(YCoord - Top_Offset, 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.Image_Crop_Data[1] = (int)Math.Round(CameraHeight - (YCoord + Bottom_Offset + Rct_Height), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.Image_Crop_Data[2] = (int)Math.Round(XCoord - Left_Offset, 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.Image_Crop_Data[3] = (int)Math.Round(CameraWidth - (XCoord + Right_Offset + Rct_Width), 0, MidpointRounding.AwayFromZero);
                        for (int DataIndex = 0; DataIndex < Current_Selected_Device.Image_Crop_Data.Length; DataIndex++)
                        {
                            if (Current_Selected_Device.Image_Crop_Data[DataIndex] < 0)
                            {
                                Current_Selected_Device.Image_Crop_Data[DataIndex] = 0;
                            }
                        }
                        // Both ROI arrays are replaced on every alignment: each ID ROI holds x, y
                        // and a fixed code, and each transmission ROI holds x and y.
                        Current_Selected_Device.ROI_Locations = new int[IdInlineProcessing.Number_Of_ID_ROIs][];
                        for (int ROI_Count = 0; ROI_Count < IdInlineProcessing.Number_Of_ID_ROIs; ROI_Count++)
                        {
                            Current_Selected_Device.ROI_Locations[ROI_Count] = new int[3];
                        }
                        Current_Selected_Device.Transmission_ROI_Locations = new int[IdInlineProcessing.Number_Of_Trans_ROIs][];
                        for (int ROI_Count = 0; ROI_Count < IdInlineProcessing.Number_Of_Trans_ROIs; ROI_Count++)
                        {
                            Current_Selected_Device.Transmission_ROI_Locations[ROI_Count] = new int[2];
                        }
                        //ROI H1  0
                        Current_Selected_Device.ROI_Locations[0][0] = (int)Math.Round(CameraWidth - (Result.ROI_H1_Center.X - (IdInlineProcessing.ROI_Width / 2)), 0, MidpointRounding.AwayFromZero);
                        // Subtracting from CameraWidth and CameraHeight mirrors the turned-frame
                        // coordinates back. Every horizontal ROI stores y as CameraHeight minus
                        // the centre's y plus half of ROI_Height: a centre at 300 with ROI_Height
                        // 80 gives 1024 - 340 = 684.
                        Current_Selected_Device.ROI_Locations[0][1] = (int)Math.Round(CameraHeight - (Result.ROI_H1_Center.Y + (IdInlineProcessing.ROI_Height / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.ROI_Locations[0][2] = 2;
                        //ROI H2  1
                        Current_Selected_Device.ROI_Locations[1][0] = (int)Math.Round(CameraWidth - (Result.ROI_H2_Center.X + (IdInlineProcessing.ROI_Width / 2)), 0, MidpointRounding.AwayFromZero);
                        // For x, H1 and H4 subtract half of ROI_Width (532 / 2 = 266) from the
                        // centre before mirroring, while H2 and H3 add it, so their stored x lies
                        // 266 on opposite sides of the mirrored centre. The code in the third
                        // element follows the same pairing: 2 for H1 and H4, 1 for H2 and H3.
                        Current_Selected_Device.ROI_Locations[1][1] = (int)Math.Round(CameraHeight - (Result.ROI_H2_Center.Y + (IdInlineProcessing.ROI_Height / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.ROI_Locations[1][2] = 1;
                        //ROI H3  2
                        Current_Selected_Device.ROI_Locations[2][0] = (int)Math.Round(CameraWidth - (Result.ROI_H3_Center.X + (IdInlineProcessing.ROI_Width / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.ROI_Locations[2][1] = (int)Math.Round(CameraHeight - (Result.ROI_H3_Center.Y + (IdInlineProcessing.ROI_Height / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.ROI_Locations[2][2] = 1;
                        //ROI H4  3
                        Current_Selected_Device.ROI_Locations[3][0] = (int)Math.Round(CameraWidth - (Result.ROI_H4_Center.X - (IdInlineProcessing.ROI_Width / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.ROI_Locations[3][1] = (int)Math.Round(CameraHeight - (Result.ROI_H4_Center.Y + (IdInlineProcessing.ROI_Height / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.ROI_Locations[3][2] = 2;
                        //ROI V1  4
                        Current_Selected_Device.ROI_Locations[4][0] = (int)Math.Round(CameraWidth - (Result.ROI_H5_Center.X + (IdInlineProcessing.ROI_Height / 2)), 0, MidpointRounding.AwayFromZero);
                        // V1 to V3 use the H5 to H7 centres with the sizes swapped, taking half of
                        // ROI_Height across x and half of ROI_Width along y. V1 and V3 add across
                        // x, subtract along y and take code 4; V2 uses the opposite signs and code
                        // 3.
                        Current_Selected_Device.ROI_Locations[4][1] = (int)Math.Round(CameraHeight - (Result.ROI_H5_Center.Y - (IdInlineProcessing.ROI_Width / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.ROI_Locations[4][2] = 4;
                        //ROI V2  5
                        Current_Selected_Device.ROI_Locations[5][0] = (int)Math.Round(CameraWidth - (Result.ROI_H6_Center.X - (IdInlineProcessing.ROI_Height / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.ROI_Locations[5][1] = (int)Math.Round(CameraHeight - (Result.ROI_H6_Center.Y + (IdInlineProcessing.ROI_Width / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.ROI_Locations[5][2] = 3;
                        //ROI V3  6
                        Current_Selected_Device.ROI_Locations[6][0] = (int)Math.Round(CameraWidth - (Result.ROI_H7_Center.X + (IdInlineProcessing.ROI_Height / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.ROI_Locations[6][1] = (int)Math.Round(CameraHeight - (Result.ROI_H7_Center.Y - (IdInlineProcessing.ROI_Width / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.ROI_Locations[6][2] = 4;

                        //ROI T0  0
                        Current_Selected_Device.Transmission_ROI_Locations[0][0] = (int)Math.Round(CameraWidth - (Result.ROI_T1_Center.X + (IdInlineProcessing.Trans_ROI_Size / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.Transmission_ROI_Locations[0][1] = (int)Math.Round(CameraHeight - (Result.ROI_T1_Center.Y + (IdInlineProcessing.Trans_ROI_Size / 2)), 0, MidpointRounding.AwayFromZero);
                        //ROI T1  1
                        Current_Selected_Device.Transmission_ROI_Locations[1][0] = (int)Math.Round(CameraWidth - (Result.ROI_T2_Center.X + (IdInlineProcessing.Trans_ROI_Size / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.Transmission_ROI_Locations[1][1] = (int)Math.Round(CameraHeight - (Result.ROI_T2_Center.Y + (IdInlineProcessing.Trans_ROI_Size / 2)), 0, MidpointRounding.AwayFromZero);
                        //ROI T2  2
                        Current_Selected_Device.Transmission_ROI_Locations[2][0] = (int)Math.Round(CameraWidth - (Result.ROI_T3_Center.X + (IdInlineProcessing.Trans_ROI_Size / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.Transmission_ROI_Locations[2][1] = (int)Math.Round(CameraHeight - (Result.ROI_T3_Center.Y + (IdInlineProcessing.Trans_ROI_Size / 2)), 0, MidpointRounding.AwayFromZero);
                        //ROI T3  3
                        Current_Selected_Device.Transmission_ROI_Locations[3][0] = (int)Math.Round(CameraWidth - (Result.ROI_T4_Center.X + (IdInlineProcessing.Trans_ROI_Size / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.Transmission_ROI_Locations[3][1] = (int)Math.Round(CameraHeight - (Result.ROI_T4_Center.Y + (IdInlineProcessing.Trans_ROI_Size / 2)), 0, MidpointRounding.AwayFromZero);
                        //ROI T4  4
                        Current_Selected_Device.Transmission_ROI_Locations[4][0] = (int)Math.Round(CameraWidth - (Result.ROI_T5_Center.X + (IdInlineProcessing.Trans_ROI_Size / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.Transmission_ROI_Locations[4][1] = (int)Math.Round(CameraHeight - (Result.ROI_T5_Center.Y + (IdInlineProcessing.Trans_ROI_Size / 2)), 0, MidpointRounding.AwayFromZero);
                        //ROI T5  5
                        Current_Selected_Device.Transmission_ROI_Locations[5][0] = (int)Math.Round(CameraWidth - (Result.ROI_T6_Center.X + (IdInlineProcessing.Trans_ROI_Size / 2)), 0, MidpointRounding.AwayFromZero);
                        Current_Selected_Device.Transmission_ROI_Locations[5][1] = (int)Math.Round(CameraHeight - (Result.ROI_T6_Center.Y + (IdInlineProcessing.Trans_ROI_Size / 2)), 0, MidpointRounding.AwayFromZero);

                        // The measurement area is stored in the turned frame without mirroring:
                        // the top-left x and y, then the inclusive width and height.
                        Current_Selected_Device.Pixels_Per_mm = Pixels_Per_mm;
                        Current_Selected_Device.Measurement_Area_Size_Data[0] = XCoord;
                        Current_Selected_Device.Measurement_Area_Size_Data[1] = YCoord;
                        Current_Selected_Device.Measurement_Area_Size_Data[2] = Rct_Width;
                        Current_Selected_Device.Measurement_Area_Size_Data[3] = Rct_Height;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            catch (Exception Ex)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Finds four vertical and three horizontal lines in an int frame of CameraWidth x
        /// CameraHeight values, and returns corner and centre points of the grid they form together
        /// with a combined gradient image. The steps are central-difference gradients, an optional
        /// run-length filter, grouping of points into lines, pruning of lines that crowd a
        /// neighbour, and fixed picks from the sorted positions. Any exception inside the try,
        /// including too few lines, gives Success false.
        /// </summary>
        public static Edge_Detection_Result Edge_Detection(int[] Image_Data)
        {
            Edge_Detection_Result Return_Data = new Edge_Detection_Result();
            // Max runs before the try, so an empty array throws to the caller instead of giving a
            // failed result.
            int Max_Pixel_Value = Image_Data.Max();
            try
            {
                Return_Data.X_Derivitives = new List<int>();
                Return_Data.Y_Derivitives = new List<int>();
                List<int> X_To_Small_Indexs = new List<int>();
                List<int> Y_To_Small_Indexs = new List<int>();
                // Only interior pixels get gradients, so each list holds (CameraWidth - 2) *
                // (CameraHeight - 2) values (1278 * 1022 = 1306116 by default) in row order, and
                // index (y - 1) * 1278 + (x - 1) belongs to pixel (x, y). X gradients respond to
                // left-right change and mark vertical lines; Y gradients mark horizontal lines.
                for (int y = 1; y < CameraHeight - 1; y++)
                {
                    for (int x = 1; x < CameraWidth - 1; x++)
                    {
                        //X
                        int Xderiv = Math.Abs(Image_Data[((y * CameraWidth) + x - 1)] - Image_Data[((y * CameraWidth) + x + 1)]) / 2;
                        Return_Data.X_Derivitives.Add(Xderiv);
                        //Y
                        int Yderiv = Math.Abs(Image_Data[(((y - 1) * CameraWidth) + x)] - Image_Data[(((y + 1) * CameraWidth) + x)]) / 2;
                        Return_Data.Y_Derivitives.Add(Yderiv);
                    }
                }
                // Indices to clear are collected first and zeroed only after both passes, so every
                // run length is measured on unfiltered values.
                if (Highlight_Edges_Filter)
                {
                    // A Y gradient at or below 10% of the largest one is cleared outright; a
                    // stronger one survives only inside a run of at least CameraWidth / 5 = 256
                    // values above that threshold. With a maximum of 500 the threshold is 50, so
                    // 40 is cleared and 60 must lie in a long run.
                    int Max_Edge_Value = Return_Data.Y_Derivitives.Max();
                    int Distance = 0;
                    for (int Index = 0; Index < Return_Data.Y_Derivitives.Count(); Index++)
                    {
                        if (Return_Data.Y_Derivitives[Index] != 0)
                        {
                            if (Return_Data.Y_Derivitives[Index] > Max_Edge_Value * 0.1)
                            {
                                int runLength = 1;
                                Distance = 0;
                                // Y derivatives mark horizontal lines, so the run is walked along
                                // the row in steps of one index. The starting pixel is counted by
                                // both walks, so runLength overcounts slightly.
                                while (Return_Data.Y_Derivitives[Index - Distance] > Max_Edge_Value * 0.1)
                                {
                                    runLength++;
                                    Distance++;
                                    if (!((Index - Distance) > 0))
                                    {
                                        break;
                                    }
                                }
                                Distance = 0;
                                while (Return_Data.Y_Derivitives[Index + Distance] > Max_Edge_Value * 0.1)
                                {
                                    runLength++;
                                    Distance++;
                                    if (!((Index + Distance) < Return_Data.Y_Derivitives.Count()))
                                    {
                                        break;
                                    }
                                }
                                // The walk runs over the flat list, so a run can continue from the
                                // end of one row into the start of the next.
                                if (runLength < CameraWidth / 5)
                                {
                                    Y_To_Small_Indexs.Add(Index);
                                }
                            }
                            else
                            {
                                Y_To_Small_Indexs.Add(Index);
                            }
                        }
                    }
                    // The same filter for X gradients, with their own maximum. The walk moves up
                    // and down a column in steps of CameraWidth - 2, one row of the list, so only
                    // vertical runs of 256 or more survive; the length limit still comes from
                    // CameraWidth.
                    int XMax_Edge_Value = Return_Data.X_Derivitives.Max();
                    int XDistance = 0;
                    for (int Index = 0; Index < Return_Data.X_Derivitives.Count(); Index++)
                    {
                        if (Return_Data.X_Derivitives[Index] != 0)
                        {
                            if (Return_Data.X_Derivitives[Index] > XMax_Edge_Value * 0.1)
                            {
                                int runLength = 1;
                                XDistance = 0;
                                while (Return_Data.X_Derivitives[Index - (XDistance * (CameraWidth - 2))] > XMax_Edge_Value * 0.1)
                                {
                                    runLength++;
                                    XDistance++;
                                    // The boundary test follows each step, so a run that reaches
                                    // the top or bottom row stops there instead of reading outside
                                    // the list.
                                    if (!(Index - XDistance * (CameraWidth - 2) > 0))
                                    {
                                        break;
                                    }
                                }
                                XDistance = 0;
                                while (Return_Data.X_Derivitives[Index + (XDistance * (CameraWidth - 2))] > XMax_Edge_Value * 0.1)
                                {
                                    runLength++;
                                    XDistance++;
                                    if (!((Index + XDistance * (CameraWidth - 2)) < Return_Data.X_Derivitives.Count()))
                                    {
                                        break;
                                    }
                                }
                                if (runLength < CameraWidth / 5)
                                {
                                    X_To_Small_Indexs.Add(Index);
                                }
                            }
                            else
                            {
                                X_To_Small_Indexs.Add(Index);
                            }
                        }
                    }
                }
                foreach (int Index in X_To_Small_Indexs)
                {
                    Return_Data.X_Derivitives[Index] = 0;
                }
                foreach (int Index in Y_To_Small_Indexs)
                {
                    Return_Data.Y_Derivitives[Index] = 0;
                }
                List<List<double>> YEdgePoints = new List<List<double>>();
                for (int Index = 0; Index < Return_Data.Y_Derivitives.Count; Index++)
                {

                    // Each surviving gradient becomes a point at column index % 1278 and row index
                    // / 1278. The integer division already gives a whole row, so the rounding
                    // leaves it unchanged: index 2560 gives column 4, row 2.
                    double X_Coord = Index % (CameraWidth - 2);
                    double Y_Coord = Math.Round((double)(Index / (CameraWidth - 2)), 1, MidpointRounding.ToEven);
                    if (Return_Data.Y_Derivitives[Index] != 0)
                    {
                        List<double> EdgePointCoordinate = new List<double>();
                        EdgePointCoordinate.Add(X_Coord);
                        EdgePointCoordinate.Add(Y_Coord);
                        YEdgePoints.Add(EdgePointCoordinate);
                    }
                }
                List<List<double>> XEdgePoints = new List<List<double>>();
                for (int Index = 0; Index < Return_Data.X_Derivitives.Count; Index++)
                {

                    double X_Coord = Index % (CameraWidth - 2);
                    double Y_Coord = Math.Round((double)(Index / (CameraWidth - 2)), 1, MidpointRounding.ToEven);
                    if (Return_Data.X_Derivitives[Index] != 0)
                    {
                        List<double> EdgePointCoordinate = new List<double>();
                        EdgePointCoordinate.Add(X_Coord);
                        EdgePointCoordinate.Add(Y_Coord);
                        XEdgePoints.Add(EdgePointCoordinate);
                    }
                }
                List<List<double>> TotalXEdgePoints = new List<List<double>>();
                List<List<double>> TotalYEdgePoints = new List<List<double>>();
                // 1310720 / 25000 = 52 after integer division; points within 52 of a group's first
                // point count as the same line.
                int Pixel_Spread = CameraPixelCount / 25000;
                // Horizontal-line points are grouped by row: a point joins every group whose first
                // row lies within 52, so a point near two groups lands in both, and it starts a
                // new group when none matches. TotalXEdgePoints and TotalYEdgePoints hold the
                // columns and rows of each group at the same index.
                foreach (List<double> EdgePoint in YEdgePoints)
                {
                    if (TotalYEdgePoints.Count() > 0)
                    {
                        bool Completed = false;
                        for (int Index = 0; Index < TotalYEdgePoints.Count(); Index++)
                        {
                            if (EdgePoint[1] >= TotalYEdgePoints[Index][0] - Pixel_Spread && EdgePoint[1] <= TotalYEdgePoints[Index][0] + Pixel_Spread)
                            {
                                TotalXEdgePoints[Index].Add(EdgePoint[0]);
                                TotalYEdgePoints[Index].Add(EdgePoint[1]);
                                Completed = true;
                            }
                        }
                        if (!Completed)
                        {
                            List<double> NewXCoordList = new List<double>();
                            NewXCoordList.Add(EdgePoint[0]);
                            TotalXEdgePoints.Add(NewXCoordList);
                            List<double> NewYCoordList = new List<double>();
                            NewYCoordList.Add(EdgePoint[1]);
                            TotalYEdgePoints.Add(NewYCoordList);
                        }
                    }
                    else
                    {
                        List<double> NewXCoordList = new List<double>();
                        NewXCoordList.Add(EdgePoint[0]);
                        TotalXEdgePoints.Add(NewXCoordList);
                        List<double> NewYCoordList = new List<double>();
                        NewYCoordList.Add(EdgePoint[1]);
                        TotalYEdgePoints.Add(NewYCoordList);
                    }
                }
                List<List<double>> TotalXXEdgePoints = new List<List<double>>();
                List<List<double>> TotalXYEdgePoints = new List<List<double>>();
                // Vertical-line points are grouped the same way, but by column, with
                // TotalXXEdgePoints holding the columns and TotalXYEdgePoints the rows.
                foreach (List<double> EdgePoint in XEdgePoints)
                {
                    if (TotalXXEdgePoints.Count() > 0)
                    {
                        bool Completed = false;
                        for (int Index = 0; Index < TotalXXEdgePoints.Count(); Index++)
                        {
                            if (EdgePoint[0] >= TotalXXEdgePoints[Index][0] - Pixel_Spread && EdgePoint[0] <= TotalXXEdgePoints[Index][0] + Pixel_Spread)
                            {
                                TotalXXEdgePoints[Index].Add(EdgePoint[0]);
                                TotalXYEdgePoints[Index].Add(EdgePoint[1]);
                                Completed = true;
                            }
                        }
                        if (!Completed)
                        {
                            List<double> NewXCoordList = new List<double>();
                            NewXCoordList.Add(EdgePoint[0]);
                            TotalXXEdgePoints.Add(NewXCoordList);
                            List<double> NewYCoordList = new List<double>();
                            NewYCoordList.Add(EdgePoint[1]);
                            TotalXYEdgePoints.Add(NewYCoordList);
                        }
                    }
                    else
                    {
                        List<double> NewXCoordList = new List<double>();
                        NewXCoordList.Add(EdgePoint[0]);
                        TotalXXEdgePoints.Add(NewXCoordList);
                        List<double> NewYCoordList = new List<double>();
                        NewYCoordList.Add(EdgePoint[1]);
                        TotalXYEdgePoints.Add(NewYCoordList);
                    }
                }
                // Each group's mean gives one line position, a mean column for a vertical line and
                // a mean row for a horizontal one, and sorting orders them left to right and top
                // to bottom.
                List<double> XCoords = new List<double>();
                List<double> YCoords = new List<double>();
                foreach (List<double> Coords in TotalXXEdgePoints)
                {
                    XCoords.Add(Coords.Average());
                }
                foreach (List<double> Coords in TotalYEdgePoints)
                {
                    YCoords.Add(Coords.Average());
                }
                XCoords.Sort();
                YCoords.Sort();
                List<int> XSuspectIndex = new List<int>();
                List<int> YSuspectIndex = new List<int>();
                // Pruning flags a line whose gap to the next is more than 20 pixels shorter than
                // the gap after it; the last two lines compare against the gap before them
                // instead. Example: 100, 110, 300, 500, 700 flags only 100, since 10 < 190 - 20,
                // which leaves four lines. Vertical lines are pruned only when more than four
                // exist, horizontal only when more than three.
                if (XCoords.Count > 4)
                {
                    for (int Index = 0; Index < XCoords.Count(); Index++)
                    {
                        if (Index < XCoords.Count() - 2)
                        {
                            if (XCoords[Index + 1] - XCoords[Index] < XCoords[Index + 2] - XCoords[Index + 1] - 20)
                            {
                                XSuspectIndex.Add(Index);
                            }
                        }
                        else
                        {
                            if (XCoords[Index] - XCoords[Index - 1] < XCoords[Index - 1] - XCoords[Index - 2] - 20)
                            {
                                XSuspectIndex.Add(Index);
                            }
                        }
                    }
                    // Removing from the highest flagged index down keeps the lower indices
                    // pointing at the right elements; the loop already adds them in ascending
                    // order.
                    XSuspectIndex.Sort();
                    for (int Index = XSuspectIndex.Count - 1; Index >= 0; Index--)
                    {
                        XCoords.RemoveAt(XSuspectIndex[Index]);
                    }
                }
                if (YCoords.Count > 3)
                {
                    for (int Index = 0; Index < YCoords.Count(); Index++)
                    {
                        if (Index < YCoords.Count() - 2)
                        {
                            if (YCoords[Index + 1] - YCoords[Index] < YCoords[Index + 2] - YCoords[Index + 1] - 20)
                            {
                                YSuspectIndex.Add(Index);
                            }
                        }
                        else
                        {
                            if (YCoords[Index] - YCoords[Index - 1] < YCoords[Index - 1] - YCoords[Index - 2] - 20)
                            {
                                YSuspectIndex.Add(Index);
                            }
                        }
                    }
                    YSuspectIndex.Sort();
                    for (int Index = YSuspectIndex.Count - 1; Index >= 0; Index--)
                    {
                        YCoords.RemoveAt(YSuspectIndex[Index]);
                    }
                }
                // At least four vertical and three horizontal lines must remain; if more do, only
                // the first four and the first three are used.
                if (XCoords.Count < 4 || YCoords.Count() < 3)
                {
                    throw new Exception("To Few Edges Detected");
                }
                // Lines X0 to X3 and Y0 to Y2 form three columns by two rows of cells, with the T
                // corners on the outer border. H1 to H4 sit on the inner vertical lines halfway
                // down each cell row, and H5 to H7 sit on Y1 at the middle of each column. T4, T1
                // and T5 are the top cell centres from left to right, T2, T6 and T3 the bottom
                // ones, and T0 lies on Y1 in the middle column.
                Return_Data.ROI_T_Top_Left.X = XCoords[0];
                Return_Data.ROI_T_Top_Left.Y = YCoords[0];
                Return_Data.ROI_T_Top_Right.X = XCoords[3];
                Return_Data.ROI_T_Top_Right.Y = YCoords[0];
                Return_Data.ROI_T_Bottom_Left.X = XCoords[0];
                Return_Data.ROI_T_Bottom_Left.Y = YCoords[2];
                Return_Data.ROI_T_Bottom_Right.X = XCoords[3];
                Return_Data.ROI_T_Bottom_Right.Y = YCoords[2];
                Return_Data.ROI_H1_Center.X = XCoords[1];
                Return_Data.ROI_H1_Center.Y = (YCoords[0] + ((YCoords[1]-YCoords[0])/2));
                Return_Data.ROI_H2_Center.X = XCoords[2];
                Return_Data.ROI_H2_Center.Y = (YCoords[0] + ((YCoords[1] - YCoords[0]) / 2));
                Return_Data.ROI_H3_Center.X = XCoords[1];
                Return_Data.ROI_H3_Center.Y = (YCoords[1] + ((YCoords[2] - YCoords[1]) / 2));
                Return_Data.ROI_H4_Center.X = XCoords[2];
                Return_Data.ROI_H4_Center.Y = (YCoords[1] + ((YCoords[2] - YCoords[1]) / 2));
                Return_Data.ROI_H5_Center.X = XCoords[0] + ((XCoords[1] - XCoords[0]) / 2);
                Return_Data.ROI_H5_Center.Y = YCoords[1];
                Return_Data.ROI_H6_Center.X = XCoords[1] + ((XCoords[2] - XCoords[1]) / 2);
                Return_Data.ROI_H6_Center.Y = YCoords[1];
                Return_Data.ROI_H7_Center.X = XCoords[2] + ((XCoords[3] - XCoords[2]) / 2);
                Return_Data.ROI_H7_Center.Y = YCoords[1];
                Return_Data.ROI_T0_Center.X = XCoords[1] + ((XCoords[2] - XCoords[1]) / 2);
                Return_Data.ROI_T0_Center.Y = YCoords[1];
                Return_Data.ROI_T1_Center.X = XCoords[1] + ((XCoords[2] - XCoords[1]) / 2);
                Return_Data.ROI_T1_Center.Y = (YCoords[0] + ((YCoords[1] - YCoords[0]) / 2));
                Return_Data.ROI_T2_Center.X = (XCoords[0] + ((XCoords[1] - XCoords[0]) / 2));
                Return_Data.ROI_T2_Center.Y = (YCoords[1] + ((YCoords[2] - YCoords[1]) / 2));
                Return_Data.ROI_T3_Center.X = XCoords[2] + ((XCoords[3] - XCoords[2]) / 2);
                Return_Data.ROI_T3_Center.Y = (YCoords[1] + ((YCoords[2] - YCoords[1]) / 2));
                Return_Data.ROI_T4_Center.X = (XCoords[0] + ((XCoords[1] - XCoords[0]) / 2));
                Return_Data.ROI_T4_Center.Y = (YCoords[0] + ((YCoords[1] - YCoords[0]) / 2));
                Return_Data.ROI_T5_Center.X = (XCoords[2] + ((XCoords[3] - XCoords[2]) / 2));
                Return_Data.ROI_T5_Center.Y = (YCoords[0] + ((YCoords[1] - YCoords[0]) / 2));
                Return_Data.ROI_T6_Center.X = XCoords[1] + ((XCoords[2] - XCoords[1]) / 2);
                Return_Data.ROI_T6_Center.Y = (YCoords[1] + ((YCoords[2] - YCoords[1]) / 2));
                int X_Max_Pixel_Value = Return_Data.X_Derivitives.Max();
                int Y_Max_Pixel_Value = Return_Data.Y_Derivitives.Max();
                // Each pixel's X and Y gradients are summed and stored as the two low bytes of the
                // int in the machine's byte order. Convert_To_16BitPerPixel then scales them for
                // CameraBitsPerPixel and reverses their order, giving a (CameraWidth - 2) x
                // (CameraHeight - 2) Gray16 buffer that shows only the gradients left after
                // filtering.
                Return_Data.Derivitives = new List<byte>();
                for (int i = 0; i < Return_Data.X_Derivitives.Count; i++)
                {
                    byte[] sumBytes = BitConverter.GetBytes(Return_Data.X_Derivitives[i] + Return_Data.Y_Derivitives[i]);
                    Return_Data.Derivitives.Add(sumBytes[0]);
                    Return_Data.Derivitives.Add(sumBytes[1]);
                }
                Return_Data.Derivitives = Convert_To_16BitPerPixel(Return_Data.Derivitives.ToArray()).ToList();
                Return_Data.Success = true;
                return Return_Data;
            }
            catch (Exception Ex)
            {
                // The partly filled result is returned with the exception in Error_Report;
                // AlignInstrument turns Success false into a return value of 1.
                Return_Data.Success = false;
                Return_Data.Error_Report = Ex;
                return Return_Data;
            }
        }
    }
}
