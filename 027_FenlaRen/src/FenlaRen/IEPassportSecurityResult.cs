/*
 * Reports a security check outcome as an RFID_CHECK_RESULT status and an integer time, both
 * read-only COM properties.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace FenlaRen;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
[Guid("400E763D-3C58-4362-83C0-199F23014C4E")]
public interface IEPassportSecurityResult
{
	[DispId(1)]
	RFID_CHECK_RESULT Status
	{
		get;
	}

	[DispId(2)]
	int Time
	{
		get;
	}
}
