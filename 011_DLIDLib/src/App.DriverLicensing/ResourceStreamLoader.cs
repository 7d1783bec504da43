using System.IO;

namespace App.DriverLicensing
{
	/// <summary>
	/// Reads an embedded resource stream into memory.
	/// </summary>
	internal static class ResourceStreamLoader
	{
		/// <summary>
		/// Returns the bytes of <paramref name="stream"/>, or <c>null</c> when the resource is absent.
		/// </summary>
		internal static byte[] ir(Stream stream)
		{
			if (stream == null)
			{
				return null;
			}
			// The stream is disposed here, so the caller must not use it afterwards.
			using (stream)
			using (MemoryStream memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}
	}
}
