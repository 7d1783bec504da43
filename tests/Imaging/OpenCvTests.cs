using System;
using System.Drawing;

using CaldaVel.Common.Imaging;
using Xunit;

using static CaldaVel.Tests.Imaging.ImagingTestImages;

namespace CaldaVel.Tests.Imaging
{
	public class OpenCvTests
	{
		[Fact]
		public void FindContours_OutermostObjectsWithRotatedRectangles()
		{
			// A ring (frame 100 x 60 at 20,20) holding a dot, and a bar turned by 30 degrees elsewhere
			double a = 30 * Math.PI / 180;
			// The frame is 5 pixels thick; the dot lies inside it, and the bar is centred at
			// (160,60).
			using (FastBitmap image = FastGray(200, 120, (x, y) =>
			{
				bool frame = x >= 20 && x < 120 && y >= 20 && y < 80 && !(x >= 25 && x < 115 && y >= 25 && y < 75);
				bool dot = x >= 60 && x < 64 && y >= 45 && y < 49;
				double u = (x - 160) * Math.Cos(a) + (y - 60) * Math.Sin(a), v = -(x - 160) * Math.Sin(a) + (y - 60) * Math.Cos(a);
				bool bar = Math.Abs(u) <= 20 && Math.Abs(v) <= 5;
				return (byte)(frame || dot || bar ? 255 : 0);
			}))
			{
				ContourInfo[] external = OpenCv.FindContours(image.Bits.Scan0, image.Bits.Stride, image.Size);
				ContourInfo[] all = OpenCv.FindContours(image.Bits.Scan0, image.Bits.Stride, image.Size, ContourRetrievalMode.List, ContourApproximationMethod.Simple);

				// Called with no mode, only outermost contours are returned, so the dot is left
				// out; List mode returns three contours.
				Assert.Equal(2, external.Length);
				Assert.Equal(3, all.Length);
				// Contours come in the raster order of their first pixel: the ring's top row, 20,
				// comes before the bar's.
				ContourInfo ring = external[0], bar = external[1];
				Assert.Equal(new Rectangle(20, 20, 100, 60), ring.BoundingRect);
				Assert.Equal(0f, ring.Angle);
				// The ring covers 100 x 60 pixels, but its rectangle runs between pixel centres,
				// hence 99 x 59.
				Assert.Equal(new SizeF(99, 59), ring.Size);
				Assert.Equal(30, bar.Angle, 0);
				// |u| <= 20 and |v| <= 5 make the bar 41 x 11 pixels; the ranges allow for
				// rasterisation.
				Assert.InRange(bar.Size.Width, 39, 42);
				Assert.InRange(bar.Size.Height, 9, 12);
				Assert.Equal(160, bar.Center.X, 0);
				Assert.Equal(60, bar.Center.Y, 0);
			}
		}

		[Fact]
		public void DrawContours_FillsEachOutermostObjectWithItsHoles()
		{
			// Two rings; a dot inside the first comes, in raster order, before the second
			using (FastBitmap image = FastGray(200, 120, (x, y) =>
			{
				bool first = x >= 10 && x < 90 && y >= 10 && y < 90 && !(x >= 15 && x < 85 && y >= 15 && y < 85);
				bool dot = x >= 40 && x < 44 && y >= 20 && y < 24;
				bool second = x >= 110 && x < 190 && y >= 30 && y < 110 && !(x >= 115 && x < 185 && y >= 35 && y < 105);
				return (byte)(first || dot || second ? 255 : 0);
			}))
			{
				// Thickness -1 fills each outermost contour, hole included, with grey; (100,50)
				// lies between the rings and stays 0.
				OpenCv.DrawContours(image.Bits.Scan0, image.Bits.Stride, image.Size, ContourRetrievalMode.External, ContourApproximationMethod.None, Color.FromArgb(128, 128, 128), -1);

				Assert.Equal(128, At(image, 50, 50));
				Assert.Equal(128, At(image, 150, 70));
				Assert.Equal(0, At(image, 100, 50));
			}
		}
	}
}
