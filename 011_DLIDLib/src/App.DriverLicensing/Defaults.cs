using System;
using System.Reflection;

namespace App.DriverLicensing
{
	/// <summary>
	/// Shared helpers for normalising element text and naming the product in messages.
	/// </summary>
	internal sealed partial class Defaults
	{
		/// <summary>
		/// The product name used in licence messages (the assembly's product attribute, else its name).
		/// </summary>
		internal static string GetProductName()
		{
			Assembly assembly = typeof(Defaults).Assembly;
			// The attribute is looked up on this assembly only. A missing or empty product falls
			// back to the assembly's simple name.
			object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
			if (attributes.Length > 0 && !string.IsNullOrEmpty(((AssemblyProductAttribute)attributes[0]).Product))
			{
				return ((AssemblyProductAttribute)attributes[0]).Product;
			}
			return assembly.GetName().Name;
		}

		/// <summary>
		/// Upper-cases and trims an element value; <c>null</c> stays <c>null</c>.
		/// </summary>
		internal static string Normalize(string value)
		{
			if (value == null)
			{
				return null;
			}
			// Trimming comes first and the shared Culture is used, so the result does not depend
			// on the thread's culture.
			return value.Trim().ToUpper(Culture);
		}

		/// <summary>
		/// Turns a blank value into <c>null</c>.
		/// </summary>
		internal static string inBlank(string value)
		{
			// Whitespace-only counts as blank. A value that is not blank comes back untrimmed.
			if (value == null || value.Trim().Length == 0)
			{
				return null;
			}
			return value;
		}

		/// <summary>
		/// Turns <c>null</c> into an empty string and trims the value.
		/// </summary>
		internal static string TrimOrEmpty(string value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			return value.Trim();
		}

		/// <summary>
		/// Whether messages should speak of a device rather than a computer (Windows CE).
		/// </summary>
		internal static bool IsAlternateText()
		{
			// Only Windows CE counts. Every other platform gets the computer wording.
			return Environment.OSVersion.Platform == PlatformID.WinCE;
		}

		/// <summary>
		/// The line separator used in messages.
		/// </summary>
		internal static string NewLine()
		{
			return Environment.NewLine;
		}
	}
}
