/*
 * Plain serializable data holders with no logic. Coordinate is a value-type pair of doubles.
 * IdtxDevice carries identity strings, acquisition settings, crop and area arrays, region
 * locations, correction points and pass/fail criteria as settable properties.
 */
using Jalsavo.Sdk.Devices.Business.Entities;
using System;

namespace Jalsavo.Sdk.Devices.Id.Business
{
    public struct Coordinate
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    [Serializable]
    public class IdtxDevice
    {
        public string Serial_Number { get; set; }
        public string Device_Type { get; set; }

        public int Integration_Time { get; set; }
        public int Dark_Value { get; set; }
        public double Pixels_Per_mm { get; set; }

        public int[] Image_Crop_Data { get; set; }
        public double[] Measurement_Area_Size_Data { get; set; }

        /// <summary>
        /// These are jagged arrays, so inner arrays may differ in length, and nothing here checks
        /// their sizes.
        /// </summary>
        public int[][] ROI_Locations { get; set; }
        public int[][] Transmission_ROI_Locations { get; set; }
        public double[][] ASTM_Correction_Points { get; set; }
        public bool Legacy_Calibration_Enabled { get; set; }

        public string Calibration_Date { get; set; }

        public PassFailCriteria[] Pass_Fail_Criterias { get; set; }
    }
}
