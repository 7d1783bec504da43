using CaldaVel.Common;
using CaldaVel.MiteTia.DocumentLibrary;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// CompareOperator enum specifies comparison operators for use in string and number comparison that
	/// take document field values as inputs 
	/// </summary>
	internal enum CompareOperator
	{
		/// <summary>
		/// Equal to
		/// </summary>
		Equal,
		/// <summary>
		/// Greater than
		/// </summary>
		GreaterThan,
		/// <summary>
		/// Greater than or Equal
		/// </summary>
		GreaterThanOrEqual,
		/// <summary>
		/// Less than
		/// </summary>
		LessThan,
		/// <summary>
		/// Less than or Equal
		/// </summary>
		LessThanOrEqual,
		/// <summary>
		/// Not Equal to
		/// </summary>
		NotEqual
	}
}
