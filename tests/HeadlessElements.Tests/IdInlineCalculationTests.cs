/*
 * Checks the IdInline processing and calculation code on small hand-built inputs whose expected
 * values are worked out in the comments. That code takes its frame sizes, ROI settings, tares and
 * result arrays from public static fields of IdInlineProcessing. Each test therefore assigns the
 * fields it uses before calling it, and the class saves every such field when it is constructed
 * and writes them back in Dispose. Helpers build the inputs: a grid of dark lines for edge
 * detection, ESF rows with beam bands for haze, one ROI over a tiny frame for gathering, and ROIs
 * with set MTFs and beams for sharpness and haze.
 */
using System.Reflection;
using Jalsavo.Sdk.Devices.Id.Business;

namespace HeadlessElements.Tests;

public class IdInlineCalculationTests : IDisposable
{
    // The instrument keeps its camera and ROI settings in public statics; every one is put back after each test.
    private readonly Dictionary<FieldInfo, object?> saved = typeof(IdInlineProcessing)
        .GetFields(BindingFlags.Public | BindingFlags.Static)
        .ToDictionary(field => field, field => field.GetValue(null));

    /// <summary>
    /// xUnit builds an instance for each test and disposes it afterwards, so each test begins from
    /// the saved values. Only references are restored, so an array that was written in place
    /// without being replaced keeps what was written.
    /// </summary>
    public void Dispose()
    {
        foreach (var (field, value) in saved)
        {
            field.SetValue(null, value);
        }
    }

    [Fact]
    public void ProcessTheImageReadsSignedLittleEndianSamplesAndIgnoresAnOddByte()
    {
        // Pairs are read low byte first as signed 16-bit values: 34 12 is 0x1234, 00 80 is −32768
        // and FF FF is −1. The ninth byte has no partner and gives no sample.
        byte[] buffer = [0x34, 0x12, 0xFF, 0x7F, 0x00, 0x80, 0xFF, 0xFF, 0x7F];

        Assert.Equal([0x1234, 32767, -32768, -1], IdInlineProcessing.Process_the_Image(buffer));
    }

    /// <summary>
    /// Output pixels come in reverse order, each shifted left by 16 − bits. At 10 bits, 0x2A5
    /// &lt;&lt; 6 = 0xA940 comes first and 0x3FF &lt;&lt; 6 = 0xFFC0 second; at 8 bits, both are
    /// expected to be zero.
    /// </summary>
    [Theory]
    [InlineData(10, 0x3FF, 0x2A5, 0xA940, 0xFFC0)]
    [InlineData(12, 0xFFF, 0xA5C, 0xA5C0, 0xFFF0)]
    [InlineData(16, 0xABCD, 0x1234, 0x1234, 0xABCD)]
    [InlineData(8, 0xFF, 0x12, 0, 0)]
    public void ConvertTo16BitShiftsTheTopBitToBit15AndReversesThePixels(int bits, int first, int second, int expectedFirst, int expectedSecond)
    {
        IdInlineProcessing.CameraBitsPerPixel = bits;

        var output = IdInlineProcessing.Convert_To_16BitPerPixel([(byte)first, (byte)(first >> 8), (byte)second, (byte)(second >> 8)]);

        Assert.Equal(new[] { expectedFirst, expectedSecond }, new[] { BitConverter.ToUInt16(output, 0), BitConverter.ToUInt16(output, 2) }.Select(sample => (int)sample));
    }

    // Dark one-pixel lines on a bright 400 × 300 frame; a line at image column c is found at c - 1 in derivative space.
    private static int[] Grid(int[] columns, int[] rows)
    {
        // Edge_Detection takes the frame size and the edge filter switch from these statics, not
        // from its argument.
        IdInlineProcessing.CameraWidth = 400;
        IdInlineProcessing.CameraHeight = 300;
        IdInlineProcessing.CameraPixelCount = 400 * 300;
        IdInlineProcessing.Highlight_Edges_Filter = true;
        return Enumerable.Range(0, 400 * 300).Select(index => columns.Contains(index % 400) || rows.Contains(index / 400) ? 0 : 1000).ToArray();
    }

