using System.Drawing;

using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.ImageOperations;
using CaldaVel.Common.Imaging.Intel;
using Xunit;

using static CaldaVel.Tests.Imaging.ImagingTestImages;

namespace CaldaVel.Tests.Imaging
{
	public class ImageOperationTests
	{
		[Fact]
		public void OperationClasses_ComputeExactPixels()
		{
			using (FastBitmap a = FastGray(5, 4, (x, y) => (byte)(40 * x + 10 * y)))
			using (FastBitmap b = FastGray(5, 4, (x, y) => (byte)(100 + y)))
			{
				FastBitmap sum = null, diff = null, and = null, mirrored = null;
				// Each Execute creates its result when the ref argument is null, so the results
				// are disposed by hand at the end.
				new Arith2(Ipp.Arith2Oper.Add, 0).Execute(a, b, ref sum);
				new Arith2(Ipp.Arith2Oper.AbsDiff, 0).Execute(a, b, ref diff);
				new Logic2(Ipp.Logic2Oper.And).Execute(a, b, ref and);
				new Mirror(Axis.Horizontal).Execute(a, ref mirrored);
				MeanStdDev stats = new MeanStdDev();
				stats.Execute(b);

				Assert.Equal(40 * 1 + 10 * 2 + 102, At(sum, 1, 2));
				Assert.Equal(255, At(sum, 4, 3)); // 160 + 30 + 103 saturates
				Assert.Equal(100 - 40, At(diff, 1, 0));
				Assert.Equal((40 * 3 + 10) & 101, At(and, 3, 1));
				// A horizontal axis flips rows, so row 0 of the 4-row image lands on row 3.
				Assert.Equal(At(a, 2, 0), At(mirrored, 2, 3));
				// b holds 100 + y over rows 0 to 3, so its mean is 101.5.
				Assert.Equal(101.5, stats.Mean[0], 6);
				Assert.Equal(sum.Size, a.Size);
				sum.Dispose(); diff.Dispose(); and.Dispose(); mirrored.Dispose();
			}
		}

		[Fact]
		public void MinMaxPercent_WithNoPercentGivesTheDarkestAndBrightestLevels()
		{
			using (FastBitmap image = FastGray(4, 1, (x, y) => (byte)(10 + 20 * x)))
			{
				// With no percent set, the levels are the plain extremes: 10 at x = 0 and 70 at x
				// = 3.
				MinMaxPercent levels = new MinMaxPercent();
				levels.Execute(image);

				Assert.Equal(10, levels.MinLevels[0]);
				Assert.Equal(70, levels.MaxLevels[0]);
			}
		}

		[Fact]
		public void ColorDifference_FromAColourIsZeroOnThatColour()
		{
			using (Bitmap bmp = Color24(2, 1, (x, y) => x == 0 ? Color.FromArgb(200, 30, 40) : Color.FromArgb(10, 120, 230)))
			using (FastBitmap colour = new FastBitmap(bmp))
			{
				FastBitmap difference = null;
				new ColorDifference(true) { RGBColor = Color.FromArgb(200, 30, 40) }.Execute(colour, ref difference);

				Assert.Equal(0, At(difference, 0, 0));
				// Lab (149,181,147) against (179,114,88): sqrt((30^2 + 67^2 + 59^2) / 3) = 54
				Assert.Equal(54, At(difference, 1, 0));
				difference.Dispose();
			}
		}

		[Fact]
		public void StaticOperations_ComputeExactPixels()
		{
			using (Bitmap a = Gray(6, 2, (x, y) => (byte)(50 * x)))
			using (Bitmap b = Gray(6, 2, (x, y) => 30))
			{
				Bitmap thresholded = null, difference = null, resized = null;
				int[][] histogram = null;
				// Threshold 100: 0 and 50 become 0, 100 is kept, 150 and above become 255.
				CaldaVel.Common.Imaging.ImageOp.Threshold.Execute(a, Rectangle.Empty, ref thresholded, Rectangle.Empty, 100);
				// The first image is taken from the second, a - b: 150 - 30 at x = 3, while 0 - 30
				// clamps to 0 at x = 0.
				CaldaVel.Common.Imaging.ImageOp.Sub.Execute(b, Rectangle.Empty, a, Rectangle.Empty, ref difference, Rectangle.Empty);
				// Scale 2.0 doubles both sides, 6 x 2 to 12 x 4; nearest neighbour takes (5,3)
				// from source x = 2, value 100.
				CaldaVel.Common.Imaging.ImageOp.Resize.Execute(a, Rectangle.Empty, ref resized, Rectangle.Empty, 2.0, Ipp.InterpolationType.NearestNeighbor);
				CaldaVel.Common.Imaging.ImageOp.Histogram.Execute(a, Rectangle.Empty, ref histogram);

				Assert.Equal(new byte[] { 0, 0, 100, 255, 255, 255 }, new[] { At(thresholded, 0, 1), At(thresholded, 1, 1), At(thresholded, 2, 1), At(thresholded, 3, 1), At(thresholded, 4, 1), At(thresholded, 5, 1) });
				Assert.Equal(150 - 30, At(difference, 3, 0));
				Assert.Equal(0, At(difference, 0, 0));
				Assert.Equal(new Size(12, 4), resized.Size);
				Assert.Equal(100, At(resized, 5, 3));
				// Column x = 3 is 150 in both rows, hence a count of 2.
				Assert.Equal(2, histogram[0][150]);
				Assert.Equal(0, histogram[0][151]);
				thresholded.Dispose(); difference.Dispose(); resized.Dispose();
			}
		}

		[Fact]
		public void HistogramStatistics_OfAMultiMegapixelImage()
		{
			// a 4000 x 3000 page all at 200: 12 million times 200 is past the range of an int
			int[] hist = new int[256];
			// 12,000,000 pixels at 200 sum to 2.4e9, above int.MaxValue of about 2.147e9, yet the
			// mean must be exactly 200.
			hist[200] = 4000 * 3000;
			double mean, stdDev;
			CaldaVel.Common.Imaging.ImageOp.Util.HistMeanStdDev(hist, out mean, out stdDev);

			Assert.Equal(200.0, mean, 6);
			Assert.Equal(0.0, stdDev, 6);
			Assert.Equal(200, CaldaVel.Common.Imaging.ImageOp.Util.HistMean(hist, 0, 256));
		}
	}
}
