using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging.Intel;
using ConvertOper = CaldaVel.Common.Imaging.Intel.Ipp.ConvertOper;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public class ColorConvert : ImageOperationBase
	{
		private ConvertOper m_OperInput;
		private ConvertOper m_Oper = ConvertOper.Gray;
		private bool m_NegativeK = false;
		private bool m_Ucr = false;
		private double m_UcrThresh = 0.24f;

		public ColorConvert()
		{}

		public ColorConvert(ConvertOper Oper)
		{
			m_Oper = Oper;
		}


		public bool NegativeK
		{
			get
			{
				return m_NegativeK;
			}
			set
			{
				m_NegativeK = value;
			}
		}

		public bool Ucr
		{
			get
			{
				return m_Ucr;
			}
			set
			{
				m_Ucr = value;
			}
		}

		public double UcrThresh
		{
			get
			{
				return m_UcrThresh;
			}
			set
			{
				m_UcrThresh = value;
			}
		}

		public ConvertOper OperInput
		{
			get
			{
				return m_OperInput;
			}
			set
			{
				m_OperInput = value;
			}
		}

		public ConvertOper Oper
		{
			get
			{
				return m_Oper;
			}
			set
			{
				m_Oper = value;
			}
		}

		/// <summary>
		/// Operation type
		/// </summary>
		public override ImageOpOperandsType OperandsType
		{
			get
			{
				return ImageOpOperandsType.Unary;
			}
		}

		/// <summary>
		/// Result type
		/// </summary>
		public override ImageOpResultType ResultType
		{
			get
			{
				return ImageOpResultType.Image;
			}
		}

		/// <summary>
		/// Type of operation
		/// </summary>
		public override ImageOpOperationType OperationType
		{
			get
			{
				return ImageOpOperationType.PixelData;
			}
		}


		/// <summary>
		/// We should know this during initialization
		/// </summary>
		/// <param name="source1"></param>
		/// <param name="source2"></param>
		/// <param name="sourceSize"></param>
		/// <param name="resultOffset"></param>
		/// <returns></returns>
		protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset)
		{
			PixelFormat fmt = PixelFormat.Undefined;
			//
			// Determine conversion procedure from the pixel format
			//
			if (source1.PixelFormat == PixelFormat.Format24bppRgb)
			{
				m_OperInput = ConvertOper.Color;
				switch (m_Oper)
				{
						// These convert to color
					case ConvertOper.Color:
					case ConvertOper.RGB:
					case ConvertOper.HLS:
					case ConvertOper.CMY:
					case ConvertOper.yCbCr:
					case ConvertOper.hsv:
						fmt = PixelFormat.Format24bppRgb;
						break;
						// These convert to gray
					case ConvertOper.Gray:
					case ConvertOper.R:
					case ConvertOper.G:
					case ConvertOper.B:
					case ConvertOper.H:
					case ConvertOper.L:
					case ConvertOper.S:
					case ConvertOper.C:
					case ConvertOper.M:
					case ConvertOper.Y:
					case ConvertOper.K:
					case ConvertOper.y:
					case ConvertOper.Cb:
					case ConvertOper.Cr:
					case ConvertOper.h:
					case ConvertOper.s:
					case ConvertOper.v:
						fmt = PixelFormat.Format8bppIndexed;
						break;
					default:
						throw new CaldaVelException("Unsupported conversion from color in ColorConvert image operation");
				}
			}
			else if (source1.PixelFormat == PixelFormat.Format8bppIndexed)
			{
				m_OperInput = ConvertOper.Gray;
				switch (m_Oper)
				{
						// These convert to color
					case ConvertOper.Color:
					case ConvertOper.RGB:
						fmt = PixelFormat.Format24bppRgb;
						break;
						// These convert to gray
					case ConvertOper.Gray:
						fmt = PixelFormat.Format8bppIndexed;
						break;
					default:
						throw new CaldaVelException("Unsupported conversion from gray in ColorConvert image operation");
				}
			}
			return fmt;
		}


		/// <summary>
		/// Implement the operation
		/// </summary>
		/// <param name="source1"></param>
		/// <param name="source2"></param>
		/// <param name="sourceSize"></param>
		/// <param name="source1Offset"></param>
		/// <param name="source2Offset"></param>
		/// <param name="result"></param>
		/// <param name="resultOffset"></param>
		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset)
		{
			ExecuteImplStatic(source1, source2, sourceSize, source1Offset, source2Offset, result, resultOffset, m_OperInput, m_Oper, m_NegativeK, m_Ucr, m_UcrThresh);
		}


		/// <summary>
		/// This is a static version of the ExecuteImpl that can be called
		/// by other image op classes as well as being used internally.
		/// </summary>
		/// <param name="source1"></param>
		/// <param name="source2"></param>
		/// <param name="sourceSize"></param>
		/// <param name="source1Offset"></param>
		/// <param name="source2Offset"></param>
		/// <param name="result"></param>
		/// <param name="resultOffset"></param>
		public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize,
			Point source1Offset, Point source2Offset,
			BitmapData result, Point resultOffset,
			ConvertOper OperInput, ConvertOper Oper,
			bool negativeK, bool ucr, double ucrThresh)
		{
			// We do not support inplace for now because of the need to create temporary memory
			if (source1 == result)
				throw new CaldaVelException("Inplace operation is not supported for ColorConvert Image Operation");

			IntPtr ptrSource1 = FastBitmap.GetPointer(source1, source1Offset.X, source1Offset.Y);
			IntPtr ptrResult = FastBitmap.GetPointer(result, resultOffset.X, resultOffset.Y);
			Rectangle rectangleSrc = new Rectangle(source1Offset.X, source1Offset.Y, source1.Width, source1.Height);
			Rectangle rectangleDst = new Rectangle(resultOffset.X, resultOffset.Y, result.Width, result.Height);

			//
			// Determine conversion procedure from the pixel format
			//
			if (source1.PixelFormat == PixelFormat.Format24bppRgb)
			{
				switch (Oper)
				{
						// These convert to color
					case ConvertOper.Color:
					case ConvertOper.RGB:
						Ipp.ippiCopy_8u_C3R(ptrSource1, source1.Stride, ptrResult, result.Stride, sourceSize);
						break;
					case ConvertOper.CMY:
						Ipp.ippiNot_8u_C3R(ptrSource1, source1.Stride, ptrResult, result.Stride, sourceSize);
						break;
					case ConvertOper.K:
						ColorToK OpColorToK = new ColorToK();
						OpColorToK.NegativeK = negativeK;
						OpColorToK.Ucr = ucr;
						OpColorToK.UcrThresh = ucrThresh;
						OpColorToK.ExecuteImpl(source1, null, sourceSize, source1Offset, Point.Empty,
							result, resultOffset);
						break;
					case ConvertOper.HLS:
						Ipp.ippiRGBToHLS_8u_C3R(ptrSource1, source1.Stride, ptrResult, result.Stride, sourceSize);
						break;
					case ConvertOper.yCbCr:
						Ipp.ippiRGBToYCbCr_8u_C3R(ptrSource1, source1.Stride, ptrResult, result.Stride, sourceSize);
						break;
					case ConvertOper.hsv:
						Ipp.ippiRGBToHSV_8u_C3R(ptrSource1, source1.Stride, ptrResult, result.Stride, sourceSize);
						break;
						// These convert to gray
					case ConvertOper.R:
					case ConvertOper.G:
					case ConvertOper.B:
					case ConvertOper.C:
					case ConvertOper.M:
					case ConvertOper.Y:
						FastBitmap tempOut = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
						IntPtr ptrTemp = FastBitmap.GetPointer(tempOut.Bits, source1Offset.X, source1Offset.Y);
						FastBitmap tempGreen = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
						IntPtr ptrGreen = FastBitmap.GetPointer(tempGreen.Bits, source1Offset.X, source1Offset.Y);
						FastBitmap tempBlue = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
						IntPtr ptrBlue = FastBitmap.GetPointer(tempBlue.Bits, source1Offset.X, source1Offset.Y);
						IntPtr[] dstSplit = { ptrBlue, ptrGreen, ptrTemp };
						Ipp.ippiCopy_8u_C3P3R(ptrSource1, source1.Stride, dstSplit, tempOut.Bits.Stride, sourceSize);
						switch (Oper)
						{
							case ConvertOper.R:
								Ipp.ippiCopy_8u_C1R(ptrTemp, tempOut.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
							case ConvertOper.G:
								Ipp.ippiCopy_8u_C1R(ptrGreen, tempGreen.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
							case ConvertOper.B:
								Ipp.ippiCopy_8u_C1R(ptrBlue, tempBlue.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
							case ConvertOper.C:
								Ipp.ippiNot_8u_C1R(ptrTemp, tempOut.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
							case ConvertOper.M:
								Ipp.ippiNot_8u_C1R(ptrGreen, tempGreen.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
							case ConvertOper.Y:
								Ipp.ippiNot_8u_C1R(ptrBlue, tempBlue.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
						}
						tempOut.Dispose();
						tempGreen.Dispose();
						tempBlue.Dispose();
						break;
					case ConvertOper.Gray:
						float[] colorConvFactors = { 0.114f, 0.587f, 0.299f };
						Ipp.ippiColorToGray_8u_C3C1R(ptrSource1, source1.Stride, ptrResult, result.Stride, sourceSize, colorConvFactors);
						break;
					case ConvertOper.H:
					case ConvertOper.L:
					case ConvertOper.S:
						FastBitmap tempHLS = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format24bppRgb);
						IntPtr ptrHLS = FastBitmap.GetPointer(tempHLS.Bits, source1Offset.X, source1Offset.Y);
						Ipp.ippiRGBToHLS_8u_C3R(ptrSource1, source1.Stride, ptrHLS, tempHLS.Bits.Stride, sourceSize);
						FastBitmap tempH = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
						IntPtr ptrH = FastBitmap.GetPointer(tempH.Bits, source1Offset.X, source1Offset.Y);
						FastBitmap tempL = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
						IntPtr ptrL = FastBitmap.GetPointer(tempL.Bits, source1Offset.X, source1Offset.Y);
						FastBitmap tempS = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
						IntPtr ptrS = FastBitmap.GetPointer(tempS.Bits, source1Offset.X, source1Offset.Y);
						IntPtr[] split = { ptrH, ptrL, ptrS };
						Ipp.ippiCopy_8u_C3P3R(ptrHLS, tempHLS.Bits.Stride, split, tempH.Bits.Stride, sourceSize);
						switch (Oper)
						{
							case ConvertOper.H:
								Ipp.ippiCopy_8u_C1R(ptrH, tempH.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
							case ConvertOper.L:
								Ipp.ippiCopy_8u_C1R(ptrL, tempL.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
							case ConvertOper.S:
								Ipp.ippiCopy_8u_C1R(ptrS, tempS.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
						}
						tempHLS.Dispose();
						tempH.Dispose();
						tempL.Dispose();
						tempS.Dispose();
						break;
					case ConvertOper.y:
					case ConvertOper.Cb:
					case ConvertOper.Cr:
						FastBitmap tempYCbCr = CreateTemporaryBitmap(source1.Width,
							source1.Height,
							PixelFormat.Format24bppRgb);
						IntPtr ptrYCbCr = FastBitmap.GetPointer(tempYCbCr.Bits, source1Offset.X, source1Offset.Y);
						Ipp.ippiRGBToYCbCr_8u_C3R(ptrSource1, source1.Stride, ptrYCbCr, tempYCbCr.Bits.Stride, sourceSize);
						FastBitmap tempY = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
						IntPtr ptrY = FastBitmap.GetPointer(tempY.Bits, source1Offset.X, source1Offset.Y);
						FastBitmap tempCb = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
						IntPtr ptrCb = FastBitmap.GetPointer(tempCb.Bits, source1Offset.X, source1Offset.Y);
						FastBitmap tempCr = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
						IntPtr ptrCr = FastBitmap.GetPointer(tempCr.Bits, source1Offset.X, source1Offset.Y);
						IntPtr[] splitYCbCr = { ptrY, ptrCb, ptrCr };
						Ipp.ippiCopy_8u_C3P3R(ptrYCbCr, tempYCbCr.Bits.Stride, splitYCbCr, tempY.Bits.Stride, sourceSize);
						switch (Oper)
						{
							case ConvertOper.y:
								Ipp.ippiCopy_8u_C1R(ptrY, tempY.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
							case ConvertOper.Cb:
								Ipp.ippiCopy_8u_C1R(ptrCb, tempCb.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
							case ConvertOper.Cr:
								Ipp.ippiCopy_8u_C1R(ptrCr, tempCr.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
						}
						tempYCbCr.Dispose();
						tempY.Dispose();
						tempCb.Dispose();
						tempCr.Dispose();
						break;
					case ConvertOper.h:
					case ConvertOper.s:
					case ConvertOper.v:
						FastBitmap tempHSV = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format24bppRgb);
						IntPtr ptrHSV = FastBitmap.GetPointer(tempHSV.Bits, source1Offset.X, source1Offset.Y);
						Ipp.ippiRGBToHSV_8u_C3R(ptrSource1, source1.Stride, ptrHSV, tempHSV.Bits.Stride, sourceSize);
						FastBitmap temph = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
						IntPtr ptrh = FastBitmap.GetPointer(temph.Bits, source1Offset.X, source1Offset.Y);
						FastBitmap temps = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
						IntPtr ptrs = FastBitmap.GetPointer(temps.Bits, source1Offset.X, source1Offset.Y);
						FastBitmap tempv = CreateTemporaryBitmap(source1.Width, source1.Height, PixelFormat.Format8bppIndexed);
						IntPtr ptrv = FastBitmap.GetPointer(tempv.Bits, source1Offset.X, source1Offset.Y);
						IntPtr[] splitHSV = { ptrh, ptrs, ptrv };
						Ipp.ippiCopy_8u_C3P3R(ptrHSV, tempHSV.Bits.Stride, splitHSV, temph.Bits.Stride, sourceSize);
						switch (Oper)
						{
							case ConvertOper.h:
								Ipp.ippiCopy_8u_C1R(ptrh, temph.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
							case ConvertOper.s:
								Ipp.ippiCopy_8u_C1R(ptrs, temps.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
							case ConvertOper.v:
								Ipp.ippiCopy_8u_C1R(ptrv, tempv.Bits.Stride, ptrResult, result.Stride, sourceSize);
								break;
						}
						tempHSV.Dispose();
						temph.Dispose();
						temps.Dispose();
						tempv.Dispose();
						break;
					default:
						throw new CaldaVelException("Unsupported conversion in ColorConvert image operation");
				}
			}
			else if (source1.PixelFormat == PixelFormat.Format8bppIndexed)
			{
				switch (Oper)
				{
					case ConvertOper.Gray:
						Ipp.ippiCopy_8u_C1R(ptrSource1, source1.Stride, ptrResult, result.Stride, sourceSize);
						break;
					default:
						IntPtr[] dstP3 = { ptrSource1, ptrSource1, ptrSource1 };
						Ipp.ippiCopy_8u_P3C3R(dstP3, source1.Stride, ptrResult, result.Stride, sourceSize);
						break;
				}
			}
			else
				throw new CaldaVelException("Unsupported pixel type {0} in ColorConvert image operation", source1.PixelFormat);
		}
	}
}