    [Fact]
    public void EdgeDetectionPlacesCornersAndCentresOnTheGridLines()
    {
        // Corners are the outer lines less one: columns 50 and 350 with rows 40 and 260 give (49,
        // 39) and (349, 259). Centres are midpoints between neighbouring lines, so H7 sits at x =
        // (239 + 349) / 2 = 294 on row 139, and T2 at ((49 + 149) / 2, (139 + 259) / 2) = (99,
        // 199).
        var result = IdInlineProcessing.Edge_Detection(Grid([50, 150, 240, 350], [40, 140, 260]));

        Assert.True(result.Success, result.Error_Report?.Message);
        Assert.Equal((49, 39), (result.ROI_T_Top_Left.X, result.ROI_T_Top_Left.Y));
        Assert.Equal((349, 259), (result.ROI_T_Bottom_Right.X, result.ROI_T_Bottom_Right.Y));
        Assert.Equal((149, 89), (result.ROI_H1_Center.X, result.ROI_H1_Center.Y));
        Assert.Equal((294, 139), (result.ROI_H7_Center.X, result.ROI_H7_Center.Y));
        Assert.Equal((99, 199), (result.ROI_T2_Center.X, result.ROI_T2_Center.Y));
    }

    [Fact]
    public void EdgeDetectionReportsFailureWhenAVerticalLineIsMissing()
    {
        // With three vertical lines instead of four, detection fails with the message exactly as
        // given.
        var result = IdInlineProcessing.Edge_Detection(Grid([50, 150, 240], [40, 140, 260]));

        Assert.False(result.Success);
        Assert.Equal("To Few Edges Detected", result.Error_Report.Message);
    }

    [Theory]
    [InlineData(0.99, 0)]
    [InlineData(1, 4.107)]
    [InlineData(Math.E, 24.904)]
    public void ClarityIsZeroBelowOneAndLogarithmicFromOne(double sharpness, double clarity)
    {
        // The cases fix clarity at 4.107 for sharpness 1 and 24.904 for e, so one unit of
        // ln(sharpness) adds 20.797; just below 1 the result is 0.
        Assert.Equal(clarity, IdInlineCalculations.Convert_Sharpness_To_Clarity(sharpness), 10);
    }

    [Fact]
    public void MtfOfTwoRowsWithStepsOnePixelApartFollowsTheCosineOfTheAveragedLineSpread()
    {
        IdInlineProcessing.ROI_Width = 10;
        IdInlineProcessing.ROI_Height = 2;
        IdInlineProcessing.Sample_Size = 8;
        // Row 0 steps at column 3, row 1 at column 4: the averaged LSF is 50 at indices 2 and 3, so |MTF(k)| = cos(πk/8).
        int[] raw = [0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100];

        var esf = MTFCalculations.Calculate_ESF(raw);
        // An 8-point DFT of two impulses of 50 one sample apart has magnitude 100 × |cos(πk/8)|.
        // The expected values are that magnitude divided by its value 100 at k = 0, and only the
        // first Sample_Size / 2 = 4 frequencies come back.
        var mtf = MTFCalculations.Calculate_MTF(raw);

        Assert.Equal((100, 0, 100), (esf[0, 3], esf[1, 3], esf[1, 4]));
        Assert.Equal(4, mtf.Length);
        for (int k = 0; k < 4; k++)
        {
            Assert.Equal(Math.Cos(k * Math.PI / 8), mtf[k], 10);
        }
    }

    [Fact]
    public void PosmaxFindsTheEdgeRefinesItAndClampsItTwentyPixelsFromTheSides()
    {
        IdInlineProcessing.ROI_Width = 60;
        IdInlineProcessing.ROI_Height = 6;
        int[][] rows =
        [
            Enumerable.Range(0, 60).Select(x => x < 30 ? 10 : 110).ToArray(),             // step: derivative peak at 29
            Enumerable.Range(0, 60).Select(x => x <= 25 ? 0 : x == 26 ? 3 : 4).ToArray(),  // f = 3, g = 1 at 26: 26 - 2/4
            Enumerable.Range(0, 60).Select(x => x <= 30 ? 0 : x <= 35 ? 5 : 10).ToArray(), // equal peaks at 30 and 35: the last wins
            Enumerable.Range(0, 60).Select(x => x < 6 ? 0 : 100).ToArray(),               // peak at 5, clamped to 20: 20 - 1
            Enumerable.Range(0, 60).Select(x => x < 56 ? 0 : 100).ToArray(),              // peak at 55, clamped to 40: 40 + 1
            Enumerable.Repeat(7, 60).ToArray(),                                             // flat: f + g = 0, the clamped integer peak
        ];

        // The integer peak is clamped to 20…40, twenty pixels in from each side of the 60-wide
        // ROI. Refinement then moves it, here by one pixel, so the peaks at 5 and 55 end at 19 and
        // 41. The flat row's peak comes out at the clamp limit 40, unrefined.
        var posmax = MTFCalculations.Calculate_Posmax(MTFCalculations.Calculate_ESF(rows.SelectMany(row => row).ToArray()));

        Assert.Equal([29, 25.5, 35, 19, 41, 40], posmax.Select(value => Math.Round(value, 9)));
    }

