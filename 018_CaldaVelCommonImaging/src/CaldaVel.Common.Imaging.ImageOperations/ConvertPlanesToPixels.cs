/*
 * Interleaves three 8-bit planes into a 24-bit image, the inverse of ConvertPixelsToPlanes. The
 * planes come from the Plane bitmaps, set through the constructor or the properties before
 * execution. The base class sizes the result through GetResultSize and GetResultPixelFormat, which
 * make it a 24-bit image as large as Plane1Bmp. ExecuteImpl locks the three planes and passes them
 * with the result to the static overload, which checks formats and makes one IPP call; the planes
 * are unlocked in a finally block. ExecuteImpl does not read source1 or source2.
 */
namespace CaldaVel.Common.Imaging.ImageOperations {
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Text;

	using CaldaVel.Common;
	using CaldaVel.Common.Imaging;
	using CaldaVel.Common.Imaging.Intel;

	/// <summary>
	/// Converts 3 8-bit planes to a 24-bit RGB image. The 8-bit image planes are to be specified in
	/// Plane1Bmp, Plane2Bmp and Plane3Bmp members of the class. And the Resulting 24-bit image is
	/// stored in the Result Bitmap.
	/// </summary>
	public class ConvertPlanesToPixels : ImageOperationBase {
		private System.Drawing.Bitmap		m_Plane1Bmp;
		private System.Drawing.Bitmap		m_Plane2Bmp;
		private System.Drawing.Bitmap		m_Plane3Bmp;
		private System.Drawing.Point		m_Plane1Loc							= System.Drawing.Point.Empty;
		private System.Drawing.Point		m_Plane2Loc							= System.Drawing.Point.Empty;
		private System.Drawing.Point		m_Plane3Loc							= System.Drawing.Point.Empty;

		public ConvertPlanesToPixels() { }

		/// <summary>
		/// Stores the plane bitmaps by reference. Their Loc values stay at Point.Empty until set.
		/// </summary>
		public ConvertPlanesToPixels(Bitmap plane1Bmp, Bitmap plane2Bmp, Bitmap plane3Bmp) {
			m_Plane1Bmp							= plane1Bmp;
			m_Plane2Bmp							= plane2Bmp;
			m_Plane3Bmp							= plane3Bmp;
		}

		public System.Drawing.Bitmap Plane1Bmp {
			get { return m_Plane1Bmp; }
			set { m_Plane1Bmp = value; }
		}
		public System.Drawing.Point Plane1Loc {
			get { return m_Plane1Loc; }
			set { m_Plane1Loc = value; }
		}
		public System.Drawing.Bitmap Plane2Bmp {
			get { return m_Plane2Bmp; }
			set { m_Plane2Bmp = value; }
		}
		public System.Drawing.Point Plane2Loc {
			get { return m_Plane2Loc; }
			set { m_Plane2Loc = value; }
		}
		public System.Drawing.Bitmap Plane3Bmp {
			get { return m_Plane3Bmp; }
			set { m_Plane3Bmp = value; }
		}
		public System.Drawing.Point Plane3Loc {
			get { return m_Plane3Loc; }
			set { m_Plane3Loc = value; }
		}

		#region properties
		/// <summary>
		/// Inputs are the plane bitmaps held by the instance, not source1 or source2.
		/// </summary>
		public override ImageOpOperandsType		OperandsType { get { return ImageOpOperandsType.Other; } }
		public override ImageOpResultType		ResultType { get { return ImageOpResultType.Image; } }
		public override ImageOpOperationType	OperationType { get { return ImageOpOperationType.PixelData; } }
		#endregion

		/// <summary>
		/// The result takes Plane1Bmp's full size and ignores Plane1Loc and sourceSize. Plane1Bmp
		/// must be set by now, or the property access throws NullReferenceException.
		/// </summary>
		protected override System.Drawing.Size GetResultSize(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset) {
			Size			size		= Size.Empty;

			size.Width					= Plane1Bmp.Width;
			size.Height					= Plane1Bmp.Height;

			return size;
		}

