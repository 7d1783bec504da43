using System;
using System.Collections.Generic;
using System.Linq;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// Provide a compare method according to our specific prefix order
	/// </summary>
	internal sealed class PrefixComparer : IComparer<string>
	{
		/// <summary>
		/// Our prefixes in order of preference
		/// </summary>
		internal static readonly string[] Prefixes = new string[] { "DT", "SC", "2D", "MS", "1D", "MRZ", "VI", "VIZ" };

		/// <summary>
		/// Compare two strings according to out prefix ordering
		/// </summary>
		/// <param name="x">
		/// The x.
		/// </param>
		/// <param name="y">
		/// The y.
		/// </param>
		/// <returns>
		/// The <see cref="int"/>.
		/// </returns>
		public int Compare(string x, string y)
		{
			if (x == null)
			{
				throw new ArgumentNullException("x");
			}

			if (y == null)
			{
				throw new ArgumentNullException("y");
			}

			// Unless both names carry a known prefix the result stays 0, so such names compare
			// equal to any name.
			int compareResult = 0;
			string xPrefix = GetPrefix(x);
			string yPrefix = GetPrefix(y);
			if (Prefixes.Contains(xPrefix) && Prefixes.Contains(yPrefix))
			{
				 // Earlier in Prefixes sorts first: "DT a" against "MRZ b" gives 0 - 5 = -5.
				 compareResult = Array.IndexOf(Prefixes, xPrefix) - Array.IndexOf(Prefixes, yPrefix);
			}

			return compareResult;
		}

		/// <summary>
		/// The get prefix.
		/// </summary>
		/// <param name="name">
		/// The name.
		/// </param>
		/// <returns>
		/// The <see cref="string"/>.
		/// </returns>
		internal static string GetPrefix(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			// The prefix is the text before the first space: "MRZ line" gives "MRZ", while "MRZ-1"
			// gives empty.
			string[] split = name.Split(' ');
			string prefix = split.Length > 0 ? split[0].Trim() : string.Empty;
			return !Prefixes.Contains(prefix) ? string.Empty : prefix;
		}
	}
}