    // One ROI of 2 × 60 at 40 px/mm: the dual beam band is columns 38-47 and the single beam band columns 13-22.
    private static double[][,] Beams(params (double Dual, double Single)[] rows)
    {
        var esf = new double[rows.Length, 60];
        for (int row = 0; row < rows.Length; row++)
        {
            for (int column = 0; column < 60; column++)
            {
                esf[row, column] = column is >= 38 and <= 47 ? rows[row].Dual : column is >= 13 and <= 22 ? rows[row].Single : 1000;
            }
        }
        // The grid is wrapped as the ESF array of a single ROI, with one ESF row per beam pair.
        return [esf];
    }

    [Fact]
    public void HazeTareStoresTheMeanBeamRatioAndAMeasurementIsScaledToIt()
    {
        IdInlineProcessing.Number_Of_ID_ROIs = 1;
        IdInlineProcessing.ROI_Height = 2;
        IdInlineProcessing.ROI_Width = 60;
        var device = new IdtxDevice { Pixels_Per_mm = 40 };

        // Row ratios (d - s) / (d + s): 0.2 and 0.4 for the tare, 0.1 and 0.2 for the measurement.
        Assert.Null(IdInlineCalculations.CalculateHaze(Beams((60, 40), (70, 30)), true, device));
        Assert.Equal(0.3, IdInlineProcessing.ROI_Haze_Tare_data[0], 10);

        // The tare call answers null and only stores the mean 0.3 as the ROI's haze tare. The
        // measurement rows give 0.1 and 0.2, mean 0.15, so 0.15 / 0.3 × 100 = 50.
        var haze = IdInlineCalculations.CalculateHaze(Beams((55, 45), (60, 40)), false, device);

        Assert.Equal(50, Assert.Single(haze), 10);
    }

    [Fact]
    public void TransmissionCopiesTheRoisAndRatesTheirDarkCorrectedMeanAgainstTheTare()
    {
        IdInlineProcessing.CameraWidth = 8;
        IdInlineProcessing.Trans_ROI_Size = 2;
        IdInlineProcessing.Number_Of_Trans_ROIs = 2;
        IdInlineProcessing.Camera_Integration_Time = "10";
        IdInlineProcessing.ROI_Transmittance_Measurment_Data = new int[1][][];
        IdInlineProcessing.ROI_Transmittance_Percentages = new double[1][];
        IdInlineProcessing.ROI_Transmission_Tare_Data = [4.9, 1];
        var device = new IdtxDevice { Dark_Value = 4, Transmission_ROI_Locations = [[3, 2], [0, 0]], Measurement_Area_Size_Data = [1, 1, 4, 2] };
        // Pixel (x, y) of the 8 × 6 frame holds 10y + x.
        var frame = Enumerable.Range(0, 48).Select(index => index / 8 * 10 + index % 8).ToArray();

        // The frame is read with CameraWidth 8 as its row length, so pixel (x, y) is at index 8y +
        // x. ROI 0 is the 2 × 2 square at (3, 2), while the last ROI takes the measurement area
        // instead of its location [0, 0].
        IdInlineCalculations.Gather_Transmission_Data(frame, 0, device);
        IdInlineCalculations.Calculate_Transmission_Percentages(0, device);

        Assert.Equal([23, 24, 33, 34], IdInlineProcessing.ROI_Transmittance_Measurment_Data[0][0]);
        // The last ROI is the measurement area [x, y, width, height].
        Assert.Equal([11, 12, 13, 14, 21, 22, 23, 24], IdInlineProcessing.ROI_Transmittance_Measurment_Data[0][1]);
        // (28.5 - 4) / 10 / 4.9 × 100
        Assert.Equal(50, IdInlineProcessing.ROI_Transmittance_Percentages[0][0], 10);
    }

