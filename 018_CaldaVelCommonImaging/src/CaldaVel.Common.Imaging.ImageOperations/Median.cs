/*
 * Estimates the median of an 8-bit gray image, or of each channel of a 24-bit image, from a
 * Histogram of the region. It stores one or three doubles in Result. Bin 0 is left out of the
 * counts, so zero-valued pixels take no part, and a channel whose pixels are all zero gets median
 * 0. The value is interpolated linearly inside the first bin where the running count exceeds half
 * the non-zero total, so it can be fractional.
 */
using System;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.Intel;
using System.Drawing;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class Median : ImageOperationBase
	{
        // Median values
        private double[] m_Median;


        #region Constructors

		public Median()
		{
		}

        #endregion


        #region GenericOperand properties

        /// <summary>
        /// Holds the last computed medians: index 0 for gray, or indices 0 to 2 for the three
        /// colour channels.
        /// </summary>
        public double[] Result
        {
            get
            {
                return m_Median;
            }

            set
            {
                m_Median = value;
            }
        }

        #endregion

        public override ImageOpOperandsType OperandsType
        {
            get
            {
                return ImageOpOperandsType.Unary;
            }
        }

        public override ImageOpResultType ResultType
        {
            get
            {
                return ImageOpResultType.Other;
            }
        }

        public override ImageOpOperationType OperationType
        {
            get
            {
                return ImageOpOperationType.None;
            }
        }
        public unsafe override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
        {
            // The field is passed by ref, so the static overload can fill or replace the array in
            // place.
            ExecuteImpl(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, ref m_Median);
        }


        #region Global Static ExecuteImpl

        public unsafe static void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset,
            BitmapData result, Point resultOffset, ref double[] median)
        {
            IntPtr source1ptr = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
            IntPtr source2ptr = IntPtr.Zero;
            
            if (source2 != null)
                source2ptr = FastBitmap.GetPointer(source2, source2Offset.X, source2Offset.Y);
            

            // A new Histogram is created on each call. source2, result and the offsets are handed
            // to it unchanged.
            Histogram getHistogram = new Histogram();
            
            switch (source1.PixelFormat)
            {
                case PixelFormat.Format8bppIndexed:
                    {
                        // An existing array of any length is reused, and only element 0 is
                        // written.
                        if (median == null)
                        median = new double[1] ;
                        
                        getHistogram.Execute(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);

                        // if there are no pixels
                        if (getHistogram.Data[0][0] == sourceSize.Width * sourceSize.Height)
                        {
                            median[0] = 0;
                            break;
                        }
                        
                        //sum total histogram values
                        int sumHist = 0;
                        for (int i = 1; i < getHistogram.Data[0].Length; i++)
                        {
                            sumHist = sumHist + getHistogram.Data[0][i];
                        }
                        // get the Middle Value
                        int halfValue = sumHist / 2; 

                        //sum total histogram values - only until the halfValue
                        sumHist = 0;
                        int finalIndex = getHistogram.Data[0].Length;
                        // Walk the bins until the running count exceeds halfValue. Example: counts
                        // of 2, 4 and 4 in bins 1 to 3 give a total of 10 and a halfValue of 5.
                        // Bin 2 reaches 6, so finalIndex is 2 and the median is (2-1) +
                        // (5-(6-4))/4 = 1.75.
                        for (int i = 1; i < getHistogram.Data[0].Length; i++)
                        {
                            sumHist = sumHist + getHistogram.Data[0][i];

                            // if the sum of the histogram > halfValue
                            if (sumHist > halfValue)  
                            {
                                finalIndex = i;
                                break;
                            }

                        }
                        // (finalIndex - 1) because of the start of the for (i = 1)
                        median[0] = (finalIndex - 1) + (halfValue - (sumHist - getHistogram.Data[0][finalIndex])) / ((double)getHistogram.Data[0][finalIndex]);
                        
                        if (median[0] < 0)
                            median[0] = 0;
                        
                        break;
                    }
                case PixelFormat.Format24bppRgb:
                    {
                        // Replaced only if null or shorter than 3, so a one-element array left
                        // over from a gray run is reallocated.
                        if (median == null || median.Length < 3)
                            median = new double[3];
                        
                        getHistogram.Execute(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset);

                        // Each channel k is handled independently, with the same steps as the gray
                        // case.
                        for (int k = 0; k < 3; k++)
                        {
                            // if there are no pixels
                            if (getHistogram.Data[k][0] == sourceSize.Width * sourceSize.Height)
                            {
                                median[k] = 0;
                                continue;
                            }
                            
                            //sum total histogram values
                            int sumHist = 0;
                            for (int i = 1; i < getHistogram.Data[k].Length; i++)
                            {
                                sumHist = sumHist + getHistogram.Data[k][i];
                            }
                            // get the Middle Value
                            int halfValue = sumHist / 2;
                            
                            //sum total histogram values - only until the halfValue
                            sumHist = 0;
                            int finalIndex = getHistogram.Data[k].Length;
                            for (int i = 1; i < getHistogram.Data[k].Length; i++)
                            {
                                sumHist = sumHist + getHistogram.Data[k][i];

                                // if the sum of the histogram > halfValue
                                if (sumHist > halfValue)
                                {
                                    finalIndex = i;
                                    break;
                                }

                            }
                            // (finalIndex - 1) because of the start of the for (i = 1)
                            median[k] = (finalIndex - 1) + (halfValue - (sumHist - getHistogram.Data[k][finalIndex])) / ((double)getHistogram.Data[k][finalIndex]);
                            
                            if (median[k] < 0)
                                median[k] = 0;
                        }
                        break;
                    }
                default:
                    {
                        // Only 8-bit indexed and 24-bit formats are handled.
                        throw new CaldaVelException("Unsupported pixel type {0} in Median image operation", source1.PixelFormat);
                    }
            }
        }

        #endregion Global Static ExecuteImpl

	}
}
