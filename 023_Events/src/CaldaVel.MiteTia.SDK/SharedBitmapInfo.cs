using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace CaldaVel.MiteTia.SDK
{
	/// <summary>
	/// Header of a bitmap that the platform puts in named shared memory for its sessions: the block
	/// starts with this structure, followed by the pixel rows (positive stride, top row first).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SharedBitmapInfo
	{
		/// <summary>
		/// Field order and types form the binary layout that Marshal.PtrToStructure reads, so they
		/// must match what the platform writes. All seven fields are four bytes, which makes a
		/// 28-byte header ahead of the pixel rows.
		/// </summary>
		public int Width;
		public int Height;
		public PixelFormat PixelFormat;
		public int Stride;
		public float HorizontalResolution;
		public float VerticalResolution;
		public int RotationCorrectionApplied;

		/// <summary>
		/// Folder that holds named shared memory where Windows' global names are not available (tmpfs).
		/// </summary>
		internal const string SharedMemoryFolder = "/dev/shm";

		/// <summary>
		/// Reads a bitmap from the named shared memory block the platform wrote.
		/// </summary>
		/// <param name="name">Name of the shared memory block.</param>
		/// <param name="bytes">Size of the block in bytes.</param>
		/// <returns>A new bitmap holding a copy of the pixels.</returns>
		public static Bitmap GetBitmapFromSharedMemory(string name, int bytes)
		{
			int rotationCorrectionApplied;
			return GetBitmapFromSharedMemory(name, bytes, out rotationCorrectionApplied);
		}

		/// <summary>
		/// Reads a bitmap from the named shared memory block the platform wrote.
		/// </summary>
		/// <param name="name">Name of the shared memory block.</param>
		/// <param name="bytes">Size of the block in bytes.</param>
		/// <param name="rotationCorrectionApplied">The rotation (degrees) already applied to the pixels.</param>
		/// <returns>A new bitmap holding a copy of the pixels.</returns>
		public static Bitmap GetBitmapFromSharedMemory(string name, int bytes, out int rotationCorrectionApplied)
		{
			rotationCorrectionApplied = 0;
			// A null or empty name or a non-positive size returns null with rotation 0, and shared
			// memory is never opened.
			if (string.IsNullOrEmpty(name) || bytes <= 0)
			{
				return null;
			}

			int headerSize = Marshal.SizeOf(typeof(SharedBitmapInfo));
			// The whole block is copied out first, so the mapping is closed before any of it is
			// parsed.
			byte[] block = new byte[bytes];
			using (MemoryMappedFile memory = OpenSharedMemory(name))
			using (MemoryMappedViewAccessor view = memory.CreateViewAccessor(0, bytes, MemoryMappedFileAccess.Read))
			{
				view.ReadArray(0, block, 0, bytes);
			}

			SharedBitmapInfo info;
			GCHandle pin = GCHandle.Alloc(block, GCHandleType.Pinned);
			try
			{
				info = (SharedBitmapInfo)Marshal.PtrToStructure(pin.AddrOfPinnedObject(), typeof(SharedBitmapInfo));
			}
			finally
			{
				pin.Free();
			}

			// The rows must fit after the header. With the 28-byte header, 100 rows of stride 2000
			// need 28 + 200000 bytes. The long cast keeps the product from overflowing int.
			if (info.Width <= 0 || info.Height <= 0 || headerSize + (long)info.Stride * info.Height > bytes)
			{
				throw new MiteTiaException("Invalid bitmap header in shared memory {0}", name);
			}

			Bitmap bitmap = new Bitmap(info.Width, info.Height, info.PixelFormat);
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, info.Width, info.Height), ImageLockMode.WriteOnly, info.PixelFormat);
			try
			{
				// GDI+ pads its stride to four bytes, so the two strides can differ. Only the
				// shorter one is copied per row, for example 101 of 104 bytes for a 101-pixel 8bpp
				// row.
				int rowBytes = Math.Min(info.Stride, Math.Abs(data.Stride));
				for (int y = 0; y < info.Height; y++)
				{
					Marshal.Copy(block, headerSize + y * info.Stride, data.Scan0 + y * data.Stride, rowBytes);
				}
			}
			finally
			{
				bitmap.UnlockBits(data);
			}

			if ((info.PixelFormat & PixelFormat.Indexed) != 0)
			{
				// The header carries no palette: indexed images of the platform are grey levels.
				ColorPalette palette = bitmap.Palette;
				for (int i = 0; i < palette.Entries.Length; i++)
				{
					// This builds an evenly spaced grey ramp: 2 entries give 0 and 255, and 16
					// entries give 0, 17, 34 ... 255.
					int level = palette.Entries.Length > 1 ? i * 255 / (palette.Entries.Length - 1) : 0;
					palette.Entries[i] = Color.FromArgb(level, level, level);
				}
				bitmap.Palette = palette;
			}

			// A zero or negative resolution leaves the bitmap at its default resolution.
			if (info.HorizontalResolution > 0 && info.VerticalResolution > 0)
			{
				bitmap.SetResolution(info.HorizontalResolution, info.VerticalResolution);
			}
			rotationCorrectionApplied = info.RotationCorrectionApplied;
			return bitmap;
		}

		/// <summary>
		/// Opens a named shared memory block: a global memory mapping on Windows, a file of the same
		/// name in <see cref="SharedMemoryFolder"/> elsewhere.
		/// </summary>
		internal static MemoryMappedFile OpenSharedMemory(string name)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				return MemoryMappedFile.OpenExisting(name, MemoryMappedFileRights.Read);
			}
			return MemoryMappedFile.CreateFromFile(Path.Combine(SharedMemoryFolder, name), FileMode.Open, null, 0, MemoryMappedFileAccess.Read);
		}
	}
}
