/*
 * Holds shared parser constants equal to 1<<28, 1<<24 and 1<<20. It also holds a ResourceManager
 * whose base name comes from StringTable, and a first-name entry list loaded once at type
 * initialization.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using Microsoft.VisualBasic.CompilerServices;

namespace App.DriverLicensing
{
	[StandardModule]
	internal sealed partial class ParserResources
	{
		internal const int BitFlag28 = 268435456;

		internal const int BitFlag24 = 16777216;

		internal const int BitFlag20 = 1048576;

		internal static ResourceManager Resources = new ResourceManager(StringTable.GetString(19753), Assembly.GetExecutingAssembly());

		private static List<string> entries = LoadFirstNameEntries();
	}
}
