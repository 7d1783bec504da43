using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using CaldaVel.Common.Imaging;
using CaldaVel.Common.Imaging.ImageOperations;
using CaldaVel.Common.Imaging.Intel;
using Xunit;

using static CaldaVel.Tests.Imaging.ImagingTestImages;

namespace CaldaVel.Tests.Imaging
{
	/// <summary>
	/// Image operations of the imaging library computed through the IPP functions (arithmetic, colour,
	/// filters, morphology, geometry, FFT, template matching), checked against values worked out by hand.
	/// </summary>
	public class IppOperationTests
	{
		static float AtFloat(FastBitmap bmp, int x, int y)
		{
			return BitConverter.ToSingle(BitConverter.GetBytes(Marshal.ReadInt32(bmp[x, y])), 0);
		}

		static FastBitmap FastColor(int width, int height, Func<int, int, Color> value)
		{
			using (Bitmap bmp = Color24(width, height, value))
				return new FastBitmap(bmp);
		}

		[Fact]
		public void Arith2_SubtractsFirstFromSecondAndRoundsQuotientsToEven()
		{
			using (FastBitmap a = FastGray(4, 1, (x, y) => new byte[] { 2, 2, 4, 9 }[x]))
			using (FastBitmap b = FastGray(4, 1, (x, y) => new byte[] { 7, 5, 3, 1 }[x]))
			{
				FastBitmap difference = null, quotient = null, doubled = null;
				new Arith2(Ipp.Arith2Oper.Sub, 0).Execute(a, b, ref difference);
				new Arith2(Ipp.Arith2Oper.Div, 0).Execute(a, b, ref quotient);
				new Arith2(Ipp.Arith2Oper.Div, -1).Execute(a, b, ref doubled);

				Assert.Equal(new byte[] { 5, 3, 0, 0 }, new[] { At(difference, 0, 0), At(difference, 1, 0), At(difference, 2, 0), At(difference, 3, 0) });
				// 3.5 -> 4, 2.5 -> 2, 0.75 -> 1, 0.11 -> 0
				Assert.Equal(new byte[] { 4, 2, 1, 0 }, new[] { At(quotient, 0, 0), At(quotient, 1, 0), At(quotient, 2, 0), At(quotient, 3, 0) });
				// scale factor -1 doubles before rounding: 7, 5, 1.5 -> 2, 0.22 -> 0
				Assert.Equal(new byte[] { 7, 5, 2, 0 }, new[] { At(doubled, 0, 0), At(doubled, 1, 0), At(doubled, 2, 0), At(doubled, 3, 0) });
				difference.Dispose(); quotient.Dispose(); doubled.Dispose();
			}
		}

		[Fact]
		public void Arith2_InPlaceOnTheFirstSourceSubtractsItFromTheSecond()
		{
			using (FastBitmap a = FastGray(4, 1, (x, y) => new byte[] { 2, 2, 4, 9 }[x]))
			using (FastBitmap b = FastGray(4, 1, (x, y) => new byte[] { 7, 5, 3, 1 }[x]))
			{
				FastBitmap result = a;
				new Arith2(Ipp.Arith2Oper.Sub, 0).Execute(a, b, ref result);

				Assert.Equal(new byte[] { 5, 3, 0, 0 }, new[] { At(a, 0, 0), At(a, 1, 0), At(a, 2, 0), At(a, 3, 0) });
			}
		}

		[Fact]
		public void Arith2_DivisionByZeroPixelRaisesIppWarningAsException()
		{
			using (FastBitmap a = FastGray(2, 1, (x, y) => (byte)x))
			using (FastBitmap b = FastGray(2, 1, (x, y) => 9))
			{
				FastBitmap quotient = null;
				IppException error = Assert.Throws<IppException>(() => new Arith2(Ipp.Arith2Oper.Div, 0).Execute(a, b, ref quotient));
				Assert.Equal(IppStatus.ippStsDivByZero, error.Error);
			}
		}

