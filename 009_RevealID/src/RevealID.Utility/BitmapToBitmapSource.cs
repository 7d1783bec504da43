using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace RevealID.Utility
{
	/// <summary>
	/// Converts the SDK's GDI+ bitmaps into WPF image sources.
	/// </summary>
	public static class BitmapToBitmapSource
	{
		/// <summary>
		/// Converts a bitmap into a frozen <see cref="BitmapSource"/>; null gives null.
		/// </summary>
		public static BitmapSource Convert(Bitmap bitmap)
		{
			if (bitmap == null)
				return null;

			using (MemoryStream stream = new MemoryStream())
			{
				// Locks the bitmap so this save does not overlap other code locking the same
				// instance; a GDI+ bitmap is not safe for concurrent use.
				lock (bitmap)
				{
					bitmap.Save(stream, ImageFormat.Png);
				}
				stream.Position = 0;
				BitmapImage image = new BitmapImage();
				image.BeginInit();
				// OnLoad reads the whole stream in EndInit, so the stream can be disposed on
				// return; freezing lets the image cross threads.
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.StreamSource = stream;
				image.EndInit();
				image.Freeze();
				return image;
			}
		}
	}
}
