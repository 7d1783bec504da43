using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	/// <summary>
	/// Hit-or-Miss is a combination of erosion and complement operations.
	/// </summary>
	/// <remarks>
	/// <para>The HitOrMiss operation uses erosion operation and its complement (inverse) to find positions in source image which
	/// completely satisfy source image mask.</para> 
	/// 
	/// <para>Sample usage:</para>
	/// <code>
	/// HitOrMiss hitOrMiss = new HitOrMiss( new byte[3, 3] { { 1, 1, 1 },
	///                                                       { 0, 1, 0 },
	///                                                       { 0, 0, 0 } } );
	/// hitOrMiss.Execute( srcImg, ref dstImg );
	/// </code>
	/// </remarks>
	public class HitOrMiss : ImageOperationBase
    {
        #region Properties
        private byte[,] m_mask;

        /// <summary>
        /// Byte matrix defining the mask.
        /// </summary>
        /// <value>Byte matrix.</value>
        public byte[,] Mask { get { return m_mask; } set { m_mask = value; } }
        #endregion

        /// <summary>
        /// Initializes a new instance of <see cref="HitOrMiss"/> class.
        /// </summary>
        /// <param name="mask">Definition of the mask. Rows and columns are determined from the
        /// matrix, the mask should always be odd rows/columns count (3x3 or 5x5).</param>
        public HitOrMiss( byte[,] mask ) { m_mask = mask; }

        #region ImageOperationBase properties
        public override ImageOpOperandsType OperandsType { get { return ImageOpOperandsType.Unary; } }

        public override ImageOpResultType ResultType { get { return ImageOpResultType.Image; } }

        public override ImageOpOperationType OperationType { get { return ImageOpOperationType.PixelData; } }
        #endregion

        #region Methods overrides
        public override void ExecuteImpl( BitmapData source1, BitmapData source2, Size sourceSize, 
                                          Point source1Offset, Point source2Offset, 
                                          BitmapData result, Point resultOffset )
        {
	        ExecuteImplStatic( source1, source2, sourceSize, source1Offset, source2Offset,
		        result, resultOffset, m_mask );
        }

		/// <summary>
		/// Marks pixels where the mask fits the source and where the complement of the mask, with a
		/// one-pixel border, fits the inverted source. Both images must be 8-bit.
		/// </summary>
		public static void ExecuteImplStatic(BitmapData source1, BitmapData source2, Size sourceSize,
			Point source1Offset, Point source2Offset,
			BitmapData result, Point resultOffset,
			byte[,] mask)
		{
			if (source1.PixelFormat != PixelFormat.Format8bppIndexed)
			{
				throw new CaldaVelException("Source image must be a gray (8-bit) image.");
			}
			if (result.PixelFormat != PixelFormat.Format8bppIndexed)
			{
				throw new CaldaVelException("Result image must be a gray (8-bit) image.");
			}

			// Dimension 0 of the mask is used as width and dimension 1 as height. The anchor is
			// the centre, (1, 1) for 3 × 3.
			Size erosionMaskSize = new Size(mask.GetLength(0), mask.GetLength(1));
			Point erosionMaskAnchor = new Point((int) Math.Floor(erosionMaskSize.Width/2f), (int) Math.Floor(erosionMaskSize.Height/2f));
			Rectangle sourceImageROI = new Rectangle(source1Offset, sourceSize);
			Rectangle scratchROI = new Rectangle(Point.Empty, sourceSize);

			// Generate inverted Hit-or-Miss kernel

			byte[,] maskIHoM = new byte[mask.GetLength(0) + 2, mask.GetLength(1) + 2];
			// The complement kernel is two larger than the mask: a border of 1s, and 1 wherever
			// the mask is 0. A 3 × 3 mask gives 5 × 5 with anchor (2, 2), and row {0, 1, 0}
			// becomes {1, 1, 0, 1, 1}.
			for (int i = 0; i < maskIHoM.GetLength(0); i++)
			{
				for (int j = 0; j < maskIHoM.GetLength(1); j++)
				{
					if (i == 0 || j == 0 || i == maskIHoM.GetLength(0) - 1 || j == maskIHoM.GetLength(1) - 1)
					{
						maskIHoM[i, j] = 1;
					}
					else
					{
						if (mask[i - 1, j - 1] > 0)
						{
							maskIHoM[i, j] = 0;
						}
						else
						{
							maskIHoM[i, j] = 1;
						}
					}
				}
			}
			Size erosionMaskIHoMSize = new Size(maskIHoM.GetLength(0), maskIHoM.GetLength(1));
			Point erosionMaskIHoMAnchor = new Point((int) Math.Floor(erosionMaskIHoMSize.Width/2f), (int) Math.Floor(erosionMaskIHoMSize.Height/2f));

			// HoM
			FastBitmap bmpHOM = new FastBitmap(sourceSize.Width, sourceSize.Height, source1.PixelFormat);
			// The first erosion reads the source region and writes to a scratch bitmap of
			// sourceSize at the origin. All scratch results share that origin, so they line up for
			// the AND.
			ImageOp.Erode.Execute(source1, new Rectangle(0, 0, source1.Width, source1.Height), sourceImageROI,
				bmpHOM.Bits, scratchROI, scratchROI,
				ref mask, erosionMaskSize, erosionMaskAnchor);

			// invert image
			FastBitmap bmpSourceInverted = new FastBitmap(sourceSize.Width, sourceSize.Height, source1.PixelFormat);
			Arith1 arith1 = new Arith1(Intel.Ipp.Arith1Oper.Neg);
			// The second erosion runs on an inverted copy of the source region, so the complement
			// kernel tests the pixels that must be off.
			arith1.Execute(source1, null, sourceSize, source1Offset, Point.Empty, bmpSourceInverted.Bits, Point.Empty);

			// IHoM
			FastBitmap bmpIHOM = new FastBitmap(sourceSize.Width, sourceSize.Height, source1.PixelFormat);
			ImageOp.Erode.Execute(bmpSourceInverted.Bits, scratchROI, scratchROI,
				bmpIHOM.Bits,            //destination,
				scratchROI,              // destinationOffset
				scratchROI,              // destinationSize
				ref maskIHoM,            // kernel
				erosionMaskIHoMSize,     // kernelSize
				erosionMaskIHoMAnchor);  // kernelAnchor

			// combine it
			Logic2 logic2 = new Logic2(Intel.Ipp.Logic2Oper.And);
			// Only pixels set by both erosions reach the result, which is written at resultOffset.
			logic2.Execute(bmpHOM.Bits, bmpIHOM.Bits, 
				sourceSize, Point.Empty, Point.Empty, result, resultOffset);

			// cleanup
			bmpSourceInverted.Dispose();
			// Three scratch bitmaps are made on every call and released here.
			bmpIHOM.Dispose();
			bmpHOM.Dispose();
		}
        #endregion
    }
}