		protected override PixelFormat GetResultPixelFormat(BitmapData source1, BitmapData source2, Size sourceSize, Point resultOffset) {
			return PixelFormat.Format24bppRgb;
		}

		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			BitmapData			plane1Data			= null;
			BitmapData			plane2Data			= null;
			BitmapData			plane3Data			= null;

			try {
				// An empty size runs from resultOffset to the edge of result. Example: a 320x240
				// result with offset (0,40) gives 320x200.
				if (sourceSize.IsEmpty) {
					sourceSize.Width					= result.Width - resultOffset.X;
					sourceSize.Height					= result.Height - resultOffset.Y;
				}

				// Each plane is locked over its whole size so its Loc acts as an offset into the
				// locked data. If a plane is null, its LockBits call throws, and the finally
				// releases only the planes already locked.
				plane1Data									= m_Plane1Bmp.LockBits(new Rectangle(Point.Empty, m_Plane1Bmp.Size), ImageLockMode.ReadWrite, m_Plane1Bmp.PixelFormat);
				plane2Data									= m_Plane2Bmp.LockBits(new Rectangle(Point.Empty, m_Plane2Bmp.Size), ImageLockMode.ReadOnly, m_Plane2Bmp.PixelFormat);
				plane3Data									= m_Plane3Bmp.LockBits(new Rectangle(Point.Empty, m_Plane3Bmp.Size), ImageLockMode.ReadOnly, m_Plane3Bmp.PixelFormat);

				ExecuteImpl(plane1Data, m_Plane1Loc, plane2Data, m_Plane2Loc, plane3Data, m_Plane3Loc, result, resultOffset, sourceSize);
			} finally {
				if (plane1Data != null) {
					m_Plane1Bmp.UnlockBits(plane1Data);
				}
				if (plane2Data != null) {
					m_Plane2Bmp.UnlockBits(plane2Data);
				}
				if (plane3Data != null) {
					m_Plane3Bmp.UnlockBits(plane3Data);
				}
			}
		}

		/// <summary>
		/// dstSize governs both reading the planes and writing the result, so each plane must hold
		/// dstSize starting at its Loc.
		/// </summary>
		public static void ExecuteImpl(BitmapData plane1Data, Point plane1Loc, BitmapData plane2Data, Point plane2Loc, BitmapData plane3Data, Point plane3Loc, BitmapData resultData, Point resultLoc, Size dstSize) {
			if (plane1Data.PixelFormat != PixelFormat.Format8bppIndexed || plane2Data.PixelFormat != PixelFormat.Format8bppIndexed
				|| plane3Data.PixelFormat != PixelFormat.Format8bppIndexed || resultData.PixelFormat != PixelFormat.Format24bppRgb) {
				throw new CaldaVelException("Pixel formats are incorrect, ConvertPlaneToPixels image operation");
			}
			IntPtr				plane1Ptr			= FastBitmap.GetPointer(plane1Data, plane1Loc.X, plane1Loc.Y);
			IntPtr				plane2Ptr			= FastBitmap.GetPointer(plane2Data, plane2Loc.X, plane2Loc.Y);
			IntPtr				plane3Ptr			= FastBitmap.GetPointer(plane3Data, plane3Loc.X, plane3Loc.Y);
			IntPtr				resultPtr			= FastBitmap.GetPointer(resultData, resultLoc.X, resultLoc.Y);

			// Convert the planes
			IntPtr[]			srcPlanes			= new IntPtr[] { plane1Ptr, plane2Ptr, plane3Ptr };
			// Plane 1's stride is used for all three planes. Plane 1 lands in the first byte of
			// each result pixel, which is blue in Format24bppRgb memory order, so a split followed
			// by this call puts every byte back in its position.
			Intel.Ipp.ippiCopy_8u_P3C3R(srcPlanes, plane1Data.Stride, resultPtr, resultData.Stride, dstSize);
		}
	}
}
