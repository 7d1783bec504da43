/*
 * Writes a 20-bit pattern into the lowest bit of 20 bytes of a raw image buffer. Positions, masks
 * and pattern bits are all drawn from a 20-bit shift register seeded from Lock and from the image
 * content. The register lives in the static Field, which every call shares, so calls must not
 * overlap.
 */
namespace CaldaVel.MiteTia.Platform.Engine
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Embeds a keyed bit pattern into raw image data in place.
	/// </summary>
	internal sealed class UserModule
	{
		#region Methods (2) 
		static int Field;

		public static void UserFunction001(IntPtr ImageData, int Height, int LineDelta, int Lock)
		{
			int x;

			int Offset;
			int Lost;
			int Window;
			int Feedback;
			int Leak;

			int[] Pos = new int[20];

			byte Val;

			int[] Mask = new int[20];

			// A result of zero would not reseed, because GaloisMultiply treats 0 as a step
			// request.
			Lost = Lock ^ (Lock >> 24 & 255);
			GaloisMultiply(Lost);

			// Bits 20 to 23 of Lock choose 1 to 16 extra steps.
			Leak = (Lock >> 20 & 15) + 1;
			for (x = 0; x < Leak; ++x)
			{
				GaloisMultiply(0);
			}

			Lost = GaloisMultiply(0);
			GaloisMultiply(Lost);

			// Offsets at or beyond the buffer length are redrawn. Register values never exceed
			// 1048575, so bytes beyond that offset are never chosen.
			Lost = Height * LineDelta;

			Window = 0;
			x = 0;

			while (true)
			{
				Offset = GaloisMultiply(0);

				if (Offset < Lost)
				{
					Val = Marshal.ReadByte(ImageData, Offset);

					Leak = (GaloisMultiply(0) & 3) + 4;

					// One bit from bits 4 to 7 of each of 20 sampled bytes builds Window. Window
					// then reseeds the register, so the chosen positions depend on image content.
					Window = (Window << 1) + ((Val >> Leak & 1));

					if (++x == 20)
					{
						break;
					}
				}
			}
			GaloisMultiply(Window);

			x = 0;

			while (true)
			{
				Offset = GaloisMultiply(0);

				if (Offset < Lost)
				{
					Pos[x] = Offset;
					Mask[x] = GaloisMultiply(0) & 1;

					if (++x == 20)
					{
						break;
					}
				}
			}
			Feedback = GaloisMultiply(0);

			for (x = 0; x < 20; ++x)
			{
				// Clears bit 0 and sets it to Feedback's bit 19-x XOR the mask. For example, a
				// feedback bit of 1 with mask 1 writes 0. A repeated position keeps the last
				// write.
				Val = (byte)(Marshal.ReadByte(ImageData, Pos[x]) & ~(1 << 0));
				Leak = Feedback >> 19 - x & 1;

				Val |= (byte)(Leak ^ Mask[x]);

				Marshal.WriteByte(ImageData, Pos[x], Val);
			}
		}

		private static int GaloisMultiply(int seed)
		{
			if (seed != 0)
			{
				Field = seed & 1048575;

				return 0;
			}
			// Shifts left within 20 bits and feeds in bit19 XOR bit16. For example, Field 0x80000
			// becomes 1. A nonzero seed only loads Field and returns 0.
			Field = (Field >> 19 & 1 ^ Field >> 16 & 1) + (Field << 1 & 1048575);

			return Field;
		}
		#endregion Methods 
	}
}
