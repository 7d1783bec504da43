using System.Security.Cryptography;

namespace App.DriverLicensing
{
	/// <summary>
	/// The MD5 steps of <see cref="Md5Hasher"/>, computed by the framework's MD5.
	/// </summary>
	internal partial class Md5Hasher
	{
		private MD5 engine;

		/// <summary>Starts a new digest.</summary>
		private void Update(Md5Context context)
		{
			// Disposes any previous engine and clears the context. Finish calls this, so the
			// hasher is ready for the next digest.
			if (engine != null)
			{
				engine.Dispose();
			}
			engine = MD5.Create();
			engine.Initialize();
			context.Clear();
		}

		/// <summary>Adds <paramref name="count"/> bytes of <paramref name="data"/> from <paramref name="offset"/>.</summary>
		private void Update(Md5Context context, byte[] data, uint offset, uint count)
		{
			// The output buffer is null, so only the running hash state changes. An engine must
			// already exist, created by Update(context).
			engine.TransformBlock(data, (int)offset, (int)count, null, 0);
		}

		/// <summary>Completes the digest into <paramref name="digest"/> and starts a new one.</summary>
		private void Finish(byte[] digest, Md5Context context)
		{
			// The empty final block closes the digest. The digest array needs room for 16 bytes.
			engine.TransformFinalBlock(new byte[0], 0, 0);
			engine.Hash.CopyTo(digest, 0);
			Update(context);
		}
	}
}