		[Fact]
		public void BgrToHls_ConvertsPixelsToHueLightnessSaturation()
		{
			using (FastBitmap source = FastColor(2, 1, (x, y) => x == 0 ? Color.FromArgb(200, 50, 50) : Color.FromArgb(50, 50, 200)))
			using (FastBitmap result = new FastBitmap(2, 1, PixelFormat.Format24bppRgb))
			{
				Rectangle roi = new Rectangle(0, 0, 2, 1);
				CaldaVel.Common.Imaging.ImageOp.BgrToHls.Execute(source.Bits, roi, roi, result.Bits, roi, roi);

				// red: hue 0, lightness 0.49, saturation 0.6; blue: hue 240 degrees = 170 of 255
				Assert.Equal(new byte[] { 0, 125, 153 }, new[] { At(result, 0, 0, 0), At(result, 0, 0, 1), At(result, 0, 0, 2) });
				Assert.Equal(new byte[] { 170, 125, 153 }, new[] { At(result, 1, 0, 0), At(result, 1, 0, 1), At(result, 1, 0, 2) });
			}
		}

		[Fact]
		public void BackNorm_OfTwoSourceDataScalesTheImageByTheGainInSixtyFourths()
		{
			using (FastBitmap image = FastGray(4, 1, (x, y) => 50))
			using (FastBitmap gain = FastGray(4, 1, (x, y) => 128))
			using (FastBitmap result = new FastBitmap(4, 1, PixelFormat.Format8bppIndexed))
			{
				Rectangle roi = new Rectangle(0, 0, 4, 1);
				CaldaVel.Common.Imaging.ImageOp.BackNorm.Execute(image.Bits, roi, roi, gain.Bits, roi, roi, result.Bits, roi, roi);

				Assert.Equal(100, At(result, 3, 0));
			}
		}

		[Fact]
		public void FilterFixed_GaussSpreadsAnImpulseOverTheKernel()
		{
			using (FastBitmap source = FastGray(5, 5, (x, y) => (byte)(x == 2 && y == 2 ? 160 : 0)))
			using (FastBitmap result = new FastBitmap(5, 5, PixelFormat.Format8bppIndexed))
			{
				Rectangle roi = new Rectangle(0, 0, 5, 5);
				CaldaVel.Common.Imaging.ImageOp.FilterFixed.Execute(source.Bits, roi, roi, result.Bits, roi, roi, Ipp.FilterFixedType.Gauss);

				Assert.Equal(40, At(result, 2, 2));
				Assert.Equal(20, At(result, 1, 2));
				Assert.Equal(10, At(result, 3, 3));
				Assert.Equal(0, At(result, 0, 2));
			}
		}

		[Fact]
		public void FilterFixed_GaussOnARegionAtTheRightEdgeFiltersThatRegion()
		{
			using (FastBitmap source = FastGray(64, 5, (x, y) => (byte)(x == 62 && y == 2 ? 160 : 0)))
			using (FastBitmap result = new FastBitmap(64, 5, PixelFormat.Format8bppIndexed))
			{
				Rectangle whole = new Rectangle(0, 0, 64, 5), roi = new Rectangle(60, 0, 4, 5);
				CaldaVel.Common.Imaging.ImageOp.FilterFixed.Execute(source.Bits, whole, roi, result.Bits, whole, roi, Ipp.FilterFixedType.Gauss);

				Assert.Equal(40, At(result, 62, 2));
				Assert.Equal(20, At(result, 61, 2));
				Assert.Equal(10, At(result, 63, 3));
				Assert.Equal(0, At(result, 60, 0));
			}
		}

