using System;

namespace App.DriverLicensing
{
	internal partial class NameIssueDateFormat
	{
		/// <summary>The birth-date code: 40 a month before the birth month plus the day.</summary>
		private static int CalculateBirthDateCode(DateTime birthdate)
		{
			// Month 3, day 15 gives 2 * 40 + 15 = 95; month 12, day 31 gives 471.
			return (birthdate.Month - 1) * 40 + birthdate.Day;
		}
	}
}
