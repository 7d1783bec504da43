/*
 * Loads the byte table behind StringTable once, from the manifest resource named by the assembly's
 * own name twice over, passed through ResourceStreamLoader.ir.
 */
using System.Reflection;

namespace App.DriverLicensing
{
	internal partial class StringTable
	{
		internal static readonly byte[] encodedBytes;

		static StringTable()
		{
			if (encodedBytes == null)
			{
				Assembly executingAssembly = Assembly.GetExecutingAssembly();
				string name = executingAssembly.GetName().Name;
				encodedBytes = ResourceStreamLoader.ir(executingAssembly.GetManifestResourceStream(name + name));
			}
		}
	}
}