		[Fact]
		public void DilateAndErode_GrowAndShrinkByTheMask()
		{
			using (FastBitmap source = FastGray(6, 6, (x, y) => (byte)(x >= 2 && x <= 3 && y >= 2 && y <= 3 ? 200 : 10)))
			using (FastBitmap dilated = new FastBitmap(6, 6, PixelFormat.Format8bppIndexed))
			using (FastBitmap eroded = new FastBitmap(6, 6, PixelFormat.Format8bppIndexed))
			{
				Rectangle roi = new Rectangle(0, 0, 6, 6);
				byte[,] cross = { { 0, 1, 0 }, { 1, 1, 1 }, { 0, 1, 0 } };
				CaldaVel.Common.Imaging.ImageOp.Dilate.Execute(source.Bits, roi, roi, dilated.Bits, roi, roi, ref cross, new Size(3, 3), new Point(1, 1));
				CaldaVel.Common.Imaging.ImageOp.Erode.Execute(source.Bits, roi, roi, eroded.Bits, roi, roi, ref cross, new Size(3, 3), new Point(1, 1));

				Assert.Equal(200, At(dilated, 1, 2));
				Assert.Equal(10, At(dilated, 1, 1)); // diagonal cells are outside the cross
				Assert.Equal(10, At(eroded, 2, 2));
				Assert.Equal(10, At(eroded, 0, 0));
			}
		}

		[Fact]
		public void HitOrMiss_OnASourceRegionKeepsTheIsolatedPixelOfThatRegion()
		{
			// the region is the right end; its only bright pixel stands alone
			using (FastBitmap source = FastGray(64, 6, (x, y) => (byte)(x == 61 && y == 3 ? 255 : 0)))
			using (FastBitmap result = new FastBitmap(6, 6, PixelFormat.Format8bppIndexed))
			{
				byte[,] dot = { { 0, 0, 0 }, { 0, 1, 0 }, { 0, 0, 0 } };
				HitOrMiss.ExecuteImplStatic(source.Bits, null, new Size(6, 6), new Point(58, 0), Point.Empty, result.Bits, Point.Empty, dot);

				Assert.Equal(255, At(result, 3, 3));
				Assert.Equal(0, At(result, 0, 3));
			}
		}

		[Fact]
		public void Rotate90_TurnsPixelsCounterclockwise()
		{
			using (FastBitmap source = FastGray(3, 2, (x, y) => (byte)(1 + x + 3 * y)))
			{
				FastBitmap turned = null;
				new Rotate90(90).Execute(source, ref turned);

				Assert.Equal(new Size(2, 3), turned.Size);
				Assert.Equal(new byte[] { 3, 6, 2, 5, 1, 4 }, new[] { At(turned, 0, 0), At(turned, 1, 0), At(turned, 0, 1), At(turned, 1, 1), At(turned, 0, 2), At(turned, 1, 2) });
				turned.Dispose();
			}
		}

		[Fact]
		public void Rotate_KeepsATallImageInPlace()
		{
			using (FastBitmap source = FastGray(2, 4, (x, y) => (byte)(10 + x + 10 * y)))
			{
				FastBitmap turned = null;
				new Rotate(0).Execute(source, ref turned);

				Assert.Equal(new byte[] { 10, 11, 40, 41 }, new[] { At(turned, 0, 0), At(turned, 1, 0), At(turned, 0, 3), At(turned, 1, 3) });
				turned.Dispose();
			}
		}

		[Fact]
		public void Deskew_ByMinusNinetyDegreesTurnsClockwise()
		{
			using (FastBitmap source = FastGray(4, 2, (x, y) => (byte)(10 + x + 10 * y)))
			{
				FastBitmap deskewed = null;
				new Deskew(-90, Ipp.InterpolationType.NearestNeighbor).Execute(source, ref deskewed);

				Assert.Equal(new Size(2, 4), deskewed.Size);
				Assert.Equal(new byte[] { 20, 10, 23, 13 }, new[] { At(deskewed, 0, 0), At(deskewed, 1, 0), At(deskewed, 0, 3), At(deskewed, 1, 3) });
				deskewed.Dispose();
			}
		}

		[Fact]
		public void HistHV_ByRowsAveragesTheColumnsOfTheSourceRegion()
		{
			using (FastBitmap source = FastGray(6, 4, (x, y) => (byte)(x < 3 ? 0 : 200)))
			{
				int[] data = null, slope = null;
				HistHV.ExecuteImplStatic(source.Bits, null, new Size(3, 4), new Point(3, 0), Point.Empty, null, Point.Empty, Ipp.HistMode.ByRows, 0, false, ref data, ref slope);

				Assert.Equal(new[] { 200, 200, 200, 200 }, data);
			}
		}

