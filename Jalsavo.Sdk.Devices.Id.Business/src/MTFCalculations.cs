using System;

namespace Jalsavo.Sdk.Devices.Id.Business
{
    /// <summary>
    /// Turns ROI pixel data into edge spread, MTF and edge position values, all based on ROI_Width
    /// × ROI_Height.
    /// </summary>
    public class MTFCalculations
    {

        /// <summary>
        /// Static fields kept per thread, so concurrent Calculate_MTF calls do not overwrite each
        /// other's values.
        /// </summary>
        [ThreadStatic] private static double[] LSFVector;
        [ThreadStatic] private static double[] MTFVector;

        /// <summary>
        /// Reshapes row-major ROI pixels into a height × width matrix. Input_Data must hold at
        /// least ROI_Width × ROI_Height values.
        /// </summary>
        public static double[,] Calculate_ESF(int[] Input_Data)
        {
            double[,] Final_Data = new double[IdInlineProcessing.ROI_Height, IdInlineProcessing.ROI_Width];

            for (int i = 0; i < IdInlineProcessing.ROI_Height; i++)
            {
                for (int j = 0; j < IdInlineProcessing.ROI_Width; j++)
                {
                    Final_Data[i, j] = Input_Data[j + (i * (IdInlineProcessing.ROI_Width))];
                }
            }
            return Final_Data;
        }

        //Calculates the MTF of Vector
        public static double[] Calculate_MTF(int[] Input_Data)
        {
            //starts with the conversion of the roi data to ESF (edge spread function)
            double[,] ESFData = Calculate_ESF(Input_Data);

            //creates and initializes the differences between neighbouring ESF values
            double[,] tempData = new double[IdInlineProcessing.ROI_Height, IdInlineProcessing.ROI_Width];

            for (int i = 0; i < IdInlineProcessing.ROI_Height; i++)
            {
                for (int j = 0; j < IdInlineProcessing.ROI_Width - 1; j++)
                {
                    // The forward difference leaves the last column of each row at 0.
                    tempData[i, j] = ESFData[i, j + 1] - ESFData[i, j];
                }

            }

            // Only the first Sample_Size columns are averaged, so Sample_Size must not exceed
            // ROI_Width.
            LSFVector = averageVector(tempData);

            //performs a fast fourier transform of the averaged line spread function
            MTFVector = fftConversion(LSFVector);
            // fft needs a power-of-two length, so Sample_Size must be a power of two.
            return MTFVector;
        }
        /// <summary>
        /// Calculate the PosMax data of provided image data
        /// </summary>
        /// <param name="Input_Data">Image/ROI data to be analyzed. Assumes data has been processed into a ROI height x ROI width array</param>
        /// <returns>array of calculated positions of maximum derivative per row [waviness]</returns>
        public static double[] Calculate_Posmax(double[,] Input_Data)
        {


            // Row-wise forward differences, with the last column left at 0.
            double[,] Final_Data = new double[IdInlineProcessing.ROI_Height, IdInlineProcessing.ROI_Width];
            for (int rowCounter = 0; rowCounter < IdInlineProcessing.ROI_Height; rowCounter++)
            {
                for (int columnCounter = 0; columnCounter < IdInlineProcessing.ROI_Width - 1; columnCounter++)
                {
                    Final_Data[rowCounter, columnCounter] = (Input_Data[rowCounter, columnCounter + 1]) - Input_Data[rowCounter, columnCounter];
                }
            }


            // If an exception occurs, the rows not yet processed stay 0.
            double[] posmax = new double[IdInlineProcessing.ROI_Height];
            try
            {
                for (int rowCounter = 0; rowCounter < IdInlineProcessing.ROI_Height; rowCounter++)
                {
                    //algorithm simply finds the maximum slope "position" in a single calculation ( does not suppord multiple values)
                    int maxPosition = 1;
                    for (int columnCounter = 0; columnCounter < IdInlineProcessing.ROI_Width - 1; columnCounter++)
                    {
                        // Using ≤ makes the last of several equal maxima win. maxPosition stores
                        // the column plus 1.
                        if (Final_Data[rowCounter, maxPosition - 1] < Final_Data[rowCounter, columnCounter] || Final_Data[rowCounter, maxPosition - 1] == Final_Data[rowCounter, columnCounter])
                        {
                            maxPosition = columnCounter + 1;
                        }
                    }

                    //keeps the position away from the edges of the roi
                    if (maxPosition > IdInlineProcessing.ROI_Width - 20)
                    {
                        // Clamping to 20 pixels from each edge keeps the 20-column windows below
                        // inside the row.
                        maxPosition = IdInlineProcessing.ROI_Width - 20;
                    }
                    if (maxPosition < 20)
                    {
                        maxPosition = 20;
                    }
                    //a more exact position calculation is done my looking at the area around the value at maxPosition and  performing a weighted average calculation with it
                    int size = 6;

                    // Sums the 20 columns to the left of the peak. It divides by 6, not 20, but f
                    // and g are scaled the same way, so their ratio is unchanged.
                    double f = 0;
                    for (int columnCounter = maxPosition - 20; columnCounter < maxPosition; columnCounter++)
                    {
                        f = f + Final_Data[rowCounter, columnCounter];
                    }
                    f /= size;
                    //calculates the second half of the weighted average
                    double g = 0;

                    // Same sum over the 20 columns from the peak onward.
                    for (int columnCounter = maxPosition; columnCounter < (maxPosition + 20); columnCounter++)
                    {
                        g = g + Final_Data[rowCounter, columnCounter];
                    }
                    g /= size;


                    // Shifts the position toward the heavier side. Example: f = 3 and g = 1 at
                    // position 50 give 49.5.
                    double myPosMax = maxPosition - ((f - g) / (f + g));

                    // A zero sum f + g gives infinity or NaN, and in that case the integer peak is
                    // used instead.
                    if (double.IsInfinity(myPosMax) || double.IsNaN(myPosMax))
                        posmax[rowCounter] = maxPosition;
                    else posmax[rowCounter] = myPosMax;
                }


            }
            catch (Exception)
            {
            }


            return posmax;
        }

