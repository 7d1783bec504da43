using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using CaldaVel.Common.Imaging;
using Xunit;

using static CaldaVel.Tests.Imaging.ImagingTestImages;

namespace CaldaVel.Tests.Imaging
{
	public class Jpeg2000ImageTests
	{
		[Fact]
		public void SaveAndLoad_RoundTripsPixels()
		{
			using (Bitmap source = Color24(64, 48, (x, y) => Color.FromArgb(4 * x, 5 * y, (x * y) % 256)))
			using (MemoryStream lossless = new MemoryStream())
			using (MemoryStream lossy = new MemoryStream())
			{
				// These settings must give back exact pixels; the default options must give a
				// smaller stream.
				Jpeg2000Image.Save(source, lossless, new EncoderOptions { CompressionRatio = 0, WaveletTransformFilter = WaveletTransformFilter.Wt53, WaveletTransformLevels = 3, UseMultiComponentTransform = true });
				Jpeg2000Image.Save(source, lossy, EncoderOptions.Default);

				// Rewinds the written stream so the signature check and the load read from its
				// beginning.
				lossless.Position = 0;
				Assert.True(Jpeg2000Image.IsJp2Stream(lossless));
				Assert.True(lossy.Length < lossless.Length);
				using (FastBitmap decoded = Jpeg2000Image.Load(lossless))
				{
					Assert.Equal(PixelFormat.Format24bppRgb, decoded.PixelFormat);
					Assert.Equal(source.Size, decoded.Size);
					// Samples every 7th row and every 5th column in all three channels.
					for (int y = 0; y < 48; y += 7)
						for (int x = 0; x < 64; x += 5)
							for (int c = 0; c < 3; c++)
								Assert.Equal(At(source, x, y, c), At(decoded, x, y, c));
				}
			}
		}
	}
}