		[Fact]
		public void FFT_GivesCentredMagnitudeSpectrum()
		{
			// 100 + 50 cos(2 pi x / 4): the mean in the centre, half the amplitude one step to each side
			using (FastBitmap source = FastGray(4, 4, (x, y) => new byte[] { 150, 100, 50, 100 }[x]))
			using (FastBitmap spectrum = new FastBitmap(4, 4, PixelFormat.Format32bppRgb))
			{
				FastBitmap result = spectrum;
				new FFT().Execute(source, ref result);

				Assert.Equal(100f, AtFloat(spectrum, 2, 2), 3);
				Assert.Equal(25f, AtFloat(spectrum, 1, 2), 3);
				Assert.Equal(25f, AtFloat(spectrum, 3, 2), 3);
				Assert.True(AtFloat(spectrum, 2, 1) < 1e-3f);
			}
		}

		[Fact]
		public void Match_FindsTheTemplateWhereItWasCut()
		{
			using (FastBitmap image = FastGray(8, 6, (x, y) => (byte)((x * 37 + y * 91 + x * y * 13) % 251)))
			using (FastBitmap template = new FastBitmap(image, new Rectangle(3, 2, 3, 3)))
			using (FastBitmap map = new FastBitmap(8, 6, PixelFormat.Format8bppIndexed))
			{
				FastBitmap result = map;
				Match match = new Match(Ipp.MatchMethod.CorrNorm);
				match.Execute(image, template, ref result);

				Assert.Equal(1.0, match.BestMatch, 5);
				Assert.Equal(255, At(map, 3, 2));
				Assert.True(At(map, 0, 0) < 255);

				// square differences are least, zero, where the template was cut
				Match bySquareDifference = new Match(Ipp.MatchMethod.SqDiffNorm);
				bySquareDifference.Execute(image, template, ref result);
				Assert.Equal(0.0, bySquareDifference.BestMatch, 5);
			}
		}

		[Fact]
		public void PatternMatch_InColourReportsEachCopyOfThePatternOnce()
		{
			Func<int, int, Color> texture = (x, y) => Color.FromArgb((x * 37 + y * 91) % 251, (x * 53 + y * 29 + x * y * 7) % 241, (x * 17 + y * 67 + x * y * 11) % 239);
			using (FastBitmap source = FastColor(40, 30, (x, y) =>
				x >= 4 && x < 12 && y >= 3 && y < 11 ? texture(x - 4, y - 3) :
				x >= 24 && x < 32 && y >= 14 && y < 22 ? texture(x - 24, y - 14) : Color.FromArgb(128, 128, 128)))
			using (FastBitmap pattern = FastColor(8, 8, texture))
			{
				FastBitmap result = null;
				PatternMatch match = new PatternMatch { MaxCount = 2 };
				match.Execute(source, pattern, ref result);
				result.Dispose();

				Assert.Equal(2, match.MatchList.Count);
				Assert.Equal(new Rectangle(4, 3, 8, 8), ((PatternMatchResult)match.MatchList[0]).Rect);
				Assert.Equal(new Rectangle(24, 14, 8, 8), ((PatternMatchResult)match.MatchList[1]).Rect);
			}

			// one copy is reported once
			using (FastBitmap source = FastColor(40, 30, (x, y) => x >= 4 && x < 12 && y >= 3 && y < 11 ? texture(x - 4, y - 3) : Color.FromArgb(128, 128, 128)))
			using (FastBitmap pattern = FastColor(8, 8, texture))
			{
				FastBitmap result = null;
				PatternMatch match = new PatternMatch { MaxCount = 2 };
				match.Execute(source, pattern, ref result);
				result.Dispose();

				Assert.Equal(new Rectangle(4, 3, 8, 8), ((PatternMatchResult)Assert.Single(match.MatchList)).Rect);
			}
		}
	}
}
