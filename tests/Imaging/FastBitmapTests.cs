using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common.Imaging;
using Xunit;

using static CaldaVel.Tests.Imaging.ImagingTestImages;

namespace CaldaVel.Tests.Imaging
{
	public class FastBitmapTests
	{
		[Fact]
		public void CropFrom_ConvertsColourToGreyAndClipsToTheDestination()
		{
			using (Bitmap colour = Color24(8, 6, (x, y) => Color.FromArgb(10 * x, 20 * y, 100)))
			using (FastBitmap grey = new FastBitmap(8, 6, PixelFormat.Format8bppIndexed))
			using (FastBitmap corner = new FastBitmap(4, 4, PixelFormat.Format24bppRgb))
			{
				// Rectangle.Empty copies the whole source, and the 24-bit pixels become 8-bit
				// grey.
				grey.CropFrom(colour, Rectangle.Empty);
				// The source area (5,4,6,6) runs past the 8 x 6 image, so only columns 5-7 and
				// rows 4-5 arrive, at (1,1) to (3,2); other destination cells stay 0.
				corner.CropFrom(colour, new Rectangle(5, 4, 6, 6), new Point(1, 1));

				// Source (3,2) is R 30, G 40, B 100: (8970 + 23480 + 11400 + 500) / 1000 = 44.
				Assert.Equal((299 * 30 + 587 * 40 + 114 * 100 + 500) / 1000, At(grey, 3, 2));
				Assert.Equal(10 * 7, At(corner, 3, 2, 2)); // source (7,5) lands at (3,2)
				Assert.Equal(0, At(corner, 3, 3, 2));      // nothing below the source's last row
				Assert.Equal(0, At(corner, 0, 0, 0));
			}
		}

		[Fact]
		public void GetPointer_OneBitImage_PointsAtTheByteHoldingThePixel()
		{
			using (Bitmap bits = new Bitmap(16, 1, PixelFormat.Format1bppIndexed))
			{
				BitmapData data = bits.LockBits(new Rectangle(0, 0, 16, 1), ImageLockMode.ReadOnly, bits.PixelFormat);
				try
				{
					// At one bit per pixel, pixels 0-7 share the first byte and 8-15 the second.
					Assert.Equal(data.Scan0, FastBitmap.GetPointer(data, 3, 0));
					Assert.Equal(System.IntPtr.Add(data.Scan0, 1), FastBitmap.GetPointer(data, 12, 0));
				}
				finally
				{
					bits.UnlockBits(data);
				}
			}
		}
	}
}