        /// <summary>
        /// Column-wise mean over all rows, covering the first Sample_Size columns.
        /// </summary>
        public static double[] averageVector(double[,] Array)
        {

            //This function finds the average along the vertical axis and returns a horizontal (sampleSizex1) matrix. 
            double averageValue;
            double[] averageVector = new double[IdInlineProcessing.Sample_Size];
            //calculates the average value vector of the 2d matrix
            for (int l = 0; l < IdInlineProcessing.Sample_Size; l++)
            {
                averageValue = 0;
                for (int m = 0; m < IdInlineProcessing.ROI_Height; m++)
                {
                    averageValue += Array[m, l];
                }
                averageValue /= IdInlineProcessing.ROI_Height;

                averageVector[l] = averageValue;
            }
            return averageVector;
        }


        //-------------FFT ALGORITHM TECHNIC-------------------
        public class Complex
        {
            /// <summary>
            /// Minimal immutable complex number; every operation returns a new instance.
            /// </summary>
            double re;
            double im;

            // constructor
            public Complex(double real, double imag)
            {
                re = real;
                im = imag;
            }

            public string toString()
            {
                return re + " + " + im + "i";

            }

            public Complex plus(Complex b)
            {
                Complex a = this;
                double real = a.re + b.re;
                double imag = a.im + b.im;
                Complex sum = new Complex(real, imag);
                return sum;
            }

            public Complex minus(Complex b)
            {
                Complex a = this;
                double real = a.re - b.re;
                double imag = a.im - b.im;
                Complex diff = new Complex(real, imag);
                return diff;
            }

            public Complex times(Complex b)
            {
                Complex a = this;
                double real = a.re * b.re - a.im * b.im;
                double imag = a.re * b.im + a.im * b.re;
                Complex prod = new Complex(real, imag);
                return prod;
            }

            // magnitude
            public double abs()
            {
                return Math.Sqrt((re * re) + (im * im));
            }

        }

        /// <summary>
        /// Runs a recursive fast fourier transform on the vector and normalizes the magnitudes of its first half
        /// </summary>
        /// <param name="Vector">A 1D array of doubles||integers</param>
        /// <returns>Returns the normalized magnitudes of the transform</returns>
        public static double[] fftConversion(double[] Vector)
        {

            //This function sets up the data to be analyized and then normalizes it based off of the results of FFT()
            int length = Vector.Length;
            // Only the first half is kept, since the magnitudes of a real input mirror around
            // length / 2.
            int peakvalues = Vector.Length / 2;
            Complex[] Input_Data = new Complex[length];
            Complex[] fftResult = new Complex[length];


            double[] Final_Data = new double[peakvalues];


            for (int i = 0; i < length; i++)
            {
                Input_Data[i] = new Complex(Vector[i], 0);
            }

            // Reutrns 2D data of real || imaginary along the x-axis
            fftResult = fft(Input_Data);

            // Converts data into peak to peak difference
            for (int i = 0; i < peakvalues; i++)
            {
                // Each magnitude is divided by the zero-frequency (DC) magnitude. A zero DC gives
                // NaN.
                Final_Data[i] = fftResult[i].abs() / fftResult[0].abs();
            }

            double Normalized_Value;
            // Converts dataset into normalized based off of the highest value in the set
            Normalized_Value = Final_Data[0];
            for (int i = 0; i < peakvalues; i++)
            {
                Final_Data[i] = Final_Data[i] / Normalized_Value;
            }
            return Final_Data;
        }

        // x is a vector whose length is a power of 2
        public static Complex[] fft(Complex[] x)
        {
            // Recursive radix-2 transform. A length that is not a power of two only writes "error"
            // and then reads past the end of the array.
            int length = x.Length;
            Complex[] fftComplex = new Complex[length];

            // base case
            if (length == 1)
            {
                fftComplex[0] = x[0];
                return fftComplex;
            }

            // radix 2 Cooley-Tukey FFT
            if (length % 2 != 0)
            {
                Console.WriteLine("error");
            }

            Complex[] evenComplex = new Complex[length / 2];
            for (int k = 0; k < length / 2; k++)
            {
                evenComplex[k] = x[2 * k];
            }
            Complex[] even = fft(evenComplex);

            Complex[] oddComplex = new Complex[length / 2];
            for (int k = 0; k < length / 2; k++)
            {
                oddComplex[k] = x[2 * k + 1];
            }
            Complex[] odd = fft(oddComplex);

            // combine
            for (int k = 0; k < length / 2; k++)
            {
                // Twiddle factor e^(−2πik/n), the forward transform sign.
                double kth = -2 * k * Math.PI / length;
                Complex wk = new Complex(Math.Cos(kth), Math.Sin(kth));
                fftComplex[k] = even[k].plus(wk.times(odd[k]));
                // Butterfly step: the same product is added for the low half and subtracted for
                // the high half.
                fftComplex[k + length / 2] = even[k].minus(wk.times(odd[k]));
            }
            return fftComplex;

        }
    }
}
