using System;
using System.Diagnostics;


namespace CaldaVel.MiteTia.Common
{
	/// <summary>
	/// A field decoded from a document chip data group: its type and value. The value of a
	/// container field (images, templates, feature points) is an array of nested fields.
	/// </summary>
	[DebuggerDisplay("Type = {Type}, Value = {Value}")]
	public sealed class ChipFieldInfo
	{
		/// <summary>
		/// Both properties are set only here; the private setters keep an instance unchanged after
		/// construction.
		/// </summary>
		public ChipFieldInfo(ChipField type, object value)
		{
			Type = type;
			Value = value;
		}

		public ChipField Type { get; private set; }

		public object Value { get; private set; }
	}
}
