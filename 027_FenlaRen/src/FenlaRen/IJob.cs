/*
 * Models a job as a string property bag plus an ordered list of sub-jobs. Sub-jobs can be added by
 * type, inserted or removed at a position, counted, and fetched by position.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace FenlaRen;

[ComImport]
[Guid("D5BE5B0F-79FF-410C-843B-936660DCEC58")]
[TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IJob
{
	/// <summary>
	/// Property names and values both cross as BSTRs.
	/// </summary>
	void setPropertyString([In][MarshalAs(UnmanagedType.BStr)] string szPropertyName, [In][MarshalAs(UnmanagedType.BStr)] string szStringValue);

	[return: MarshalAs(UnmanagedType.BStr)]
	string getPropertyString([In][MarshalAs(UnmanagedType.BStr)] string szPropertyName);

	void deleteProperty([In][MarshalAs(UnmanagedType.BStr)] string szPropertyName);

	/// <summary>
	/// Sub-jobs are returned and inserted as the job type rather than IJob, marshalled as COM
	/// interface pointers.
	/// </summary>
	[return: MarshalAs(UnmanagedType.Interface)]
	job addSubJob([In]tJobType JobType);

	void insertSubJob([In]uint position, [In][MarshalAs(UnmanagedType.Interface)] job pJob);

	void removeSubJobAt([In]uint position);

	uint getSubJobCount();

	[return: MarshalAs(UnmanagedType.Interface)]
	job getSubJobAt([In]uint position);
}
