using System;

namespace CaldaVel.Common.Imaging.ImageOperations
{
	public partial class ColorDifference
	{
		/// <summary>
		/// Converts one RGB colour to CIE-L*a*b* (D65 white) in the 8-bit form of ippiBGRToLab_8u_C3R:
		/// L = L* * 255 / 100, a = a* + 128, b = b* + 128
		/// </summary>
		public static void RGBToLAB(byte r, byte g, byte b, out byte L, out byte A, out byte B)
		{
			double R = r / 255.0, G = g / 255.0, Bl = b / 255.0;

			double x = (0.412453 * R + 0.357580 * G + 0.180423 * Bl) / 0.950455;
			double y = 0.212671 * R + 0.715160 * G + 0.072169 * Bl;
			double z = (0.019334 * R + 0.119193 * G + 0.950227 * Bl) / 1.088753;

			double l = y > 0.008856 ? 116.0 * Math.Pow(y, 1.0 / 3.0) - 16.0 : 903.3 * y;
			double a = 500.0 * (LabF(x) - LabF(y));
			double bb = 200.0 * (LabF(y) - LabF(z));

			// White gives L=255 and A=B=128, and black gives L=0 and A=B=128.
			L = ToByte(l * 255.0 / 100.0);
			A = ToByte(a + 128.0);
			B = ToByte(bb + 128.0);
		}

		private static double LabF(double t)
		{
			return t > 0.008856 ? Math.Pow(t, 1.0 / 3.0) : 7.787 * t + 16.0 / 116.0;
		}

		/// <summary>
		/// Rounds and clamps to 0..255. Math.Round sends halves to the even neighbour, so 126.5
		/// becomes 126.
		/// </summary>
		private static byte ToByte(double v)
		{
			return (byte)Math.Max(0, Math.Min(255, Math.Round(v)));
		}
	}
}
