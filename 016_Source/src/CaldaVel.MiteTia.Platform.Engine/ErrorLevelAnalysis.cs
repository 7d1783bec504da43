/*
 * Produces an error level analysis image. The input is re-encoded as JPEG at quality 95 and
 * decoded back. The per-pixel absolute difference from the original goes into a new bitmap with
 * the same size and pixel format. Areas that change more under recompression get larger values.
 */
namespace CaldaVel.MiteTia.Platform.Engine
{
	using CaldaVel.Common.Imaging.ImageOperations;
	using static CaldaVel.Common.Imaging.Intel.Ipp;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;

	internal sealed class ErrorLevelAnalysis
	{
		public static Bitmap CalculateElaDifference(Bitmap image)
		{
			// Null or zero-sized images yield null rather than an exception.
			if (image == null || image.Height == 0 || image.Width == 0)
			{
				return null;
			}
			ImageCodecInfo codec = GetEncoder(ImageFormat.Jpeg);
			var qEncoder = System.Drawing.Imaging.Encoder.Quality;
			EncoderParameters encoderParameters = new EncoderParameters(1);
			EncoderParameter qualityLevelParam = new EncoderParameter(qEncoder, 95L);

			encoderParameters.Param[0] = qualityLevelParam;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				image.Save(memoryStream, codec, encoderParameters);
				using (Bitmap bmpFromStream = new Bitmap(memoryStream))
				{
					// The caller owns the returned bitmap and must dispose it. The decoded JPEG
					// copy is disposed when the using block exits.
					Bitmap bitmap = new Bitmap(image.Width, image.Height, image.PixelFormat);
					new Arith2(Arith2Oper.Absolute).Execute(image, bmpFromStream, ref bitmap);		
					return bitmap;
				}
			}
		}

		private static ImageCodecInfo GetEncoder(ImageFormat format)
		{
			// Returns the first codec whose FormatID equals the format's Guid, or null when none
			// matches.
			foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders())
			{
				if (codec.FormatID == format.Guid)
				{
					return codec;
				}
			}
			return null;
		}
	}
}
