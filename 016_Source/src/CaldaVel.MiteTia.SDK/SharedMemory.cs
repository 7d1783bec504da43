using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace CaldaVel.MiteTia.SDK
{
	/// <summary>
	/// A named block of shared memory that the engine fills for its sessions (images of documents), read back
	/// by <see cref="SharedBitmapInfo.GetBitmapFromSharedMemory(string, int)"/>: a global memory mapping on
	/// Windows, a file of the same name in <see cref="SharedBitmapInfo.SharedMemoryFolder"/> elsewhere.
	/// </summary>
	public sealed class SharedMemory : IDisposable
	{
		private MemoryMappedFile m_File;
		private MemoryMappedViewAccessor m_View;
		private string m_Path;
		private IntPtr m_Pointer;

		/// <summary>
		/// Name of the block.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Size of the block in bytes.
		/// </summary>
		public int Bytes { get; private set; }

		/// <summary>
		/// Address of the first byte of the block in this process.
		/// </summary>
		public IntPtr Pointer
		{
			get { return m_Pointer; }
		}

		/// <summary>
		/// Creates the named block and maps it into this process.
		/// </summary>
		/// <param name="name">Name of the block.</param>
		/// <param name="bytes">Size of the block in bytes.</param>
		public unsafe void Create(string name, int bytes)
		{
			// One block per instance at a time. After Dispose, Create may be called again.
			if (m_File != null)
			{
				throw new InvalidOperationException("Shared memory already created");
			}
			// On Windows the mapping is named and has no backing file. Elsewhere CreateNew throws
			// if a file of that name already exists.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				m_File = MemoryMappedFile.CreateNew(name, bytes);
			}
			else
			{
				m_Path = Path.Combine(SharedBitmapInfo.SharedMemoryFolder, name);
				m_File = MemoryMappedFile.CreateFromFile(m_Path, FileMode.CreateNew, null, bytes);
			}
			m_View = m_File.CreateViewAccessor(0, bytes);
			byte* pointer = null;
			// AcquirePointer holds a reference on the view handle until Dispose releases it, so
			// Pointer stays valid until then.
			m_View.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);
			// PointerOffset is added because the view can begin before the requested offset.
			m_Pointer = new IntPtr(pointer + m_View.PointerOffset);
			Name = name;
			Bytes = bytes;
		}

		/// <summary>
		/// Copies bytes from this process into the block.
		/// </summary>
		/// <param name="offset">Offset in the block.</param>
		/// <param name="source">Address of the bytes to copy.</param>
		/// <param name="length">Number of bytes to copy.</param>
		public unsafe void CopyToSharedMemory(int offset, IntPtr source, int length)
		{
			// The sum is taken as long so that offset + length cannot overflow int.
			if (offset < 0 || length < 0 || (long)offset + length > Bytes)
			{
				throw new ArgumentOutOfRangeException("length", "Copy outside the shared memory block");
			}
			// The destination size stops the copy from writing past the end of the block.
			Buffer.MemoryCopy(source.ToPointer(), (m_Pointer + offset).ToPointer(), Bytes - offset, length);
		}

		/// <summary>
		/// Unmaps and releases the block.
		/// </summary>
		public void Dispose()
		{
			// The pointer is released before the view is disposed. Nulling each field makes a
			// repeated Dispose do nothing.
			if (m_View != null)
			{
				m_View.SafeMemoryMappedViewHandle.ReleasePointer();
				m_View.Dispose();
				m_View = null;
			}
			if (m_File != null)
			{
				m_File.Dispose();
				m_File = null;
			}
			if (m_Path != null)
			{
				File.Delete(m_Path);
				m_Path = null;
			}
			m_Pointer = IntPtr.Zero;
		}
	}
}
