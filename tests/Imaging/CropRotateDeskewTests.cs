using System;
using System.Drawing;
using System.Drawing.Imaging;

using CaldaVel.Common.Imaging;
using Xunit;

using static CaldaVel.Tests.Imaging.ImagingTestImages;

namespace CaldaVel.Tests.Imaging
{
	public class CropRotateDeskewTests
	{
		[Fact]
		public void Execute_CropsOrientsAndDeskewsDocumentOnBackground()
		{
			// A 120 x 200 portrait document turned by 6 degrees on a 400 x 400 dark background, at 100 dpi
			using (Bitmap captured = Document(new Size(400, 400), new Size(120, 200), 6, 12, 205))
			using (FastBitmap fb = new FastBitmap(captured))
			using (CropRotateDeskew crd = new CropRotateDeskew())
			{
				using (FastBitmap result = crd.Execute(fb))
				{
					// Landscape, the size of the document plus the crop margin
					Assert.InRange(result.Width, 196, 210);
					Assert.InRange(result.Height, 116, 130);

					// Deskewed: the paper reaches the edges of the crop along the middle lines, the background is gone
					int darkPixels = 0;
					// An 8-pixel inset skips the crop margin. The threshold 100 lies between the
					// background (about 12) and the paper (205).
					for (int x = 8; x < result.Width - 8; x++)
						for (int y = 8; y < result.Height - 8; y++)
							if (At(result, x, y) < 100)
								darkPixels++;
					Assert.Equal(0, darkPixels);
				}
			}
		}

		[Fact]
		public void Execute_AfterColourBackgroundImage_CropsColourDocument()
		{
			// The empty dark reader, then the same document as above on it, both taken in colour
			using (Bitmap empty = Colour(Gray(400, 400, (x, y) => (byte)(12 + (x * 7919 + y * 104729) % 23))))
			using (Bitmap captured = Colour(Document(new Size(400, 400), new Size(120, 200), 6, 12, 205)))
			using (FastBitmap fbEmpty = new FastBitmap(empty))
			using (FastBitmap fb = new FastBitmap(captured))
			using (CropRotateDeskew crd = new CropRotateDeskew())
			{
				// The background image is processed before the document it belongs to.
				crd.ProcessBackgroundImage(fbEmpty);
				using (FastBitmap result = crd.Execute(fb))
				{
					// Colour input stays 24-bit colour through the crop.
					Assert.Equal(PixelFormat.Format24bppRgb, result.PixelFormat);
					Assert.InRange(result.Width, 196, 210);
					Assert.InRange(result.Height, 116, 130);
				}
			}
		}

		private static Bitmap Colour(Bitmap gray)
		{
			// Disposes the gray input, so callers pass a fresh bitmap and do not use it again.
			using (gray)
			{
				Bitmap colour = new Bitmap(gray.Width, gray.Height, PixelFormat.Format24bppRgb);
				// Keeps the source's resolution, which a new Bitmap would otherwise not carry.
				colour.SetResolution(gray.HorizontalResolution, gray.VerticalResolution);
				using (Graphics g = Graphics.FromImage(colour))
					g.DrawImage(gray, new Rectangle(Point.Empty, gray.Size));
				return colour;
			}
		}
	}
}
