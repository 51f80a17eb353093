using System.Collections.Generic;

namespace Jalsavo.Sdk.Devices.Id.Business
{
    public class IdInlineConfiguration
    {
        public static string[]? Previouse_Primary_Devices = null;
        
        //<summary>
        // Enabled or disables the remote mode, which disables the ability to connect or disconnect the camera.
        //</summary>
        public static bool Remote_Mode = false;

        /// <summary>
        /// the below config options defaults are set to best practices settings
        /// these setting can be overidden via the id_lib.dll init_settings function signature
        /// </summary>
        public static bool ASTM_Enabled = true;
        public static bool Continuous_Mode_Enabled = false;
        public static bool Allignment_On_Measurment = false;
        public static bool Auto_Expose_On_Measurment = false;
        public static bool Vertical_ROIS_Enabled = true;
        public static bool Horizontal_ROIS_Enabled = true;
        public static bool Swap_Sharpness_To_Clarity = false;
        public static bool Swap_Transmission_To_Waviness = false;
        public static bool Automatic_External_Device_Discovery_Enabled = true;
        public static bool Automatic_Primary_Device_Discovery_Enabled = true;
        public static int Images_Per_Sample = 1;
        public static int Measurment_Delay = 2000;

    
        public static double Pixels_Per_mm = 83.25;

        /// <summary>
        /// Loads the device Configutation stored within the Id_Device class into internal utility classes
        /// for use with all calculations.
        /// </summary>
        /// <returns>bool indicating success</returns>
        public static bool ApplyConfigurationSettings(IdtxDevice device)
        {
            try 
            {
                if (device is null)
                {
                    // we set some defaults to enable be able to read images from camera AND calibrate under normal circumstances a device would be loaded by the user applicaiton
                    // under normal circumstances this allows measurement with inproper calibration
                    device = new IdtxDevice();
                    device.Image_Crop_Data = new int[4];
                    device.Measurement_Area_Size_Data = new double[4];
                    
                }
                // The crop array is shared by reference with the device, not copied.
                IdInlineProcessing.Image_Crop_Offsets = device.Image_Crop_Data;
                Pixels_Per_mm = device.Pixels_Per_mm;

                IdInlineProcessing.Camera_Integration_Time = device.Integration_Time.ToString();

                // these values are based on pixels per mm set, if pixels per mm is amened post this call, these will need updaed accomodingly
                IdInlineProcessing.Trans_ROI_Size = (int)(4 * Pixels_Per_mm) - IdInlineProcessing.Trans_ROI_Size_Mod;
                IdInlineProcessing.ROI_Height = (int)(IdInlineProcessing.ROI_Height_Modifier * Pixels_Per_mm);

                return true;
            } catch
            {
                return false;
            }
        }

        /// <summary>
        /// applies the device calibration values for ASTM corrections when in single sample mode.
        /// not used in continuous sample mode as we move to SSC model.
        /// </summary>
        /// <param name="Input_Values"></param>
        /// <param name="device"></param>
        /// <returns>bool indicating success; false when a value does not parse or fewer than ten points are given</returns>
        public static bool Set_Linearisation_Values(IList<LinearisationPoint> Input_Values, IdtxDevice device)
        {
            try
            {
                // Ten zeroed point pairs are always allocated first, so slots that are skipped or
                // never reached keep [0, 0].
                device.ASTM_Correction_Points = new double[10][];
                for (int i = 0; i < device.ASTM_Correction_Points.Length; i++)
                {
                    device.ASTM_Correction_Points[i] = new double[2];
                }

                // Input_Values must hold at least 10 entries. With fewer, the indexer throws, only
                // the earlier points are set, and false is returned.
                for (int i = 0; i < 10; i++) // we support only 10 possible correction values ( 7x haze poins, 3x transmission points)
                {
                    // "-.-" marks an unset point. A pair is stored only when both values are
                    // given, ordered as ASTM value then raw value.
                    if (Input_Values[i].ASTM_Value != "-.-" && Input_Values[i].Raw_ID_Value != "-.-")
                    {
                        // user entered linearisation points
                        device.ASTM_Correction_Points[i] = [double.Parse(Input_Values[i].ASTM_Value), double.Parse(Input_Values[i].Raw_ID_Value)];
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// generates a mock config for testing.
        /// Device supports upto 10 ASTM linearisation points (however many we receive an to this will matter)
        /// Along with place holders for transmission ASTM linearisation point 
        /// </summary>
        /// <param name="device"></param>
        public static void mock_config(IdtxDevice device) 
        {
                device.Image_Crop_Data = new int[4];
                device.Measurement_Area_Size_Data = new double[4];

                // ASTM correction point #1 and #2 are placerholders for upto 10x ASTM correction points
                device.ASTM_Correction_Points = new double[7][];
                device.ASTM_Correction_Points[0] = new double[2];
                device.ASTM_Correction_Points[1] = [0.62, 0.77];
                device.ASTM_Correction_Points[2] = [5.71, 5.21];
                device.ASTM_Correction_Points[3] = [9.97, 9.35];
                device.ASTM_Correction_Points[4] = [21.72, 19.23];
                device.ASTM_Correction_Points[5] = [33.84, 31.2];
                device.ASTM_Correction_Points[6] = [100, 100];

                device.Dark_Value = 1;
                // This mock scale differs from the 83.25 class default, so applying the mock
                // changes the derived ROI sizes.
                device.Pixels_Per_mm = 124.16;

                device.Transmission_ROI_Locations = new int[7][];
                device.Transmission_ROI_Locations[0] = [815, 835];
                device.Transmission_ROI_Locations[1] = [1311, 339];
                device.Transmission_ROI_Locations[2] = [318, 339];
                device.Transmission_ROI_Locations[3] = [815, 339];
                device.Transmission_ROI_Locations[4] = [1311, 835];
                device.Transmission_ROI_Locations[5] = [318, 835];
                device.Transmission_ROI_Locations[6] = [318, 825];

                device.ROI_Locations = new int[7][];
                // Each ROI entry has three values, while transmission ROI entries have two.
                device.ROI_Locations[0] = [1552, 934, 2];
                device.ROI_Locations[1] = [523, 934, 1];
                device.ROI_Locations[2] = [1020, 438, 1];
                device.ROI_Locations[3] = [1055, 438, 2];
                device.ROI_Locations[4] = [1410, 1076, 4];
                device.ROI_Locations[5] = [1162, 544, 3];
                device.ROI_Locations[6] = [417, 1076, 4];
        }
    }
}
