/*
 * Splits an interleaved 24-bit image into three 8-bit grayscale bitmaps, one per byte position in
 * the pixel, and keeps them in the Plane properties after the call. ExecuteImpl first makes sure
 * each plane bitmap exists and can hold sourceSize at its Plane location. If not, it allocates a
 * new one with a gray palette. It then locks all three, passes them to the static ExecuteImpl, and
 * unlocks them in a finally block. The static overload works on data that is already locked and
 * does the split with one IPP call. Plane bitmaps persist across calls, so a caller can preset
 * them to reuse buffers or to receive the planes inside a larger image.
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
	/// Converts a 24-bit RGB image to 3 (8-bit) Planes. At the end of the operation,
	/// the 8-bit image planes are stored in Plane1Bmp, Plane2Bmp and Plane3Bmp members
	/// of the class.
	/// </summary>
	public class ConvertPixelsToPlanes : ImageOperationBase {
		private System.Drawing.Bitmap		m_Plane1Bmp;
		private System.Drawing.Bitmap		m_Plane2Bmp;
		private System.Drawing.Bitmap		m_Plane3Bmp;
		/// <summary>
		/// Top-left corner at which the channel is written inside each plane bitmap. The bitmap
		/// must reach Loc plus sourceSize in each direction, or it is replaced on the next run.
		/// </summary>
		private System.Drawing.Point		m_Plane1Loc							= System.Drawing.Point.Empty;
		private System.Drawing.Point		m_Plane2Loc							= System.Drawing.Point.Empty;
		private System.Drawing.Point		m_Plane3Loc							= System.Drawing.Point.Empty;

		public ConvertPixelsToPlanes() { }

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
			get  { return m_Plane3Bmp; }
			set	 { m_Plane3Bmp = value; }
		}
		public System.Drawing.Point Plane3Loc {
			get { return m_Plane3Loc; }
			set  { m_Plane3Loc = value; }
		}

		#region properties
		public override ImageOpOperandsType		OperandsType { get { return ImageOpOperandsType.Unary; } }
		/// <summary>
		/// Other, because the output goes to the plane bitmaps and not to the result BitmapData.
		/// </summary>
		public override ImageOpResultType		ResultType { get { return ImageOpResultType.Other; } }
		public override ImageOpOperationType	OperationType { get { return ImageOpOperationType.PixelData; } }
		#endregion

		public override void ExecuteImpl(BitmapData source1, BitmapData source2, Size sourceSize, Point source1Offset, Point source2Offset, BitmapData result, Point resultOffset) {
			BitmapData			plane1Data			= null;
			BitmapData			plane2Data			= null;
			BitmapData			plane3Data			= null;

			try {
				// An empty size means width and height are both zero. The size then runs from
				// resultOffset to the edge of result, so result must still be supplied. Example: a
				// 640x480 result with offset (10,20) gives 630x460.
				if (sourceSize.IsEmpty) {
					sourceSize.Width					= result.Width - resultOffset.X;
					sourceSize.Height					= result.Height - resultOffset.Y;
				}

				// Create Destination image buffers if of proper sizes
				if (m_Plane1Bmp == null || m_Plane1Bmp.Width < m_Plane1Loc.X + sourceSize.Width || m_Plane1Bmp.Height < m_Plane1Loc.Y + sourceSize.Height) {
					m_Plane1Bmp = new Bitmap(m_Plane1Loc.X + sourceSize.Width, m_Plane1Loc.Y + sourceSize.Height, PixelFormat.Format8bppIndexed);
					ColorPalette				palette			= m_Plane1Bmp.Palette;
					// Entry i is set to gray level i so byte values display as intensities. The
					// palette is then assigned back, because the Palette getter returns a copy.
					for (int i=0; i<256; i++) {
						palette.Entries[i]					= Color.FromArgb(i, i, i);
					}
					m_Plane1Bmp.Palette						= palette;
				}
				if (m_Plane2Bmp == null || m_Plane2Bmp.Width < m_Plane2Loc.X + sourceSize.Width || m_Plane2Bmp.Height < m_Plane2Loc.Y + sourceSize.Height) {
					m_Plane2Bmp = new Bitmap(m_Plane2Loc.X + sourceSize.Width, m_Plane2Loc.Y + sourceSize.Height, PixelFormat.Format8bppIndexed);
					ColorPalette				palette			= m_Plane2Bmp.Palette;
					for (int i=0; i<256; i++) {
						palette.Entries[i]					= Color.FromArgb(i, i, i);
					}
					m_Plane2Bmp.Palette						= palette;
				}
				if (m_Plane3Bmp == null || m_Plane3Bmp.Width < m_Plane3Loc.X + sourceSize.Width || m_Plane3Bmp.Height < m_Plane3Loc.Y + sourceSize.Height) {
					m_Plane3Bmp = new Bitmap(m_Plane3Loc.X + sourceSize.Width, m_Plane3Loc.Y + sourceSize.Height, PixelFormat.Format8bppIndexed);
					ColorPalette				palette			= m_Plane3Bmp.Palette;
					for (int i=0; i<256; i++) {
						palette.Entries[i]					= Color.FromArgb(i, i, i);
					}
					m_Plane3Bmp.Palette						= palette;
				}

				// The whole bitmap is locked, not just the target rectangle, so each Plane Loc
				// acts as an offset into the locked data.
				plane1Data									= m_Plane1Bmp.LockBits(new Rectangle(Point.Empty, m_Plane1Bmp.Size), ImageLockMode.ReadWrite, m_Plane1Bmp.PixelFormat);
				plane2Data									= m_Plane2Bmp.LockBits(new Rectangle(Point.Empty, m_Plane2Bmp.Size), ImageLockMode.WriteOnly, m_Plane2Bmp.PixelFormat);
				plane3Data									= m_Plane3Bmp.LockBits(new Rectangle(Point.Empty, m_Plane3Bmp.Size), ImageLockMode.WriteOnly, m_Plane3Bmp.PixelFormat);

				ExecuteImpl(source1, source1Offset, sourceSize, plane1Data, m_Plane1Loc, plane2Data, m_Plane2Loc, plane3Data, m_Plane3Loc);
			} finally {
				// Only planes whose LockBits succeeded are unlocked, so a failure while locking
				// plane 2 or 3 still releases the earlier locks.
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

		public static void ExecuteImpl(BitmapData sourceData, Point sourceLoc, Size sourceSize, BitmapData plane1Data, Point plane1Loc, BitmapData plane2Data, Point plane2Loc, BitmapData plane3Data, Point plane3Loc) {
			// All four formats are checked before any pointer is taken.
			if (sourceData.PixelFormat != PixelFormat.Format24bppRgb || plane1Data.PixelFormat != PixelFormat.Format8bppIndexed ||
				plane2Data.PixelFormat != PixelFormat.Format8bppIndexed || plane3Data.PixelFormat != PixelFormat.Format8bppIndexed) {
				throw new CaldaVelException("Pixel formats are incorrect, ConvertPixelsToPlanes image operation");
			}
			IntPtr				sourcePtr			= FastBitmap.GetPointer(sourceData, sourceLoc.X, sourceLoc.Y);
			IntPtr				plane1Ptr			= FastBitmap.GetPointer(plane1Data, plane1Loc.X, plane1Loc.Y);
			IntPtr				plane2Ptr			= FastBitmap.GetPointer(plane2Data, plane2Loc.X, plane2Loc.Y);
			IntPtr				plane3Ptr			= FastBitmap.GetPointer(plane3Data, plane3Loc.X, plane3Loc.Y);

			IntPtr[]			dstPlanes			= new IntPtr[] { plane1Ptr, plane2Ptr, plane3Ptr };
			// Plane 1 receives the first byte of each pixel, which is blue in Format24bppRgb
			// memory order; plane 2 gets green and plane 3 red. A single destination stride, that
			// of plane 1, is passed for all three planes, so the planes are expected to share one
			// row stride, as they do when they have equal widths.
			Intel.Ipp.ippiCopy_8u_C3P3R(sourcePtr, sourceData.Stride, dstPlanes, plane1Data.Stride, sourceSize);
		}
	}
}
