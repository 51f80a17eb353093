/*
 * Declares a single error code and a struct for the output of an edge-detection pass. The struct
 * holds derivative data, a set of named region-of-interest coordinates, and a success flag with an
 * accompanying exception.
 */
using System.Collections.Generic;

namespace Jalsavo.Sdk.Devices.Id.Business
{
    public enum ErrorCodes
    {
        /// <summary>
        /// As the only and first member it has value 0, so default(ErrorCodes) equals it.
        /// </summary>
        E24UnableToCaptureFrameAfterRetries,
    }

    /// <summary>
    /// Copying this struct copies the list references, so copies share the same three lists.
    /// </summary>
    public struct Edge_Detection_Result
    {
        public List<byte> Derivitives;
        public List<int> X_Derivitives;
        public List<int> Y_Derivitives;
        public Coordinate ROI_T_Top_Left;
        public Coordinate ROI_T_Top_Right;
        public Coordinate ROI_T_Bottom_Left;
        public Coordinate ROI_T_Bottom_Right;
        public Coordinate ROI_H1_Center;
        public Coordinate ROI_H2_Center;
        public Coordinate ROI_H3_Center;
        public Coordinate ROI_H4_Center;
        public Coordinate ROI_H5_Center;
        public Coordinate ROI_H6_Center;
        public Coordinate ROI_H7_Center;
        public Coordinate ROI_T0_Center;
        public Coordinate ROI_T1_Center;
        public Coordinate ROI_T2_Center;
        public Coordinate ROI_T3_Center;
        public Coordinate ROI_T4_Center;
        public Coordinate ROI_T5_Center;
        public Coordinate ROI_T6_Center;
        /// <summary>
        /// In a default instance this is false and Error_Report is null.
        /// </summary>
        public bool Success;
        public Exception Error_Report;
    }
}
