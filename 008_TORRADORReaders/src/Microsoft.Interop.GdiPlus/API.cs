/*
 * Copies a GDI+ image, reached through a native handle, into a new System.Drawing.Bitmap. The flat
 * GDI+ calls read the image's size and pixel format and lock the native pixels for reading. The
 * pixels are copied out to a managed byte array and the lock is released. That array is then
 * written into a new managed bitmap of the same size and format. For 8bpp indexed images a grey
 * palette is set before the pixel copy, and the resolution is copied last.
 */
namespace Microsoft.Interop.GdiPlus
{
	using System;
	using SDImagingWin = System.Drawing.Imaging;	//To avoid clash between Bitmap.Imaging and System.Drawing.Imaging
	
    class API
    {
		/// <summary>
		/// These declarations bind straight to the flat GDI+ API; each returns a GpStatus and
		/// passes its result back through the ref or out argument.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdiplus.dll")]
		internal static extern GpStatus GdipGetImageWidth(System.IntPtr image,
													      ref Int32 width);

		[System.Runtime.InteropServices.DllImport("gdiplus.dll")]
		internal static extern GpStatus GdipGetImageHeight(System.IntPtr image,
														   ref Int32 height);

		[System.Runtime.InteropServices.DllImport("gdiplus.dll")]
		internal static extern GpStatus GdipGetImagePixelFormat(System.IntPtr image,
														        ref SDImagingWin.PixelFormat format);

		/// <summary>
		/// GDI+ fills lockedBitmapData with Stride, Height and Scan0; Scan0 stays valid only until
		/// the matching GdipBitmapUnlockBits.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdiplus.dll")]
		internal static extern GpStatus GdipBitmapLockBits(System.IntPtr bitmap,
							                               ref System.Drawing.Rectangle rect,
							                               ImageLockMode flags,
							                               SDImagingWin.PixelFormat format,
							                               ref BitmapData lockedBitmapData);

		[System.Runtime.InteropServices.DllImport("gdiplus.dll")]
		internal static extern GpStatus GdipBitmapUnlockBits(System.IntPtr bitmap,
							                                 ref BitmapData lockedBitmapData);

		[System.Runtime.InteropServices.DllImport("gdiplus.dll")]
		internal static extern GpStatus GdipGetImageHorizontalResolution(System.IntPtr image,
															             ref Single resolution);

		[System.Runtime.InteropServices.DllImport("gdiplus.dll")]
		internal static extern GpStatus GdipGetImageVerticalResolution(System.IntPtr image,
															           ref Single resolution);

		/// <summary>
		/// Creates a GDI+ bitmap from an icon handle and hands the new native bitmap back through
		/// aGDIBitmap.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdiplus.dll")]
		internal static extern GpStatus GdipCreateBitmapFromHICON(System.IntPtr aHIcon,
															      out System.IntPtr aGDIBitmap);

		/// <summary>
		/// Returns null when the native lock fails; otherwise returns a managed bitmap whose bytes
		/// and dpi come from the native image.
		/// </summary>
		internal static System.Drawing.Bitmap ToManagedBitmap(Bitmap aUnmanagedBitmap)
		{
			System.Drawing.Bitmap ManagedBitmap = null;

			Int32 Width = 0;
			Int32 Height = 0;

			GpStatus Status;

			Status = GdipGetImageWidth(aUnmanagedBitmap.nativeImage, ref Width);
			Status = GdipGetImageHeight(aUnmanagedBitmap.nativeImage, ref Height);

			// The rectangle covers the whole image, so both the native lock and the later managed
			// lock span every row.
			System.Drawing.Rectangle Rect = new System.Drawing.Rectangle(0, 0, Width, Height);

			//Get the image format
			SDImagingWin.PixelFormat PixFormat = SDImagingWin.PixelFormat.Undefined;
			Status = GdipGetImagePixelFormat(aUnmanagedBitmap.nativeImage, ref PixFormat);

			//Lock the image into normal memory
			BitmapData UnmanagedBitmapData;
			UnmanagedBitmapData = new BitmapData();
			// The lock uses the image's own format, so the bytes arrive unconverted and can go
			// into a managed bitmap of that same format.
			Status = GdipBitmapLockBits(aUnmanagedBitmap.nativeImage, ref Rect, ImageLockMode.Read, PixFormat, ref UnmanagedBitmapData);
			if(Status == GpStatus.Ok)
			{
				//Copy image into a byte array
				int Length = UnmanagedBitmapData.Stride * UnmanagedBitmapData.Height;
				byte[] Buffer = new byte[Length];

				System.Runtime.InteropServices.Marshal.Copy((System.IntPtr)UnmanagedBitmapData.Scan0, 
															Buffer, 0, 
															Length);
				// The unlock comes only after the copy, because Scan0 points into memory that is
				// valid only while the bits are locked.
				Status = GdipBitmapUnlockBits(aUnmanagedBitmap.nativeImage, ref UnmanagedBitmapData);

				//create a new managed bitmap
				ManagedBitmap = new System.Drawing.Bitmap(Rect.Width, Rect.Height, PixFormat);

				//copy the image to the managed bitmap
				if(PixFormat == SDImagingWin.PixelFormat.Format8bppIndexed)
				{
					SDImagingWin.ColorPalette Palette = ManagedBitmap.Palette;

					for(int Loop = 0; Loop < Palette.Entries.Length; Loop++)
					{
						Palette.Entries[Loop]=System.Drawing.Color.FromArgb(Loop, Loop, Loop);
					}

					// The Palette getter returns a copy, so the edited copy must be assigned back
					// before it takes effect.
					ManagedBitmap.Palette=Palette;
				}

				SDImagingWin.BitmapData ManagedBitmapData = ManagedBitmap.LockBits(Rect, 
																					System.Drawing.Imaging.ImageLockMode.WriteOnly, 
																					PixFormat);
				// The whole buffer is copied in one block, which relies on the managed rows having
				// the same stride; this holds because width and pixel format match.
				System.Runtime.InteropServices.Marshal.Copy(Buffer, 0, ManagedBitmapData.Scan0, Buffer.Length);
				ManagedBitmap.UnlockBits(ManagedBitmapData);

				//copy the resolution info
				Single HorizontalResolution = 0F;
				Single VerticalResolution = 0F;
				Status = GdipGetImageHorizontalResolution(aUnmanagedBitmap.nativeImage, ref HorizontalResolution);
				Status = GdipGetImageVerticalResolution(aUnmanagedBitmap.nativeImage, ref VerticalResolution);
				// Resolution only changes the reported dpi, not the pixel bytes, so it can be set
				// after the copy.
				ManagedBitmap.SetResolution(HorizontalResolution, VerticalResolution);
			}
			return ManagedBitmap;
		}
	}
}
