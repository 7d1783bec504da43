using System;
using System.Drawing;
using System.Drawing.Imaging;
using CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Devices2
{
	/// <summary>
	/// Holds a scanner image as a <see cref="FastBitmap"/> and applies simple filters to it.
	/// </summary>
	internal sealed class BitmapDataHelper
	{
		public BitmapDataHelper(Bitmap bitmap)
		{
			if (bitmap == null)
				throw new ArgumentNullException("bitmap");
			// Filters replace this FastBitmap with a new one instead of editing the bitmap passed
			// in.
			Bitmap = new FastBitmap(bitmap);
			Filter = new BitmapFilter(this);
		}

		public FastBitmap Bitmap { get; internal set; }

		public BitmapFilter Filter { get; private set; }

		/// <summary>
		/// Filters of a <see cref="BitmapDataHelper"/> image.
		/// </summary>
		internal sealed class BitmapFilter
		{
			private readonly BitmapDataHelper m_Owner;

			public BitmapFilter(BitmapDataHelper owner)
			{
				m_Owner = owner;
			}

			/// <summary>
			/// Replaces the image by its 8 bit grey levels (ITU-R 601 luma).
			/// </summary>
			public void Grayscale()
			{
				using (Bitmap colour = m_Owner.Bitmap.ToBitmap())
				{
					var grey = new Bitmap(colour.Width, colour.Height, PixelFormat.Format8bppIndexed);
					// Image.Palette returns a copy, so the entries are filled in and the palette
					// is assigned back. Without that, index i would not map to grey (i, i, i).
					ColorPalette palette = grey.Palette;
					for (int i = 0; i < 256; i++)
						palette.Entries[i] = Color.FromArgb(i, i, i);
					grey.Palette = palette;
					grey.SetResolution(colour.HorizontalResolution, colour.VerticalResolution);

					BitmapData data = grey.LockBits(new Rectangle(0, 0, grey.Width, grey.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
					try
					{
						// Stride is the row length padded to a multiple of four bytes, so it can
						// exceed Width. The unused tail of the reused row buffer stays zero.
						byte[] row = new byte[data.Stride];
						for (int y = 0; y < grey.Height; y++)
						{
							for (int x = 0; x < grey.Width; x++)
							{
								Color c = colour.GetPixel(x, y);
								// Example: pure red (255, 0, 0) gives round(76.245) = 76, and
								// white gives 255.
								row[x] = (byte)Math.Round(0.299 * c.R + 0.587 * c.G + 0.114 * c.B);
							}
							System.Runtime.InteropServices.Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
						}
					}
					finally
					{
						grey.UnlockBits(data);
					}

					// The previous FastBitmap is released before Bitmap points at the grey image.
					m_Owner.Bitmap.Dispose();
					m_Owner.Bitmap = new FastBitmap(grey);
					grey.Dispose();
				}
			}
		}
	}
}
