using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using Xunit;

namespace MiteTia.Tests.Sdk
{
	public class SharedBitmapTests
	{
		/// <summary>
		/// Puts a bitmap in named shared memory the way the platform does: a SharedBitmapInfo header, then the rows.
		/// </summary>
		private static int WriteSharedBitmap(string name, Bitmap bitmap, int rotationCorrectionApplied)
		{
			// LockBits exposes the rows with their stride padding; for a 4 x 3 Format24bppRgb
			// bitmap a row is 4 * 3 = 12 bytes, already a multiple of 4, so the stride is 12.
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
			try
			{
				SharedBitmapInfo info = new SharedBitmapInfo { Width = data.Width, Height = data.Height, PixelFormat = data.PixelFormat,
					Stride = data.Stride, HorizontalResolution = 300, VerticalResolution = 300, RotationCorrectionApplied = rotationCorrectionApplied };
				// The header is as long as the marshalled SharedBitmapInfo, and the pixel rows
				// start right after it.
				int header = Marshal.SizeOf(info);
				byte[] block = new byte[header + data.Stride * data.Height];
				// StructureToPtr only writes to unmanaged memory, so the header goes through a
				// temporary buffer before it is copied into the block.
				IntPtr buffer = Marshal.AllocHGlobal(header);
				// False because the buffer is freshly allocated and holds no old structure to
				// release.
				Marshal.StructureToPtr(info, buffer, false);
				Marshal.Copy(buffer, block, 0, header);
				Marshal.FreeHGlobal(buffer);
				// Copies Stride * Height bytes, padding included, so the reader can step through
				// rows by Stride; for the 4 x 3 bitmap that is 12 * 3 = 36 bytes.
				Marshal.Copy(data.Scan0, block, header, data.Stride * data.Height);
				File.WriteAllBytes(Path.Combine("/dev/shm", name), block);
				// The whole block size, header plus rows, which the tests pass to DocumentImage as
				// the size of the shared memory.
				return block.Length;
			}
			finally
			{
				// In finally so the bitmap is unlocked even when writing the file throws.
				bitmap.UnlockBits(data);
			}
		}

		[Fact]
		public void DocumentImageReadsItsBitmapFromSharedMemoryAndAppliesTheRemainingRotation()
		{
			// On Linux the backslash is just a character of the file name under /dev/shm, so the
			// platform's Global\ prefix can stay in the name.
			string name = @"Global\" + Guid.NewGuid();
			try
			{
				int bytes;
				using (Bitmap source = new Bitmap(4, 3, PixelFormat.Format24bppRgb))
				{
					source.SetPixel(0, 0, Color.Red);
					bytes = WriteSharedBitmap(name, source, 0);
				}

				// 90 degrees asked for and 0 already applied leaves a 90 degree clockwise turn: 4
				// x 3 becomes 3 x 4, and the red pixel at (0, 0) moves to (3 - 1 - 0, 0) = (2, 0).
				DocumentImage image = new DocumentImage("I1", DocumentSide.Front, "White", string.Empty, null, name, bytes, 90);
				Bitmap bitmap = image.Bitmap;

				Assert.Equal(new Size(3, 4), bitmap.Size);
				Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(2, 0).ToArgb());
				// Every pixel but the one set to red is zero, which reads as black.
				Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
				// The resolution comes from the header that WriteSharedBitmap writes, not from the
				// source bitmap.
				Assert.Equal(300, (int)bitmap.HorizontalResolution);
			}
			finally
			{
				// The file under /dev/shm outlives the process, so it is removed even when an
				// assertion fails.
				File.Delete(Path.Combine("/dev/shm", name));
			}
		}

		[Fact]
		public void DocumentImageTurnsBackWhenTheAppliedRotationIsLarger()
		{
			string name = @"Global\" + Guid.NewGuid();
			try
			{
				int bytes;
				using (Bitmap source = new Bitmap(4, 3, PixelFormat.Format24bppRgb))
				{
					source.SetPixel(0, 0, Color.Red);
					bytes = WriteSharedBitmap(name, source, 180);
				}

				// 180 already applied against 90 asked for means turning back 90 degrees: the red
				// pixel at (0, 0) of the 4 x 3 source ends at (0, 4 - 1 - 0) = (0, 3).
				DocumentImage image = new DocumentImage("I1", DocumentSide.Front, "White", string.Empty, null, name, bytes, 90);
				Bitmap bitmap = image.Bitmap;

				Assert.Equal(new Size(3, 4), bitmap.Size);
				Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(0, 3).ToArgb());
			}
			finally
			{
				File.Delete(Path.Combine("/dev/shm", name));
			}
		}

		[Fact]
		public void MissingSharedMemoryGivesNoBitmap()
		{
			// No file of that name exists; the size of 1000 is never checked against anything.
			DocumentImage image = new DocumentImage("I1", DocumentSide.Front, "White", string.Empty, null, @"Global\" + Guid.NewGuid(), 1000, 0);
			Assert.Null(image.Bitmap);
		}
	}
}
