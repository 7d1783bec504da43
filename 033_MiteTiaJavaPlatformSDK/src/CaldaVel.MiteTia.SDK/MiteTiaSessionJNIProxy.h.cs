/*
 * Declares the session proxy's state: the wrapped MiteTiaSession plus JavaVM and Java object
 * pointers.
 */
using CaldaVel.MiteTia.Platform.SDK;

namespace CaldaVel.MiteTia.SDK
{
	internal sealed partial class MiteTiaSessionProxy
	{
		private MiteTiaSession _session;

		private unsafe JavaVM_* _vm;

		private unsafe _jobject* _obj;
	}
}
