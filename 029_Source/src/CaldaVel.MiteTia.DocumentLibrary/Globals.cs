/*
 * Holds one static database connection that any code in the assembly can set and read; the private
 * constructor blocks instances.
 */
#pragma warning disable CS1591

using System.Data.Common;
using System.Diagnostics;

namespace CaldaVel.MiteTia.DocumentLibrary
{
	internal sealed class Globals {

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private static DbConnection _connection;

		private Globals() {
		}

		public static DbConnection DbConnection { get { return _connection; } set { _connection = value; } }
	}
}

#pragma warning restore CS1591
