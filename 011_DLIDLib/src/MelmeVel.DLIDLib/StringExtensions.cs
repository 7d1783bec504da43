using System;

namespace MelmeVel.DLIDLib
{
	/// <summary>
	/// String helpers used when splitting document fields.
	/// </summary>
	internal static class StringExtensions
	{
		/// <summary>
		/// The part of <paramref name="text"/> before the first <paramref name="value"/>; all of it when <paramref name="value"/> is absent or empty.
		/// </summary>
		internal static string Before(this string text, string value)
		{
			if (text == null || string.IsNullOrEmpty(value))
			{
				return text;
			}
			int index = text.IndexOf(value, StringComparison.Ordinal);
			return index < 0 ? text : text.Substring(0, index);
		}
	}
}
