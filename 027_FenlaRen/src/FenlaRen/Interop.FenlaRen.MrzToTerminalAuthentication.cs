/*
 * Declares managed views of COM interfaces for an MRZ reader, its parsed MRZ data, an RFID tag and
 * two electronic-passport security results, so .NET code can call the native component through
 * runtime callable wrappers. IMRZReader takes a raw image buffer and returns an IMRZData holding
 * parsed fields and checksum results, while IRFIDTag2 hands out data groups, files and result
 * objects such as IPassiveAuthenticationResult and ITerminalAuthenticationResult. Every interface
 * is IUnknown-based, so calls go through vtable slots in declaration order rather than by DispId.
 * No member sets PreserveSig, so a failing HRESULT is thrown as an exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FenlaRen
{
	/// <summary>
	/// The Guid is the IID the runtime uses in QueryInterface when a COM object is cast to this
	/// type, so it must match the native interface. Adding, removing or reordering members shifts
	/// every later vtable slot, and calls then reach the wrong native method.
	/// </summary>
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
	[Guid("904334DE-24DD-4E32-9DDF-6F671519E6DD")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IMRZData
	{
		/// <summary>
		/// The marshaler turns the returned BSTR into a managed string and frees the native BSTR,
		/// so callers hold only the managed copy.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string getDataItem([In] tMRZDataItem mrzDataItem);

		[MethodImpl(MethodImplOptions.InternalCall)]
		bool getChecksumCheckResult([In] tMRZChecksum checksum);

		/// <summary>
		/// Year, month and day travel as separate 16-bit shorts, so each part must fit within
		/// -32768 to 32767; a four-digit year fits, and a DateTime has to be split into its parts
		/// before the call.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool checkValidityUntil([In] short year, [In] short month, [In] short day);

		/// <summary>
		/// The four doubles are written through out pointers by the native side, so the managed
		/// variables need no initial value and are filled only when the call returns without an
		/// exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void getMRZPosition(out double pLeft, out double pTop, out double pWidth, out double pHeight);

		[DispId(5)]
		int MRZReadTime
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(6)]
		string DocType
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(7)]
		string IssuingState
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(8)]
		string Surname
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(9)]
		string GivenName
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(10)]
		string documentNumber
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(11)]
		string DocumentNumberCheckDigit
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(12)]
		string Nationality
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(13)]
		string dateOfBirth
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(14)]
		string DateOfBirthCheckDigit
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(15)]
		string Sex
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(16)]
		string dateOfExpiry
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(17)]
		string DateOfExpiryCheckDigit
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(18)]
		string OptionalData
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(19)]
		string OptionalDataCheckDigit
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(20)]
		string OverallCheckDigit
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(21)]
		string OptionalData2
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(22)]
		bool DocumentNumberCheckResult
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(23)]
		bool DateOfBirthCheckResult
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(24)]
		bool DateOfExpiryCheckResult
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(25)]
		bool OptionalDataCheckResult
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(26)]
		bool OverallCheckResult
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(27)]
		bool IsValid
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}
	}
	/// <summary>
	/// Each property accessor takes its own vtable slot in the order written, with get before set,
	/// so the accessor pairs matter to the layout as much as the method order does.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("34069D44-DA75-4832-8EAC-71E14BD04AFF")]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
	public interface IMRZReader
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void init();

		[MethodImpl(MethodImplOptions.InternalCall)]
		void unInit();

		/// <summary>
		/// Width, height and stride are shorts, which caps each at 32767. pBuffer is a ref to a
		/// single byte, so the native side receives that byte's address, and callers pass the first
		/// element of their pixel array, for example ref pixels[0]. The array is pinned only for
		/// the duration of the call, so the address is only guaranteed stable while the call runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void recogDocumentMRZ([In] short WidthPixel, [In] short HeightPixel, [In] short Stride, [In] tColorType ColorType, [In] ref byte pBuffer, [In] double widthInMM, [In] double heigthInMM);

		/// <summary>
		/// The result comes back as a runtime callable wrapper typed as IMRZData, which holds the
		/// native reference until it is released or collected.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IMRZData getMRZData();

		[DispId(5)]
		int segmentationContrast
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(6)]
		int segmentationThreshold
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		/// <summary>
		/// The enum marshals as its underlying integer, so the setter passes any integer value
		/// through to native code, including one without a named member.
		/// </summary>
		[DispId(7)]
		tSegmentationFunctions segmentationFunction
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}
	}
	/// <summary>
	/// Although IEPassportSecurityResult is named as the base, the runtime builds this interface's
	/// vtable only from the members declared in this body. Slot order therefore starts at Status,
	/// and no members are inherited from the base declaration.
	/// </summary>
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("BF8661C9-5D54-45A9-AB44-4D24CD977580")]
	public interface IPassiveAuthenticationResult : IEPassportSecurityResult
	{
		[DispId(1)]
		RFID_CHECK_RESULT Status
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(2)]
		int Time
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(3)]
		string HashAlgorithm
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(4)]
		string MessageDigestAlgorithm
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(5)]
		string SignatureAlgorithm
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(6)]
		bool DocumentSignerCertificateOnMRTD
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(7)]
		string DocumentSignerCertificateName
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(8)]
		string CountrySignerCertificateName
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// These RFID_CHECK_RESULT properties report individual checks alongside Status. Enum
		/// values marshal as their underlying integer, so a native code outside the enum's named
		/// members still arrives, as an unnamed value.
		/// </summary>
		[DispId(10)]
		RFID_CHECK_RESULT MessageDigestCheckStatus
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(11)]
		RFID_CHECK_RESULT SignatureCheckStatus
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(12)]
		RFID_CHECK_RESULT CertificateChainCheckStatus
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(13)]
		RFID_CHECK_RESULT DSExpiryCheckStatus
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(14)]
		RFID_CHECK_RESULT CSExpiryCheckStatus
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(15)]
		RFID_CHECK_RESULT CRLExpiryCheckStatus
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(16)]
		RFID_CHECK_RESULT DSRevocationCheckStatus
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(17)]
		RFID_CHECK_RESULT CSRevocationCheckStatus
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}
	}
	/// <summary>
	/// Getters returning interfaces use MarshalAs Interface, so callers get COM references wrapped
	/// for managed use. Tag content is reached through those objects rather than through this
	/// interface's own members.
	/// </summary>
	[ComImport]
	[Guid("905B32DB-AA91-4F24-9D72-83CBB52B8573")]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IRFIDTag2
	{
		/// <summary>
		/// The tDatagroup index is marshaled as its integer value, so the native side decides how
		/// an index without a matching data group is answered.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IBiometricDataGroup getDataGroup([In] tDatagroup index);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IEF_COM getEF_COM();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IEF_SOD getEF_SOD();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IEF_CVCA getEF_CVCA();

		[DispId(5)]
		string SerialNumber
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(6)]
		tRFIDTagType TagType
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(7)]
		tTransferSpeed usedTransferSpeed
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(8)]
		bool isFileSelectNeeded
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(9)]
		IBasicAccessControlResult BasicAccessControlResult
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(10)]
		IPassiveAuthenticationResult PassiveAuthenticationResult
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(11)]
		IActiveAuthenticationResult ActiveAuthenticationResult
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(12)]
		IChipAuthenticationResult ChipAuthenticationResult
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(13)]
		ITerminalAuthenticationResult TerminalAuthenticationResult
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
	/// <summary>
	/// As with the passive result, the vtable comes only from the members declared here, in this
	/// order, starting at Status.
	/// </summary>
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
	[Guid("E1148F12-8168-48C9-9842-6CE9C8505B3C")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ITerminalAuthenticationResult : IEPassportSecurityResult
	{
		[DispId(1)]
		RFID_CHECK_RESULT Status
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(2)]
		int Time
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(3)]
		string Algorithm
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(4)]
		tTA_AccessRights AccessRights
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(5)]
		tTA_Role Role
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Struct marshaling on an object return means the native getter yields a VARIANT. The
		/// runtime converts it to whichever managed type matches its variant type, such as an array
		/// or a string, so callers must check the runtime type before casting. An empty VARIANT
		/// comes back as null.
		/// </summary>
		[DispId(6)]
		object TransmittedCertificates
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
		}
	}
}
