namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// Integer scale factors (powers of two, as the imaging arithmetic operations take them) for 8-bit pixel values.
	/// </summary>
	internal static class ValueRange8
	{
		/// <summary>
		/// Scale factor that keeps the sum of two 8-bit values within the 8-bit range (the sum is halved).
		/// </summary>
		public const int Max = 1;
	}
}