    [Fact]
    public void WavinessTareKeepsThePositionsAndAMeasurementComparesPopulationDeviations()
    {
        IdInlineProcessing.Number_Of_ID_ROIs = 1;
        IdInlineProcessing.ROI_PosMax_data = [[2, 4, 4, 4, 5, 5, 7, 9]];
        IdInlineProcessing.ROI_Waviness_Tare_Data = [[1, 1, 1, 1, 3, 3, 3, 3]];
        IdInlineProcessing.ROI_Waviness_Tare_Offset = [0.5];
        IdInlineProcessing.ROI_Waviness_Temp_Data = new double[1][][];
        IdInlineProcessing.ROI_Waviness_Measurment_Data = new double[1][];
        var device = new IdtxDevice { Pixels_Per_mm = 50 };

        // A tare keeps the position array itself, not a copy, as the ROI's temp data, and it
        // reports zero waviness.
        IdInlineCalculations.Calculate_Waviness(0, true, device);
        Assert.Same(IdInlineProcessing.ROI_PosMax_data, IdInlineProcessing.ROI_Waviness_Temp_Data[0]);
        Assert.Equal([0.0], IdInlineProcessing.ROI_Waviness_Measurment_Data[0]);

        IdInlineCalculations.Calculate_Waviness(0, false, device);

        // Population deviations 2 and 1 (the sample ones would be 2.14 and 1.07): (|2 - 1| - 0.5) px / 50 px/mm = 10 µm.
        Assert.Equal(2, IdInlineCalculations.StdDev(IdInlineProcessing.ROI_PosMax_data[0]), 10);
        Assert.Equal(10, IdInlineProcessing.ROI_Waviness_Measurment_Data[0][0], 10);
    }

    // Two 10 × 2 frames, the MTF test's rows (steps at columns 3 and 4) and one with both steps at column 6.
    private static readonly int[][] Frames =
    [
        [0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100],
        [0, 0, 0, 0, 0, 0, 100, 100, 100, 100, 0, 0, 0, 0, 0, 0, 100, 100, 100, 100],
    ];

    /// <summary>
    /// Sizes the per-ROI result arrays for one ROI and the sharpness array for imageCount images;
    /// the ROI location puts its top-left at (0, 0).
    /// </summary>
    private static IdtxDevice OneRoiOverTheFrame(int imageCount)
    {
        IdInlineProcessing.CameraWidth = 10;
        IdInlineProcessing.ROI_Width = 10;
        IdInlineProcessing.ROI_Height = 2;
        IdInlineProcessing.Sample_Size = 8;
        IdInlineProcessing.Number_Of_ID_ROIs = 1;
        IdInlineProcessing.ROI_Raw_Data = new int[1][];
        IdInlineProcessing.ROI_ESF_data = new double[1][,];
        IdInlineProcessing.ROI_MTF_data = new double[1][];
        IdInlineProcessing.ROI_Sharpness_Data = new double[imageCount][][];
        return new IdtxDevice { ROI_Locations = [[0, 0, 1]] };
    }

    [Fact]
    public void EachGatheredImageKeepsItsOwnMtf()
    {
        var device = OneRoiOverTheFrame(2);

        IdInlineCalculations.Gather_ROI_Data(Frames[0], 0, device);
        // Image 1's MTF goes into its own slot and leaves image 0's in place.
        IdInlineCalculations.Gather_ROI_Data(Frames[1], 1, device);

        Assert.Equal(MTFCalculations.Calculate_MTF(Frames[0]), IdInlineProcessing.ROI_Sharpness_Data[0][0]);
        Assert.Equal(MTFCalculations.Calculate_MTF(Frames[1]), IdInlineProcessing.ROI_Sharpness_Data[1][0]);
    }

    [Fact]
    public void GatheringRoisOutsideTheFrameFails()
    {
        // The ID ROI starts on the frame's second and last row; the measurement area's second row is past the frame.
        var device = OneRoiOverTheFrame(1);
        device.ROI_Locations = [[0, 1, 1]];
        device.Measurement_Area_Size_Data = [0, 1, 4, 2];
        IdInlineProcessing.Number_Of_Trans_ROIs = 1;
        IdInlineProcessing.ROI_Transmittance_Measurment_Data = new int[1][][];

        // Both reads run past the frame's 20 values, and the failure surfaces wrapped in an
        // AggregateException.
        Assert.Throws<AggregateException>(() => IdInlineCalculations.Gather_ROI_Data(Frames[0], 0, device));
        Assert.Throws<AggregateException>(() => IdInlineCalculations.Gather_Transmission_Data(Frames[0], 0, device));
    }

