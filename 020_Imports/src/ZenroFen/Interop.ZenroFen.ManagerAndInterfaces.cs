/*
 * Declares managed bindings to a native COM reader component, so C# can call it without
 * hand-written marshalling. RFIDManager2Class is the creatable entry point: constructing it
 * activates the COM class by its Guid, and its extern methods forward into the native object
 * through the interfaces it lists, including IRFIDReader and IUnmanagedReader declared here.
 * Reader calls return interface-typed objects. Those deriving from ILDSObject yield a size and a
 * buffer pointer through getData or findDataByTag and expose releaseDataBuffer. No member uses
 * PreserveSig, so a failing HRESULT from any call surfaces as an exception rather than a return
 * value.
 */
namespace ZenroFen
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	/// <summary>
	/// Because this interface is bound through IUnknown, callers reach members by vtable slot in
	/// declaration order. The order of these members, including the redeclared ILDSObject methods
	/// placed between the properties, must match the native interface exactly, or every later call
	/// lands in the wrong slot.
	/// </summary>
	[ComImport, Guid("026fdf80-bbca-4b51-b6a1-367d7784e9d1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
	public interface IDataGroup : ILDSObject
	{
		/// <summary>
		/// The new keyword redeclares the inherited method so it takes a slot in this interface's
		/// own layout, since COM interop does not carry base interface slots into a derived
		/// interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void getData(out int pSize, [Out] IntPtr ppDataBuffer);

		/// <summary>
		/// DispIds matter only to late-bound IDispatch callers; managed calls through an
		/// IUnknown-bound interface go by slot, so these numbers do not set call order.
		/// </summary>
		[DispId(2)]
		bool isActive
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(3)]
		bool isDataValid
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(4)]
		string ObjectName
		{
			// The returned BSTR is converted into a managed string, so the caller never frees
			// native memory for it.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(5)]
		int DataSize
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(6)]
		int BytesRead
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(7)]
		int ReadTime
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// tagID is a signed 16-bit short, so a tag above 32767 must be passed wrapped, e.g. 0x8001
		/// becomes unchecked((short)0x8001), which is -32767.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void findDataByTag([In] short tagID, out int pSize, [Out] IntPtr ppDataBuffer);

		[MethodImpl(MethodImplOptions.InternalCall)]
		new void releaseDataBuffer([In] IntPtr ppDataBuffer);

		/// <summary>
		/// The native value arrives as the enum's underlying integer; a number the enum does not
		/// name still comes through unchanged.
		/// </summary>
		[DispId(10)]
		RFID_CHECK_RESULT DGStatus
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}
	}
	/// <summary>
	/// Repeats the three ILDSObject members first, in base order, and then adds containsDataGroup,
	/// so its first three slots line up with ILDSObject's.
	/// </summary>
	[ComImport, Guid("d9fca5b0-00ca-44df-af1c-922f3a4f2097"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
	public interface IEF_COM : ILDSObject
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void getData(out int pSize, [Out] IntPtr ppDataBuffer);

		[MethodImpl(MethodImplOptions.InternalCall)]
		new void findDataByTag([In] short tagID, out int pSize, [Out] IntPtr ppDataBuffer);

		[MethodImpl(MethodImplOptions.InternalCall)]
		new void releaseDataBuffer([In] IntPtr ppDataBuffer);

		/// <summary>
		/// The bool result is marshalled by default as a VARIANT_BOOL in COM interop.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool containsDataGroup([In] tDatagroup index);
	}
	/// <summary>
	/// Adds nothing beyond ILDSObject's members but carries its own Guid, so casting a native
	/// object to it performs a QueryInterface and throws InvalidCastException if the object does
	/// not expose this interface.
	/// </summary>
	[ComImport, Guid("9dbfeee6-2a39-4720-a654-685808c48d7f"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
	public interface IEF_CVCA : ILDSObject
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void getData(out int pSize, [Out] IntPtr ppDataBuffer);

		[MethodImpl(MethodImplOptions.InternalCall)]
		new void findDataByTag([In] short tagID, out int pSize, [Out] IntPtr ppDataBuffer);

		[MethodImpl(MethodImplOptions.InternalCall)]
		new void releaseDataBuffer([In] IntPtr ppDataBuffer);
	}
	/// <summary>
	/// Same members as IEF_CVCA; only the Guid tells them apart, so the two are not
	/// interchangeable.
	/// </summary>
	[ComImport, Guid("c262eb2a-cbbe-4992-9f78-94bd634f9259"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
	public interface IEF_SOD : ILDSObject
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void getData(out int pSize, [Out] IntPtr ppDataBuffer);

		[MethodImpl(MethodImplOptions.InternalCall)]
		new void findDataByTag([In] short tagID, out int pSize, [Out] IntPtr ppDataBuffer);

		[MethodImpl(MethodImplOptions.InternalCall)]
		new void releaseDataBuffer([In] IntPtr ppDataBuffer);
	}
	/// <summary>
	/// Base layout of three slots in this order. The size comes back through pSize, findDataByTag
	/// adds a leading tag number to getData's shape, and releaseDataBuffer takes a pointer of the
	/// same IntPtr type.
	/// </summary>
	[ComImport, Guid("751f32be-ffdf-4b49-97e0-80599daca310"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible), ComConversionLoss]
	public interface ILDSObject
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void getData(out int pSize, [Out] IntPtr ppDataBuffer);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void findDataByTag([In] short tagID, out int pSize, [Out] IntPtr ppDataBuffer);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void releaseDataBuffer([In] IntPtr ppDataBuffer);
	}
	/// <summary>
	/// Single-member interface that RFIDManager2Class also implements, so a reader can be handed
	/// around exposing only switchOnAntenna.
	/// </summary>
	[ComImport, Guid("259c564d-e8d5-469c-8938-c8710c9b5051"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FNonExtensible)]
	public interface IRFIDReader
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void switchOnAntenna([In] bool on);
	}
	[ComImport, Guid("fde16ad7-05f6-46a7-b314-0c93cc84d624"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
	public interface IRFIDTag
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		BiometricDataGroup getDataGroup([In] tDatagroup index);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		EF_COM getEF_COM();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		EF_SOD getEF_SOD();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		EF_CVCA getEF_CVCA();

		/// <summary>
		/// UnmanagedType.Struct on an object return means a VARIANT, so the result is whatever
		/// value it carries, such as a boxed number, string or array, and callers must check its
		/// runtime type.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object getTransmittedCertificates();
	}
	/// <summary>
	/// Matches IRFIDTag's first four slots without getTransmittedCertificates, under a different
	/// Guid, so a native object may expose either one and each needs its own cast.
	/// </summary>
	[ComImport, Guid("905b32db-aa91-4f24-9d72-83cbb52b8573"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FNonExtensible)]
	public interface IRFIDTag2
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		BiometricDataGroup getDataGroup([In] tDatagroup index);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		EF_COM getEF_COM();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		EF_SOD getEF_SOD();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		EF_CVCA getEF_CVCA();
	}
	/// <summary>
	/// None of the methods after openChip take a chip or session argument, so the chip they act on
	/// is kept inside the native object between calls.
	/// </summary>
	[ComImport, Guid("377bb73d-9f9d-4e8c-9c71-aa48c027ba25"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FNonExtensible)]
	public interface IUnmanagedReader
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		BasicAccessControlResult openChip([In][MarshalAs(UnmanagedType.BStr)] string DocumentNumber, [In][MarshalAs(UnmanagedType.BStr)] string DateOfBirth, [In][MarshalAs(UnmanagedType.BStr)] string DateOfExpiry);

		[MethodImpl(MethodImplOptions.InternalCall)]
		void closeChip();

		/// <summary>
		/// The returned interface pointer is wrapped in a runtime callable wrapper that keeps the
		/// native object alive until it is released or collected.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		BiometricDataGroup readChip([In] tDatagroup index);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		EF_COM getEF_COM();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		EF_SOD getEF_SOD();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		EF_CVCA getEF_CVCA();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		PassiveAuthenticationResult startPassiveAuthentication();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ActiveAuthenticationResult performActiveAuthentication();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ChipAuthenticationResult performChipAuthentication();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		TerminalAuthenticationResult performTerminalAuthentication();
	}
	/// <summary>
	/// FCanCreate marks the class creatable, and new activates it by this Guid. ClassInterface None
	/// exposes no generated class interface, so calls go through the listed interfaces.
	/// ComSourceInterfaces names the outgoing event interface, and subscribing through the
	/// _IRFIDManager2Events_Event members connects handlers to the native object's events.
	/// </summary>
	[ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("ef556f8e-7e32-4ca9-a8ca-f918f3b2383d"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces(typeof(_IRFIDManager2Events))]
	public class RFIDManager2Class : IRFIDManager2, RFIDManager2, _IRFIDManager2Events_Event, IRFIDReader, IUnmanagedReader
	{
		/// <summary>
		/// extern with InternalCall and no body: the runtime routes each call to the native object
		/// through the interface declaring the matching member, so these signatures must stay
		/// identical to those declarations.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void init([In][MarshalAs(UnmanagedType.BStr)] string deviceID, [In][MarshalAs(UnmanagedType.BStr)] string PACertificateProvider, [In][MarshalAs(UnmanagedType.BStr)] string KeyManager, [In][MarshalAs(UnmanagedType.BStr)] string TACertificateProvider);

		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void unInit();

		/// <summary>
		/// Returned as a VARIANT like getTransmittedCertificates, so the caller must inspect the
		/// runtime type of the object it gets.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		public virtual extern object inventory();

		/// <summary>
		/// Takes a tag identifier plus the same three document strings that openChip takes, all as
		/// BSTRs, followed by two flags.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void startReadTransponder([In][MarshalAs(UnmanagedType.BStr)] string tagID, [In][MarshalAs(UnmanagedType.BStr)] string DocumentNumber, [In][MarshalAs(UnmanagedType.BStr)] string DateOfBirth, [In][MarshalAs(UnmanagedType.BStr)] string DateOfExpiry, [In] bool sync, [In] bool block);

		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void abortCurrentAction();

		/// <summary>
		/// Implements IRFIDReader's only member.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void switchOnAntenna([In] bool on);

		/// <summary>
		/// This method and those below through performTerminalAuthentication implement
		/// IUnmanagedReader, with signatures identical to that interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern BasicAccessControlResult openChip([In][MarshalAs(UnmanagedType.BStr)] string DocumentNumber, [In][MarshalAs(UnmanagedType.BStr)] string DateOfBirth, [In][MarshalAs(UnmanagedType.BStr)] string DateOfExpiry);

		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void closeChip();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern BiometricDataGroup readChip([In] tDatagroup index);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern EF_COM getEF_COM();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern EF_SOD getEF_SOD();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern EF_CVCA getEF_CVCA();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern PassiveAuthenticationResult startPassiveAuthentication();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern ActiveAuthenticationResult performActiveAuthentication();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern ChipAuthenticationResult performChipAuthentication();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern TerminalAuthenticationResult performTerminalAuthentication();
	}
}
