using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Jalsavo.Sdk.Devices.Id.Business.MTFCalculations;


namespace Jalsavo.Sdk.Devices.Id.Business
{
    /// <summary>
    /// Device class name and a wait length used by id inline device code.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// For id inline devices
        /// </summary>
        public const string IdInlineDeviceClass = "id-inline";
        /// <summary>
        /// How long to wait
        /// </summary>
        public const int Timeout = 5000;
    }

    /// <summary>
    /// Class containing methods for performing inline id calculations
    /// </summary>
    public static class IdInlineCalculations
    {
        /// <summary>
        /// ID function used for the sharpness calculation
        /// </summary>
        [ThreadStatic] private static double[] _idFunction = new double[0] { };
        /// <summary>
        /// Index range into _idFunction set by Find_Range_of_ID_Data and read by
        /// CalculateSharpnessPercentage; the upper bound is exclusive there.
        /// </summary>
        [ThreadStatic] static int _lowerBoundIndex;
        [ThreadStatic] static int _upperBoundIndex;

        /// <summary>
        /// Position of each MTF sample, rebuilt by CalculateXValues on every sharpness call. These
        /// statics are kept per thread, because CalculateSharpness runs inside Parallel.For and
        /// concurrent ROIs would otherwise overwrite each other's arrays and bounds.
        /// </summary>
        [ThreadStatic] private static double[] _xValues = new double[0] { };

        /// <summary>
        /// Gathers Raw ROI Data
        /// </summary>
        /// <param name="inputBuffer">buffer from the camera</param>
        /// <param name="imageCount">current image on the x-axis</param>
        /// <param name="currentDevice">contans cameara pixel size</param>
        public static void Gather_ROI_Data(int[] inputBuffer, int imageCount, IdtxDevice currentDevice)
        {
            // Any exception is passed on to the caller, so a bad ROI location or buffer size is
            // not mistaken for a frame's data.
            try
            {
                // Pixel count per ROI; every rotation branch writes exactly this many values into
                // the raw buffer.
                int roiDataSize = IdInlineProcessing.ROI_Width * IdInlineProcessing.ROI_Height;


                //This first part obtains the raw ROI data or in other words the pixles that make up the 
                //roi points taken from the bullseye pattern
                Parallel.For(0, IdInlineProcessing.Number_Of_ID_ROIs, roiCount =>
                {
                    //used for multiple for loops below
                    int columnCount; //columns are the same as pictures taken

                    // Write position in the destination buffer; for the straight copies it counts
                    // rows, for the rotated ones it counts single pixels.
                    int iterator = 0;
                    int rowCount = 0; // rows are roi points

                    //Sets size of array for raw data
                    IdInlineProcessing.ROI_Raw_Data[roiCount] = new int[roiDataSize];

                    //for loop to make the roi array data
                    if (currentDevice.ROI_Locations[roiCount][2] == 1) // this is the rotation of the roi
                    {

                        //rotation of 0 degrees goes in this order
                        for (rowCount = currentDevice.ROI_Locations[roiCount][1]; rowCount < currentDevice.ROI_Locations[roiCount][1] + IdInlineProcessing.ROI_Height; rowCount++)
                        {
                            // Copies one ROI_Width run per image row, starting at the ROI's x
                            // offset in ROI_Locations[...][0].
                            Array.Copy(inputBuffer, rowCount * IdInlineProcessing.CameraWidth + currentDevice.ROI_Locations[roiCount][0], IdInlineProcessing.ROI_Raw_Data[roiCount], IdInlineProcessing.ROI_Width * iterator, IdInlineProcessing.ROI_Width);
                            iterator++;
                        }
                    }
                    else if (currentDevice.ROI_Locations[roiCount][2] == 2)// this is the rotation of the roi
                    {

                        //rotation of 180 degrees goes in this order in reverse negative
                        for (rowCount = currentDevice.ROI_Locations[roiCount][1]; rowCount < currentDevice.ROI_Locations[roiCount][1] + IdInlineProcessing.ROI_Height; rowCount++)
                        {
                            // For this rotation the x location marks the right edge, so the copy
                            // starts ROI_Width pixels to its left. Reversing the whole buffer
                            // afterwards flips both rows and columns, which is a 180 degree turn.
                            Array.Copy(inputBuffer, rowCount * IdInlineProcessing.CameraWidth + currentDevice.ROI_Locations[roiCount][0] - IdInlineProcessing.ROI_Width, IdInlineProcessing.ROI_Raw_Data[roiCount], IdInlineProcessing.ROI_Width * iterator, IdInlineProcessing.ROI_Width);
                            iterator++;
                        }

                        //reverses the array to put the values in the right order
                        Array.Reverse(IdInlineProcessing.ROI_Raw_Data[roiCount]);
                    }
                    else if (currentDevice.ROI_Locations[roiCount][2] == 3)// this is the rotation of the roi
                    {

                        //rotation of 90 degrees goes in this order
                        for (columnCount = currentDevice.ROI_Locations[roiCount][0]; columnCount > currentDevice.ROI_Locations[roiCount][0] - IdInlineProcessing.ROI_Height; columnCount--)
                        {
                            // Walks a column that holds ROI_Width pixels, so a rotated ROI needs
                            // ROI_Height columns to the left of its x location and ROI_Width rows
                            // below its y location.
                            for (rowCount = currentDevice.ROI_Locations[roiCount][1]; rowCount < currentDevice.ROI_Locations[roiCount][1] + IdInlineProcessing.ROI_Width; rowCount++)
                            {
                                // Reads across the row-major camera buffer column by column, which
                                // transposes the ROI into the same row layout the other rotations
                                // produce.
                                IdInlineProcessing.ROI_Raw_Data[roiCount].SetValue(inputBuffer[rowCount * IdInlineProcessing.CameraWidth + columnCount], iterator);
                                iterator++;
                            }
                        }
                    }
                    else if (currentDevice.ROI_Locations[roiCount][2] == 4)// this is the rotation of the roi
                    {
                        //rotation of 270 degrees goes in this order
                        for (columnCount = currentDevice.ROI_Locations[roiCount][0]; columnCount < currentDevice.ROI_Locations[roiCount][0] + IdInlineProcessing.ROI_Height; columnCount++)
                        {
                            // Mirror of the 90 degree case: columns increase to the right and rows
                            // are read upward from the y location.
                            for (rowCount = currentDevice.ROI_Locations[roiCount][1]; rowCount > currentDevice.ROI_Locations[roiCount][1] - IdInlineProcessing.ROI_Width; rowCount--)
                            {
                                IdInlineProcessing.ROI_Raw_Data[roiCount].SetValue(inputBuffer[rowCount * IdInlineProcessing.CameraWidth + columnCount], iterator);
                                iterator++;
                            }
                        }
                    }
                });

                //Used to calculate the ESF and MTF values for each accepted ROI from the raw data
                Parallel.For(0, IdInlineProcessing.Number_Of_ID_ROIs, roiCount =>
                {
                    //performs all the linear algrabraic calculations, fourier transform, etc.
                    IdInlineProcessing.ROI_ESF_data[roiCount] = MTFCalculations.Calculate_ESF(IdInlineProcessing.ROI_Raw_Data[roiCount]);
                    // Calculate_MTF rebuilds the ESF from the raw data itself rather than reusing
                    // ROI_ESF_data. Its LSFVector and MTFVector fields are kept per thread, so
                    // parallel ROIs do not mix them.
                    IdInlineProcessing.ROI_MTF_data[roiCount] = MTFCalculations.Calculate_MTF(IdInlineProcessing.ROI_Raw_Data[roiCount]);
                });

                //adds the ROI MTF data to the Sharpness Data
                IdInlineProcessing.ROI_Sharpness_Data[imageCount] = IdInlineProcessing.ROI_MTF_data.ToArray();


                //This section of the code finds the data for the waviness
                IdInlineProcessing.ROI_PosMax_data = new double[IdInlineProcessing.Number_Of_ID_ROIs][];// <- sets the size of the array
                // Needs ROI_ESF_data from the loop above, so this loop can only run after that
                // Parallel.For has finished.
                Parallel.For(0, IdInlineProcessing.Number_Of_ID_ROIs, roiCount =>
                {
                    //calculates the posmax, average posmax value, and standard deviation of the ROI
                    IdInlineProcessing.ROI_PosMax_data[roiCount] = MTFCalculations.Calculate_Posmax(IdInlineProcessing.ROI_ESF_data[roiCount]);

                });

                //rules the outliers for the positions data
                Parallel.For(0, IdInlineProcessing.Number_Of_ID_ROIs, roiCount =>
                {
                    //calculates the average pos max for the roi
                    double ROIAveragePosMax = IdInlineProcessing.ROI_PosMax_data[roiCount].Average();
                    // The mean is taken before any values are replaced, but the replacement calls
                    // Average() again on the array as it is being changed. Each substituted value
                    // therefore reflects the replacements made before it.
                    for (int column = 0; column < IdInlineProcessing.ROI_PosMax_data[roiCount].Length; column++)
                    {
                        //will nullify data that is outside of allowed tolerance of 50 pixels. 
                        //this should help stop cool wave pattern from interfering with quality calculations
                        if (IdInlineProcessing.ROI_PosMax_data[roiCount][column] > ROIAveragePosMax + 50 || IdInlineProcessing.ROI_PosMax_data[roiCount][column] < ROIAveragePosMax - 50)
                        {
                            // A row whose peak sits more than 50 pixels from the ROI mean is
                            // replaced by the array's current mean. For example, with a mean of
                            // 100, a value of 160 is replaced and a value of 140 is kept.
                            IdInlineProcessing.ROI_PosMax_data[roiCount][column] = IdInlineProcessing.ROI_PosMax_data[roiCount].Average();
                        }
                    }
                });

            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Normalizes Transmission Data
        /// </summary>
        /// <param name="inputBuffer">Buffer from Camera</param>
        /// <param name="imageCount">current image on the x axis</param>
        /// <param name="currentDevice">Contains camera pixel size</param>
        public static void Gather_Transmission_Data(int[] inputBuffer, int imageCount, IdtxDevice currentDevice)
        {
            //This part obtains the raw ROI data for the different transmation areas that are being used 
            //for this current configuration
            try
            {
                //Sets the x axis of the matrix give the photo amount as a size
                IdInlineProcessing.ROI_Transmittance_Measurment_Data[imageCount] = new int[IdInlineProcessing.Number_Of_Trans_ROIs][];

                //goes through each roi in the image
                Parallel.For(0, IdInlineProcessing.Number_Of_Trans_ROIs, roiCount =>
                {
                    //used later for sorting data
                    int rowCount = 0;
                    // Every transmission ROI except the last is a square Trans_ROI_Size on a side.
                    // The last one is the measurement area taken from Measurement_Area_Size_Data.
                    if (roiCount != IdInlineProcessing.Number_Of_Trans_ROIs - 1)
                    {
                        // Square buffer of Trans_ROI_Size × Trans_ROI_Size pixels, filled one
                        // image row at a time below.
                        IdInlineProcessing.ROI_Transmittance_Measurment_Data[imageCount][roiCount] = new int[IdInlineProcessing.Trans_ROI_Size * IdInlineProcessing.Trans_ROI_Size];
                        // Here the loop variable steps through image rows, starting at the y
                        // location stored in index 1.
                        for (int column = currentDevice.Transmission_ROI_Locations[roiCount][1]; column < currentDevice.Transmission_ROI_Locations[roiCount][1] + IdInlineProcessing.Trans_ROI_Size; column++)
                        {
                            // Copies one row segment of Trans_ROI_Size pixels from the ROI's x
                            // location into the next row of the buffer.
                            Array.Copy(inputBuffer, column * IdInlineProcessing.CameraWidth + currentDevice.Transmission_ROI_Locations[roiCount][0], IdInlineProcessing.ROI_Transmittance_Measurment_Data[imageCount][roiCount], IdInlineProcessing.Trans_ROI_Size * rowCount, IdInlineProcessing.Trans_ROI_Size);
                            rowCount++;
                        }
                    }
                    else
                    {
                        // Buffer size is [2] × [3], which reads as width times height of the
                        // measurement area.
                        IdInlineProcessing.ROI_Transmittance_Measurment_Data[imageCount][roiCount] = new int[(int)currentDevice.Measurement_Area_Size_Data[2] * (int)currentDevice.Measurement_Area_Size_Data[3]];
                        // The row loop runs from [1] to [1] + [3], and each copy is [2] long, one
                        // row of the area. A failure from these bounds is passed on by the catch
                        // below.
                        for (int column = (int)currentDevice.Measurement_Area_Size_Data[1]; column < (int)currentDevice.Measurement_Area_Size_Data[1] + (int)currentDevice.Measurement_Area_Size_Data[3]; column++)
                        {
                            Array.Copy(inputBuffer, column * IdInlineProcessing.CameraWidth + (int)currentDevice.Measurement_Area_Size_Data[0], IdInlineProcessing.ROI_Transmittance_Measurment_Data[imageCount][roiCount], (int)currentDevice.Measurement_Area_Size_Data[2] * rowCount, (int)currentDevice.Measurement_Area_Size_Data[2]);
                            rowCount++;
                        }
                    }
                });
            }
            catch (Exception)
            {
                throw;
            }
            // end of gathering transmission percentage data
        }
        /// <summary>
        /// Calculates the Sharpness Percentage
        /// </summary>
        /// <param name="inputData">Sharpness data</param>
        /// <param name="calibrationData">Calibration data</param>
        private static double CalculateSharpness(double[] inputData, double[] calibrationData, IdtxDevice currentDevice)
        {
            // Per-thread static buffer that every sharpness call replaces. A worked value: an
            // input of 0.4 against a calibration of 0.8 gives an id value of 0.5.
            _idFunction = new double[inputData.Length];

            //gets the sharpness ID fucntion from the calibration and input data
            for (int column = 0; column < inputData.Length; column++)
            {
                // A calibration value of zero makes this entry infinite or NaN, and that result
                // flows into the sharpness percentage.
                _idFunction.SetValue(1.0 - (inputData[column] / calibrationData[column]), column);
            }

            //plotting technic
            CalculateXValues(inputData, "MTF", currentDevice);

            //finds the data between the 5 and 10 top of the MTF graph
            Find_Range_of_ID_Data();

            //gets the percentage from the final ID function it send in return
            double sharpnessPercentage = CalculateSharpnessPercentage();
            // CalculateSharpnessPercentage limits the result to the range 0 to 101.
            return sharpnessPercentage;

        }

        /// <summary>
        /// Computes a haze ratio per ROI from two beam bands in each row. With tare set, it stores
        /// the ratios as tare data and returns null. Otherwise it returns the ratios scaled so that
        /// the tare value equals 100.
        /// </summary>
        public static double[] CalculateHaze(double[][,] inputData, bool tare, IdtxDevice currentDevice)
        {
            // Copies the 2D ESF data into jagged rows so that each row can be sliced and averaged.
            double[][][] x = new double[IdInlineProcessing.Number_Of_ID_ROIs][][];
            for (int roi = 0; roi < IdInlineProcessing.Number_Of_ID_ROIs; roi++)
            {
                x[roi] = new double[IdInlineProcessing.ROI_Height][];
                for (int j = 0; j < IdInlineProcessing.ROI_Height; j++)
                {
                    x[roi][j] = new double[IdInlineProcessing.ROI_Width];

                    for (int i = 0; i < IdInlineProcessing.ROI_Width; i++)
                    {
                        x[roi][j][i] = inputData[roi][j, i];
                    }
                }
            }

            // Width of each beam band, a quarter millimetre expressed in pixels. For example, 40
            // pixels per mm gives 10 pixels.
            int analysisArea = (int)(currentDevice.Pixels_Per_mm * .25);

            double[][][] dualBeam = new double[IdInlineProcessing.Number_Of_ID_ROIs][][];
            double[][][] singleBeam = new double[IdInlineProcessing.Number_Of_ID_ROIs][][];

            for (int roi = 0; roi < IdInlineProcessing.Number_Of_ID_ROIs; roi++)
            {
                dualBeam[roi] = new double[IdInlineProcessing.ROI_Height][];
                singleBeam[roi] = new double[IdInlineProcessing.ROI_Height][];

                //finds the halfway point between the zte 2 beams distributed in the dual beam roi
                int midPoint = (int)(.5 * IdInlineProcessing.ROI_Width);

                // The two bands sit 0.18 mm either side of the ROI centre: the dual beam band to
                // the right and the single beam band to the left.
                int midDualBeam = midPoint + (int)(currentDevice.Pixels_Per_mm * .18);
                int midSingleBeam = midPoint - (int)(currentDevice.Pixels_Per_mm * .18);
                for (int j = 0; j < IdInlineProcessing.ROI_Height; j++)
                {
                    // The bands are sized to analysisArea. If a band falls partly outside the ROI,
                    // its unfilled entries stay zero and pull down its average.
                    dualBeam[roi][j] = new double[analysisArea];
                    singleBeam[roi][j] = new double[analysisArea];

                    // Separate write cursors are needed because each band fills only its own slice
                    // of the row.
                    int dualBeamPixel = 0;
                    int singleBeamPixel = 0;

                    //this double loop goes through the data recieved from the ROI extraction and seperates the 
                    //dual beam and single beam data from each other

                    for (int i = 0; i < IdInlineProcessing.ROI_Width; i++)
                    {
                        //collects dual beam data
                        if (i > midDualBeam && i <= midDualBeam + analysisArea)
                        {
                            // Dual beam pixels are taken from midDualBeam+1 through
                            // midDualBeam+analysisArea, which is analysisArea pixels in all.
                            dualBeam[roi][j][dualBeamPixel] = x[roi][j][i];

                            dualBeamPixel++;
                        }

                        //collects single beam data
                        if (i < midSingleBeam && i >= midSingleBeam - analysisArea)
                        {
                            // Single beam pixels are taken from midSingleBeam−analysisArea through
                            // midSingleBeam−1, which is also analysisArea pixels.
                            singleBeam[roi][j][singleBeamPixel] = x[roi][j][i];

                            singleBeamPixel++;
                        }
                    }
                }
            }

            // Each row contributes (dual − single) / (dual + single). For example, averages of 60
            // and 40 give a ratio of 0.2.
            double[] finalCalcData = new double[IdInlineProcessing.Number_Of_ID_ROIs];
            //if this is for calibration purposes
            if (tare == true)
            {
                //sets the size of the array to the number of Ids
                IdInlineProcessing.ROI_Haze_Tare_data = new double[IdInlineProcessing.Number_Of_ID_ROIs];

                // With tare set, the tare data is the per-ROI mean of the row ratios computed the
                // same way as a measurement.
                for (int i = 0; i < IdInlineProcessing.Number_Of_ID_ROIs; i++)
                {
                    for (int j = 0; j < IdInlineProcessing.ROI_Height; j++)
                    {
                        IdInlineProcessing.ROI_Haze_Tare_data[i] += ((dualBeam[i][j].Average() - singleBeam[i][j].Average()) / (dualBeam[i][j].Average() + singleBeam[i][j].Average()));

                    }
                    IdInlineProcessing.ROI_Haze_Tare_data[i] /= IdInlineProcessing.ROI_Height;
                }


                // Null marks a tare run, so callers must not index the result in this case.
                return null;
            }
            else //if we are just getting haze data we take the actual values
            {
                // A tare must have run before this branch; ROI_Haze_Tare_data is used without a
                // check.
                for (int i = 0; i < IdInlineProcessing.Number_Of_ID_ROIs; i++)
                {
                    for (int j = 0; j < IdInlineProcessing.ROI_Height; j++)
                    {
                        // If both band averages are zero this row's ratio is NaN, and that NaN
                        // carries through the ROI's final value.
                        finalCalcData[i] += ((dualBeam[i][j].Average() - singleBeam[i][j].Average()) / (dualBeam[i][j].Average() + singleBeam[i][j].Average()));
                    }
                    //gets the average across the ROI and calibrates it to the original tare from before
                    finalCalcData[i] = finalCalcData[i] / IdInlineProcessing.ROI_Height * (100 / IdInlineProcessing.ROI_Haze_Tare_data[i]);
                }
                // Example: a mean ratio of 0.1 against a tare of 0.2 gives 50.
                return finalCalcData;

            }
        }

        /// <summary>
        /// Find the sharpness percentage of ROI data from ID function subset
        /// </summary>
        /// <returns></returns>
        private static double CalculateSharpnessPercentage()
        {
            // Sums _idFunction over the half-open range from the lower bound to the upper bound.
            double finalVal = 0;
            double sharpnessPercentage;

            //presents the resulting data as a percentage
            for (int i = _lowerBoundIndex; i < _upperBoundIndex; i++)
            {
                finalVal += _idFunction[i];
            }
            // Example: a mean id value of 0.3 gives 70. Equal bounds divide by zero, which gives
            // NaN and passes the range check below.
            sharpnessPercentage = 100 - 100 * (finalVal / (_upperBoundIndex - _lowerBoundIndex));

            // Values outside the range 0 to 101 are reported as 0, not clamped, so 0 can mean
            // either no sharpness or a failed calculation.
            if (sharpnessPercentage > 101 || sharpnessPercentage < 0)
            {
                sharpnessPercentage = 0;
            }
            //returns the final value
            return sharpnessPercentage;
        }

        /// <summary>
        /// Calculates the Sharpess and Haze Percintages
        /// </summary>
        /// <param name="imageCount">The image amount from the x axis</param>
        /// <param name="device">Device that contains the calibration and correction data</param>
        public static void CalculateSharpnessAndHazePercentages(int imageCount, IdtxDevice device)
        {
            //Creates the Arrays for storing into the result file
            IdInlineProcessing.ROI_Sharpness_Percentages[imageCount] = new double[IdInlineProcessing.Number_Of_ID_ROIs];

            //this double loop calculates the percentages for each ROI per image

            Parallel.For(0, IdInlineProcessing.Number_Of_ID_ROIs, roiCount =>
            {
                // Each ROI's MTF from this image is compared with its own sharpness tare.
                IdInlineProcessing.ROI_Sharpness_Percentages[imageCount][roiCount] = CalculateSharpness(IdInlineProcessing.ROI_Sharpness_Data[imageCount][roiCount], IdInlineProcessing.ROI_Sharpness_Tare_Data[roiCount], device);
            });

            //get the haze data and parses the data
            double[] tempHazeValues = CalculateHaze(IdInlineProcessing.ROI_ESF_data, false, device);
            // Haze percentages are only written when ASTM correction is enabled. Otherwise the
            // entries stay at 0.
            IdInlineProcessing.ROI_Haze_Percentages[imageCount] = new double[IdInlineProcessing.Number_Of_ID_ROIs];
            // The raw id is 100 minus the tare-scaled haze value.
            IdInlineProcessing.ROI_Raw_ID_Percentages[imageCount] = new double[IdInlineProcessing.Number_Of_ID_ROIs];


            //calculates the raw id values
            Parallel.For(0, IdInlineProcessing.Number_Of_ID_ROIs, roiCount =>
            {
                //gets the id Raw percentage this is used later for the astm correction
                IdInlineProcessing.ROI_Raw_ID_Percentages[imageCount][roiCount] = 100 - tempHazeValues[roiCount];

                //Standard calibration or cai calibration
                if (IdInlineConfiguration.ASTM_Enabled)
                {
                    //ASTM Correction

                    int index = 0;
                    // index and index2 end up as the two neighbouring correction points used for
                    // interpolation.
                    int index2 = 0;

                    //create an array that holds the correction point id
                    double[] correctionPointIds = new double[10];

                    // Counts the leading correction points whose first value keeps rising. A first
                    // value of 1000 is passed over without ending the run.
                    int lengthOfApplicableCorrectionPoints = 0;

                    // Starts below any expected correction value, so the first point always
                    // counts.
                    double currentHigh = -1000;

                    //used to initially break out of the while loop
                    while (device.ASTM_Correction_Points[lengthOfApplicableCorrectionPoints][0] > currentHigh || device.ASTM_Correction_Points[lengthOfApplicableCorrectionPoints][0] == 1000)
                    {
                        // A first value of 1000 does not raise currentHigh, so the next point is
                        // still compared against the last real high.
                        if (device.ASTM_Correction_Points[lengthOfApplicableCorrectionPoints][0] != 1000)
                        {
                            currentHigh = device.ASTM_Correction_Points[lengthOfApplicableCorrectionPoints][0];
                        }
                        // The check after this increment keeps the loop from reading past the last
                        // correction point.
                        lengthOfApplicableCorrectionPoints++;


                        // correctionPointIds holds only 10 entries, so more than 10 applicable
                        // points would overflow it in the loop below.
                        if (device.ASTM_Correction_Points.Count() - 1 < lengthOfApplicableCorrectionPoints)
                        {
                            break;
                        }
                    }

                    // A raw id above every applicable point keeps the last one as its crossing.
                    index = lengthOfApplicableCorrectionPoints - 1;
                    //this loop take the raw id and subtracts the correction percentages 
                    for (int i = 0; i < lengthOfApplicableCorrectionPoints; i++)
                    {
                        // Finds the first correction point whose second value is above the raw id.
                        // If there is none, index stays at the last applicable point.
                        correctionPointIds[i] = IdInlineProcessing.ROI_Raw_ID_Percentages[imageCount][roiCount] - device.ASTM_Correction_Points[i][1];
                        if (correctionPointIds[i] < 0)
                        {
                            // index marks the first point that the raw id falls below.
                            index = i;
                            break;
                        }
                    }

                    //figures out the two points that we will use with linear interpolation
                    if (index > 0 && index < correctionPointIds.Length - 1)
                    {
                        // Normal case: interpolate between the point before the crossing and the
                        // crossing point.
                        index2 = index;
                        index--;
                    }
                    else if (index == 0)
                    {
                        // A crossing at 0 falls back to the first two points, which extrapolates
                        // from them.
                        index2 = index + 1;
                    }
                    else if (index == correctionPointIds.Length - 1)
                    {
                        // Kept for a crossing at the last slot of the 10-entry array.
                        index2 = index;
                        index--;
                    }

                    //calculates the slope of the idk line of the right side of the triangle
                    double horizontalDifferenceDouble = Math.Abs(device.ASTM_Correction_Points[index][1] - device.ASTM_Correction_Points[index2][1]);
                    // Absolute differences make the slope non-negative, so this only follows
                    // rising correction curves.
                    double verticalDifferenceDouble = Math.Abs(device.ASTM_Correction_Points[index][0] - device.ASTM_Correction_Points[index2][0]);
                    // If both points share the same second value this divides by zero and the
                    // result becomes infinite or NaN.
                    double slope = verticalDifferenceDouble / horizontalDifferenceDouble;
                    // Distance of the raw id from the lower point's second value.
                    double redLineLength = IdInlineProcessing.ROI_Raw_ID_Percentages[imageCount][roiCount] - device.ASTM_Correction_Points[index][1];
                    double purpleLine = slope * redLineLength;
                    // Linear interpolation. Example: points (10, 80) and (20, 90) with a raw id of
                    // 85 give a slope of 1, then 5 + 10 = 15.
                    double dottedLine = purpleLine + device.ASTM_Correction_Points[index][0];

                    //sets the data into one final array
                    IdInlineProcessing.ROI_Haze_Percentages[imageCount][roiCount] = dottedLine;
                }
            });


        }

        /// <summary>
        /// Calculates the Waviness of ROIs
        /// </summary>
        /// <param name="imageCount">The image amount from the x axis</param>
        /// <param name="tare">Tare for ROIs</param>
        /// <param name="currentDevice">Device containing pixel_per_mm data</param>
        public static void Calculate_Waviness(int imageCount, bool tare, IdtxDevice currentDevice)
        {
            // singleWaveness is not read anywhere in the code shown.
            double[] singleWaveness = new double[IdInlineProcessing.ROI_Height];
            // The measurement row is allocated in tare runs too, but those runs leave it at 0.
            IdInlineProcessing.ROI_Waviness_Measurment_Data[imageCount] = new double[IdInlineProcessing.Number_Of_ID_ROIs];//<- waviness values from each image
            double[] result = new double[IdInlineProcessing.Number_Of_ID_ROIs];

            // A tare run stores the current PosMax array for this image. The allocation just
            // before it is replaced at once by that shared array.
            if (tare)
            {
                IdInlineProcessing.ROI_Waviness_Temp_Data[imageCount] = new double[IdInlineProcessing.Number_Of_ID_ROIs][];
                // This stores a reference, not a copy. Gather_ROI_Data assigns a new PosMax array
                // on each call, so the stored data is kept.
                IdInlineProcessing.ROI_Waviness_Temp_Data[imageCount] = IdInlineProcessing.ROI_PosMax_data;//<-- puts the positions into temp data if we are setting up for tare data

            }
            else
            {
                //goes through each roi
                Parallel.For(0, IdInlineProcessing.Number_Of_ID_ROIs, roiCount =>
                {
                    // Compares the spread of the per-row edge positions with the spread recorded
                    // in the tare.
                    result[roiCount] = Math.Abs(StdDev(IdInlineProcessing.ROI_PosMax_data[roiCount]) - StdDev(IdInlineProcessing.ROI_Waviness_Tare_Data[roiCount]));

                    // Result after subtracting the tare offset, converted from pixels to
                    // micrometres. Example: 0.5 px at 50 px/mm is 10.
                    IdInlineProcessing.ROI_Waviness_Measurment_Data[imageCount][roiCount] = (result[roiCount] - IdInlineProcessing.ROI_Waviness_Tare_Offset[roiCount]) / currentDevice.Pixels_Per_mm * 1000;
                });
            }
        }

        /// <summary>
        /// Calculates the Transmission Percentages
        /// </summary>
        /// <param name="imageCount">The image amount from the x axis</param>
        /// <param name="currentDevice">The Device containing multiple configurations</param>
        public static void Calculate_Transmission_Percentages(int imageCount, IdtxDevice currentDevice)
        {
            //Calculate the percentage ratio  percentTransm <- transmission of the ROI of the photo
            IdInlineProcessing.ROI_Transmittance_Percentages[imageCount] = new double[IdInlineProcessing.Number_Of_Trans_ROIs];
            // Requires Gather_Transmission_Data to have filled this image first.
            Parallel.For(0, IdInlineProcessing.Number_Of_Trans_ROIs, roiCount =>
            {

                // Dark-corrected mean divided by integration time, then as a percentage of the
                // tare. Example: (1100 − 100) / 10 / 50 × 100 = 200. The integration time string
                // is parsed on every ROI.
                IdInlineProcessing.ROI_Transmittance_Percentages[imageCount][roiCount] = ((IdInlineProcessing.ROI_Transmittance_Measurment_Data[imageCount][roiCount].Average() - currentDevice.Dark_Value) / double.Parse(IdInlineProcessing.Camera_Integration_Time) / IdInlineProcessing.ROI_Transmission_Tare_Data[roiCount]) * 100;
            });
        }
        /// <summary>
        /// Calculates the Standard Deviation
        /// </summary>
        /// <param name="values">values to parse into Std. Dev</param>
        /// <returns>Standard Deviation Value</returns>
        public static double StdDev(IEnumerable<double> values)
        {
            //Compute the Average
            double mean = values.Sum() / values.Count();
            //Perform the Sum of (value-avg)_2_2      
            var squaredDeviations = values.Select(value => (value - mean) * (value - mean));
            //Put it all together      
            // Population deviation, divided by n rather than n − 1. An empty sequence gives NaN.
            return Math.Sqrt(squaredDeviations.Sum() / values.Count());
        }


        /// <summary>
        /// Sets the lower and upper bounds of 
        /// the Id Data
        /// </summary>
        public static void Find_Range_of_ID_Data()
        {
            // Lower bound is the first sample above 5. Upper bound is the first sample above 10,
            // which the summing loop excludes.
            bool found_lower_bound = false;
            // If no sample exceeds 5 or 10, the bounds keep their values from the previous call on
            // this thread.
            for (int i = 0; i < _xValues.Length; i++)
            {
                if ((_xValues[i] > 5) && !found_lower_bound)
                {
                    _lowerBoundIndex = i;
                    found_lower_bound = true;
                }
                if ((_xValues[i] > 10) && found_lower_bound)
                {
                    // The summing loop excludes _upperBoundIndex, so the last sample up to 10 is
                    // the last one summed.
                    _upperBoundIndex = i;
                    break;
                }
            }
        }
        /// <summary>
        /// Graphing Technic
        /// </summary>
        /// <param name="vector"></param>
        /// <param name="plot"></param>
        /// <param name="currentDevice"></param>
        /// <returns></returns>
        public static double[] CalculateXValues(double[] vector, string plot, IdtxDevice currentDevice)
        {

            // Rebuilds this thread's _xValues, which Find_Range_of_ID_Data reads afterwards.
            int length = vector.Length;

            _xValues = new double[length];
            // For MTF the axis is spaced evenly from 0 up to Pixels_Per_mm. Any other plot name
            // gives the indices 1..n.
            if (plot == "MTF")
            {
                _xValues[0] = 0;

                for (int i = 1; i < length; i++)
                {
                    // Example: 40 px/mm over 9 samples gives steps of 5, so the values are 0, 5,
                    // 10 and so on.
                    _xValues[i] = _xValues[i - 1] + currentDevice.Pixels_Per_mm / (length - 1);
                }
            }
            else
            {
                for (int i = 0; i < length; i++)
                {
                    _xValues[i] = i + 1;
                }
            }

            return _xValues;
        }

        //converts the sharpness to a clarity scale in measurements of mrad
        public static double Convert_Sharpness_To_Clarity(double input)
        {
            // Inputs below 1 return 0, which also avoids the negative values the log would give
            // there.
            if (input < 1) return 0;
            else return (20.797 * Math.Log(input)) + 4.107;

        }
    }
}