    // ROIs of one 60-pixel row whose beam bands give the raw id 100 - 100 × (dual - single) / (dual + single),
    // with a sharpness tare of 1 and MTF samples 40 px/mm / (length - 1) apart.
    private static IdtxDevice SharpnessAndHaze(double[][] mtf, (double Dual, double Single) beams, double[][]? correctionPoints = null)
    {
        IdInlineProcessing.Number_Of_ID_ROIs = mtf.Length;
        IdInlineProcessing.ROI_Height = 1;
        IdInlineProcessing.ROI_Width = 60;
        // Every ROI shares the one ESF array built from the given beams.
        IdInlineProcessing.ROI_ESF_data = Enumerable.Repeat(Beams(beams)[0], mtf.Length).ToArray();
        IdInlineProcessing.ROI_Haze_Tare_data = Enumerable.Repeat(1.0, mtf.Length).ToArray();
        IdInlineProcessing.ROI_Sharpness_Data = [mtf];
        IdInlineProcessing.ROI_Sharpness_Tare_Data = mtf.Select(roi => Enumerable.Repeat(1.0, roi.Length).ToArray()).ToArray();
        IdInlineProcessing.ROI_Sharpness_Percentages = new double[1][];
        IdInlineProcessing.ROI_Haze_Percentages = new double[1][];
        IdInlineProcessing.ROI_Raw_ID_Percentages = new double[1][];
        return new IdtxDevice { Pixels_Per_mm = 40, ASTM_Correction_Points = correctionPoints ?? [[0, 0], [100, 100]] };
    }

    [Fact]
    public void SharpnessAveragesTheIdFunctionOverTheSamplesAboveFiveUpToTen()
    {
        // 21 samples 2 apart: 6, 8 and 10 are in range, with id values 0.2, 0.2 and 0.8, so 100 - 100 × 0.4.
        double[] mtf = [1, 1, 1, 0.8, 0.8, 0.2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1];
        var device = SharpnessAndHaze([mtf], (50, 50));

        // Samples are 40 / (21 − 1) = 2 apart, so indices 3, 4 and 5 sit at 6, 8 and 10; with a
        // tare of 1, their id values are 1 − MTF.
        IdInlineCalculations.CalculateSharpnessAndHazePercentages(0, device);

        Assert.Equal(60, IdInlineProcessing.ROI_Sharpness_Percentages[0][0], 10);
    }

    [Fact]
    public void SharpnessOfRoisComputedTogetherIsEachRoisOwn()
    {
        // 32 ROIs of 4001 samples computed in parallel, 20 times; ROI r has the id value r / 100 everywhere, so its sharpness is 100 - r.
        var mtf = Enumerable.Range(0, 32).Select(roi => Enumerable.Repeat(1 - roi / 100.0, 4001).ToArray()).ToArray();
        var device = SharpnessAndHaze(mtf, (50, 50));

        for (int run = 0; run < 20; run++)
        {
            // Repeating the parallel run gives results many chances to land in another ROI's slot,
            // yet every run must still give ROI r exactly 100 − r.
            IdInlineCalculations.CalculateSharpnessAndHazePercentages(0, device);

            Assert.Equal(Enumerable.Range(0, 32).Select(roi => 100.0 - roi), IdInlineProcessing.ROI_Sharpness_Percentages[0].Select(value => Math.Round(value, 9)));
        }
    }

    [Fact]
    public void AstmCorrectionAboveTheLastPointExtrapolatesFromTheLastTwo()
    {
        // Beam ratio 0.1 gives the raw id 90, above the last point's 60; the last two points have slope 1: 50 + 30.
        var device = SharpnessAndHaze([[1, 1]], (55, 45), [[0, 0], [10, 20], [30, 40], [50, 60]]);

        // Each point pairs a corrected value with a raw id: [50, 60] maps raw 60 to 50, and the
        // slope (50 − 30) / (60 − 40) = 1 carries raw 90 to 80.
        IdInlineCalculations.CalculateSharpnessAndHazePercentages(0, device);

        // The raw percentages keep the uncorrected 90, while the haze percentages hold the
        // corrected 80.
        Assert.Equal(90, IdInlineProcessing.ROI_Raw_ID_Percentages[0][0], 10);
        Assert.Equal(80, IdInlineProcessing.ROI_Haze_Percentages[0][0], 10);
    }
}
