using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.RegularExpressions;

using CaldaVel.MiteTia.DocumentLibrary; 
using CaldaVel.MiteTia.Common; 

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// IDateFormatterStrategy interface.
	/// </summary>
	internal interface IDateFormatterStrategy
	{
		/// <summary>
		/// Formats the field, where DateFieldFormat can be null. 
		/// </summary>
		/// <returns>The field.</returns>
		/// <param name="field">Field.</param>
		/// <param name="culture">Culture.</param>
		/// <param name="dateFieldFormat">Date field format.</param>
		/// <param name="regex">Regex.</param>
		DateTime FormatField(DocumentField field, CultureInfo culture, DateFieldFormat dateFieldFormat, Regex regex);

		/// <summary>
		/// Sets the high end of the two digit year.
		/// </summary>
		/// <param name="twoDigitMax">Two digit max.</param>
		void SetTwoDigitYearMax(int twoDigitMax);
	}
}
