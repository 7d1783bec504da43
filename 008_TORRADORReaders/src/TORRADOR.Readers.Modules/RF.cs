using System;
using System.Threading;
using System.Runtime.InteropServices;

using TORRADOR.Readers.FullPage.LowLevel;
using TORRADOR.Readers.FullPage;
using TORRADOR.Readers.Imaging;
using TORRADOR.Readers.Interop;

namespace TORRADOR.Readers.Modules
{
	/// <summary>
	/// RF Module.
	/// </summary>
	public class RF
	{
		/// <summary>
		/// Enumeration of RF Item numbers.
		/// </summary>
		public enum RFItem
		{
			/// <summary> ePassport EF_COM.</summary>
			RFID_EF_COM = 0,
			/// <summary> ePassport EF_SOD.</summary>
			RFID_EF_SOD,
			/// <summary> ePassport DG1.</summary>
			RFID_DG1,
			/// <summary> ePassport DG2.</summary>
			RFID_DG2,
			/// <summary> ePassport DG3.</summary>
			RFID_DG3,
			/// <summary> ePassport DG4.</summary>
			RFID_DG4,
			/// <summary> ePassport DG5.</summary>
			RFID_DG5,
			/// <summary> ePassport DG6.</summary>
			RFID_DG6,
			/// <summary> ePassport DG7.</summary>
			RFID_DG7,
			/// <summary> ePassport DG8.</summary>
			RFID_DG8,
			/// <summary> ePassport DG9.</summary>
			RFID_DG9,
			/// <summary> ePassport DG10.</summary>
			RFID_DG10,
			/// <summary> ePassport DG11.</summary>
			RFID_DG11,
			/// <summary> ePassport DG12.</summary>
			RFID_DG12,
			/// <summary> ePassport DG13.</summary>
			RFID_DG13,
			/// <summary> ePassport DG14.</summary>
			RFID_DG14,
			/// <summary> ePassport DG15.</summary>
			RFID_DG15,
			/// <summary> ePassport DG16.</summary>
			RFID_DG16,
			/// <summary> eID DG1.</summary>
			RFID_DG1_EID,
			/// <summary> eID DG2.</summary>
			RFID_DG2_EID,
			/// <summary> eID DG3.</summary>
			RFID_DG3_EID,
			/// <summary> eID DG4.</summary>
			RFID_DG4_EID,
			/// <summary> eID DG5.</summary>
			RFID_DG5_EID,
			/// <summary> eID DG6.</summary>
			RFID_DG6_EID,
			/// <summary> eID DG7.</summary>
			RFID_DG7_EID,
			/// <summary> eID DG8.</summary>
			RFID_DG8_EID,
			/// <summary> eID DG9.</summary>
			RFID_DG9_EID,
			/// <summary> eID DG10.</summary>
			RFID_DG10_EID,
			/// <summary> eID DG11.</summary>
			RFID_DG11_EID,
			/// <summary> eID DG12.</summary>
			RFID_DG12_EID,
			/// <summary> eID DG13.</summary>
			RFID_DG13_EID,
			/// <summary> eID DG14.</summary>
			RFID_DG14_EID,
			/// <summary> eID DG15.</summary>
			RFID_DG15_EID,
			/// <summary> eID DG16.</summary>
			RFID_DG16_EID,
			/// <summary> eID DG17.</summary>
			RFID_DG17_EID,
			/// <summary> eID DG18.</summary>
			RFID_DG18_EID,
			/// <summary> eID DG19.</summary>
			RFID_DG19_EID,
			/// <summary> eID DG20.</summary>
			RFID_DG20_EID,
			/// <summary> eID DG21.</summary>
			RFID_DG21_EID,
			/// <summary> eID DG22.</summary>
			RFID_DG22_EID,
			/// <summary> eDL DG1.</summary>
			RFID_DG1_EDL,
			/// <summary> eDL DG2.</summary>
			RFID_DG2_EDL,
			/// <summary> eDL DG3.</summary>
			RFID_DG3_EDL,
			/// <summary> eDL DG4.</summary>
			RFID_DG4_EDL,
			/// <summary> eDL DG5.</summary>
			RFID_DG5_EDL,
			/// <summary> eDL DG6.</summary>
			RFID_DG6_EDL,
			/// <summary> eDL DG7.</summary>
			RFID_DG7_EDL,
			/// <summary> eDL DG8.</summary>
			RFID_DG8_EDL,
			/// <summary> eDL DG9.</summary>
			RFID_DG9_EDL,
			/// <summary> eDL DG10.</summary>
			RFID_DG10_EDL,
			/// <summary> eDL DG11.</summary>
			RFID_DG11_EDL,
			/// <summary> eDL DG12.</summary>
			RFID_DG12_EDL,
			/// <summary> eDL DG13.</summary>
			RFID_DG13_EDL,
			/// <summary> eDL DG14.</summary>
			RFID_DG14_EDL,
			/// <summary> EF_CVCA.</summary>
			RFID_EF_CVCA_FILE,
			/// <summary> EF_CardAccess.</summary>
			RFID_EF_CARD_ACCESS,
			/// <summary> EF_CardSecurity.</summary>
			RFID_EF_CARD_SECURITY,
			/// <summary> EF_ChipSecurity.</summary>
			RFID_EF_CHIP_SECURITY,
			/// <summary> Total number of file indexes.</summary>
			NUM_RF_ITEMS
		};

		/// <summary>
		/// Enumeration of certificate types.
		/// </summary>
		public enum CertType
		{
			/// <summary> unknown cert type or error decoding cert.</summary>
			CT_INVALID = 0,
			/// <summary> cert type is Document Signer.</summary>
			CT_DOC_SIGNER_CERT,
			/// <summary> cert type is Country Signer.</summary>
			CT_COUNTRY_SIGNER_CERT,
			/// <summary> cert type is Certificate Revocation List.</summary>
			CT_CERTIFICATE_REVOCATION_LIST,
			/// <summary> cert type is CA for secure messaging over contactless interface; Self-signed certificate.</summary>
			CT_CVCA_CERT,
			/// <summary> cert type is CA for secure messaging over contactless interface; Signed by CVCA.</summary>
			CT_DV_CERT,
			/// <summary> cert type is Inspection Systems DSC used for EAC.</summary>
			CT_IS_CERT,
			/// <summary> cert type is private key for IS cert.</summary>
			CT_IS_PRIVATE_KEY,
			/// <summary> cert type is Authentication Terminal DSC used for eIDAS.</summary>
			CT_AT_CERT,
			/// <summary> cert type is Document Signer.</summary>
			CT_DOC_SIGNER_CERT_DGC
		};

		/// <summary>
		/// Enumeration of terminal types.
		/// </summary>
		public enum TORRADORReaderTerminalType
		{
			/// <summary> reader is to be used as an inspection system.</summary>
			INSPECTION_SYSTEM = 0,
			/// <summary> reader is to be used as an authentication terminal.</summary>
			AUTHENTICATION_TERMINAL,
			/// <summary> reader is to be used as a signature terminal.</summary>
			SIGNATURE_TERMINAL
		};

		/// <summary>
		/// Enumeration of methods for obtaining certificates.
		/// </summary>
		public enum ExternalCertMode
		{
			/// <summary> read certs from user supplied folder.</summary>
			ECM_CERT_FILE_STORE = 1,
			/// <summary> custom callback specified with 'TORRADORReader_ProcessSettings::ExternalDocSignerCertCallback'.</summary>
			ECM_CERT_CALLBACK,
			/// <summary> WebService for cert specified with 'TORRADORReader_ProcessSettings::ExternalCertSignRequest'.</summary>
			ECM_SIGN_REQUEST,
			/// <summary> use certs obtained from ISS server.</summary>
			ECM_USE_3M_ISS
		}

		/// <summary>
		/// Enumeration of modes for reading Document Signer Certificate.
		/// </summary>
		public enum DocSignerCertMode
		{
			/// <summary> use cert from chip only, abort if not present.</summary>
			DSCM_ON_CHIP_ONLY = 1,
			/// <summary> use external cert only, abort if not present.</summary>
			DSCM_EXTERNAL_ONLY,
			/// <summary> use cert from chip first, if not present revert to external.</summary>
			DSCM_ON_CHIP_THEN_EXTERNAL,
			/// <summary> use external cert first, if not present revert to chip.</summary>
			DSCM_EXTERNAL_THEN_ON_CHIP,
			/// <summary> use cert from ISS server, matching against cert on chip if present.</summary>
			DSCM_USE_3M_ISS
		}

		/// <summary>
		/// Validation code for validating documents
		/// </summary>
		public enum ValidationCode
		{
			/// <summary> validation not performed.</summary>
			RFID_VC_NOT_PERFORMED = -1,
			/// <summary> document not valid.</summary>
			RFID_VC_INVALID,
			/// <summary> document valid.</summary>
			RFID_VC_VALID,
			/// <summary> document valid but Document Signer Certificate for document has been revoked.</summary>
			RFID_VC_VALID_WITH_REVOKED_CERT,
			/// <summary> document not testable because no Document Signer Certificate has been loaded.</summary>
			RFID_VC_NO_DSC_LOADED,
			/// <summary> document not testable because no Country Signer Certificate has been loaded.</summary>
			RFID_VC_NO_CSC_LOADED
		};

		/// <summary>
		/// Allowed password methods
		/// </summary>
		public enum AllowedPasswordMethods
		{
			/// <summary> only MRZ is to be used.</summary>
			ALLOWED_METHOD_MRZ = 0,
			/// <summary> use MRZ first, then CAN if Inspection System certificate authentication fails.</summary>
			ALLOWED_METHOD_MRZ_CAN,
			/// <summary> only PIN is to be used.</summary>
			ALLOWED_METHOD_PIN,
			/// <summary> use PIN first, then CAN if Authentication Terminal certificate authentication fails.</summary>
			ALLOWED_METHOD_PIN_CAN,
			/// <summary> use PIN, then CAN, then PUK if Authentication Terminal certificate authentication fails.</summary>
			ALLOWED_METHOD_PIN_CAN_PUK
		};
        
		/// <summary>
		/// Access control password types.
		/// </summary>
		public enum AccessControlPasswordMethod
		{
			/// <summary> obtain required MRZ fields (document ID, DOB and DOE) from reader.</summary>
			PASSWORD_MRZ_REQUIRED_FIELDS_ONLY,
			/// <summary> use full MRZ.</summary>
			PASSWORD_MRZ,
			/// <summary> use card access number (CAN).</summary>
			PASSWORD_CAN,
			/// <summary> use PIN.</summary>
			PASSWORD_PIN,
			/// <summary> use PUK.</summary>
			PASSWORD_PUK
		};

		/// <summary>
		/// Structure for supplying full access control password data.
		/// </summary>
#pragma warning disable 1591
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct RFAccessControlPasswords
		{
			/// <summary>concatenated MRZ string containing document number, YOB, MOB, DOB, YOE, MOE, DOE fields.</summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 200)]
			public string puFullMRZ;
			/// <summary>document number only from MRZ.</summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
			public string puDocNumber;
			/// <summary>date of birth only from MRZ.</summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
			public string puDateOfBirth;
			/// <summary>date of expiry only from MRZ.</summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
			public string puDateOfExpiry;
			/// <summary>Card Access Number (CAN).</summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
			public string puCardAccessNumber;
		};
#pragma warning restore 1591

		/// <summary>
		/// Enumeration of RF Application Modes.
		/// </summary>
		public enum RF_APPLICATION_MODE
		{
#pragma warning disable 1591
			/// <summary>
			/// Values are distinct bits (1, 2, 4, 8), so several modes fit in one value, e.g.
			/// EPASSPORT | EDL = 5.
			/// </summary>
			EPASSPORT = 1,
			EID = 2,
			EDL = 4,
			IDL = 8
#pragma warning restore 1591
		};
		
		/// <summary>
		/// Enumeration of Passport Applications.
		/// </summary>
		public enum PASSPORT_APPLICATION
		{
#pragma warning disable 1591
			/// <summary>
			/// Numbered 0 to 3, unlike RF_APPLICATION_MODE. EID is 1 here but 2 there, so the two
			/// enums must not be cast into each other.
			/// </summary>
			EPASSPORT,
			EID,
			EDL,
			IDL
#pragma warning restore 1591
		};

		/// <summary>
		/// Enumeration of Antenna Modes.
		/// </summary>
		public enum AntennaMode
		{
			/// <summary>Use Single</summary>
			AM_SINGLE,
			/// <summary>Dual - Use Data Page first, then Non Data Page</summary>
			AM_DUAL_USE_DATA_PAGE,
			/// <summary>Dual - Use Non Data Page first, then Data Page</summary>
			AM_DUAL_USE_NON_DATA_PAGE,
			/// <summary>Dual - Use Data Page first, then Non Data Page</summary>
			AM_DUAL_USE_DATA_PAGE_THEN_NON_DATA_PAGE,
			/// <summary>Dual - Use Non Data Page first, then Data Page</summary>
			AM_DUAL_USE_NON_DATA_PAGE_THEN_DATA_PAGE,
			/// <summary>Dual - Use Page last chip was found on first</summary>
			AM_DUAL_USE_LAST_FOUND_FIRST
		};

		/// <summary>
		/// Enumeration of TriState options.
		/// </summary>
		public enum TriState
		{
			/// <summary>Failure.</summary>
			TS_FAILURE = -1,
			/// <summary>Not Performed.</summary>
			TS_NOT_PERFORMED,
			/// <summary>Success.</summary>
			TS_SUCCESS
		};

		/// <summary>
		/// Function to initialise the Radio Frequency Identification (RFID) module and ISO7816-4 Smart Card functionality of the Readers SDK and USB Smart Card Serial Interface (SCSI) transport layer.
		/// </summary>
		/// <param name="aSettings">data structure containing global settings for the RF module</param>
		/// <param name="aBacStringCallback">user supplied custom callback to override or supplement certificate validation</param>
		/// <param name="aRFProgressCallback">user supplied callback to receive progress information for RFID processes</param>
		/// <param name="aMRZDataRequiredFieldsOnly">only supply the required fields (document ID, DOB and DOE) in the 'TORRADORReader_FullPassportMRZData' structure to STA requests</param>
		/// <param name="aStartSuspended">if false then Initialise() is blocking until the RF module is fully ready. Otherwise Resume() must be called explicitly</param>
		/// <param name="aParam">user parameter which is returned in callbacks</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode Initialise(
			RFIDSettings aSettings,
			BacDelegate aBacStringCallback,
			DataDelegate aRFProgressCallback,
			bool aMRZDataRequiredFieldsOnly,
			bool aStartSuspended,
			IntPtr aParam)
		{
			MulticastDelegate bacCallback = null;
			MulticastDelegate rfCallback = null;
			if(null != aBacStringCallback)
				bacCallback = aBacStringCallback;
			if(null != aRFProgressCallback)
				rfCallback = aRFProgressCallback;
			// With aStartSuspended true this returns before the module is ready, and Resume() must
			// be called before chip operations. Both callbacks may be null and are passed through
			// unchanged.
			return LowLevelAPI.RFInitialise(ref aSettings, bacCallback, rfCallback, aMRZDataRequiredFieldsOnly, aStartSuspended, aParam);
		}

		/// <summary>
		/// Supply callback to be used to provide password for documents with chip security provided by BAC or PACE.
		/// </summary>
		/// <param name="passwordCallback">user supplied custom callback providing password</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode SetRFPasswordCallback(
			RFPasswordDelegate passwordCallback)
		{
			// The delegate is forwarded as given, with no conversion to MulticastDelegate as in
			// the other wrappers.
			return LowLevelAPI.RFSetRFPasswordCallback(passwordCallback);
		}
		
		/// <summary>
		/// Supply callback to be used when CertMode has been set to ECM_CERT_CALLBACK, allows custom callback to intercept certificates required for validation.
		/// </summary>
		/// <param name="certCallback">user supplied custom callback obtaining certificate</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode SetCertificateCallback(
			CertificateDelegate certCallback)
		{
			// The registered callback is only consulted when certMode is ECM_CERT_CALLBACK.
			return LowLevelAPI.RFSetCertificateCallback(certCallback);
		}

		/// <summary>
		/// Function to shutdown the Radio Frequency Identification (RFID) module and ISO7816-4 Smart Card functionality of the Readers SDK and USB Smart Card Serial Interface (SCSI) transport layer.
		/// </summary>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode Shutdown()
		{
			return LowLevelAPI.RFShutdown();
		}

		/// <summary>
		/// Function to cancel all RFID operations except 'RFOpen()' and 'RFSelectApplication()' for all attached smart card readers.
		/// </summary>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode CancelQueue()
		{
			// Queued Open and SelectApplication operations stay in place. Abort() cancels those as
			// well.
			return LowLevelAPI.RFCancelQueue();
		}

		/// <summary>
		/// Function to cancel all queued RFID operations including 'RFOpen()' and 'RFSelectApplication()' for all attached smart card readers.
		/// </summary>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode Abort()
		{
			// Unlike CancelQueue(), this also drops queued Open and SelectApplication operations,
			// for every attached reader.
			return LowLevelAPI.RFAbort();
		}

		/// <summary>
		/// Check if RFID module and Smart Card functionality has been initialised.
		/// </summary>
		/// <returns>True if RFID initialised</returns>
		public static bool IsInitialised()
		{
			return LowLevelAPI.IsRFInitialised();
		}

		/// <summary>
		/// Check if RFID module and Smart Card functionality is suspended.
		/// </summary>
		/// <returns>True if RFID module and Smart Card functionality is suspended</returns>
		public static bool IsSuspended()
		{
			return LowLevelAPI.IsRFSuspended();
		}

		/// <summary>
		/// Resume RFID module and Smart Card functionality of the Readers SDK and USB Smart Card Serial Interface (SCSI) transport layer.
		/// </summary>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode Resume()
		{
			return LowLevelAPI.RFResume();
		}

		/// <summary>
		/// Suspend RFID module and Smart Card functionality of the Readers SDK and USB Smart Card Serial Interface (SCSI) transport layer.
		/// </summary>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode Suspend()
		{
			return LowLevelAPI.RFSuspend();
		}

		/// <summary>
		/// Check if RFID module and Smart Card functionality is active.<para/>
		/// </summary>
		/// <returns>True if RFID module and Smart Card functionality is active</returns>
		public static bool IsActive()
		{
			return LowLevelAPI.IsRFActive();
		}

		/// <summary>
		/// Gets number of readers detected on the PC.
		/// </summary>
		/// <returns>number of attached readers</returns>
		public static Int32 GetReaderCount()
		{
			return LowLevelAPI.RFGetReaderCount();
		}

		/// <summary>
		/// This function retrieves information of various readers attached to the PC.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aReaderIndex">index of reader within array passed to the RFInitialise function call.</param>
		/// <param name="aDataCallback">user supplied method to use to return the information asychronously, if NULL then return the information as 'return parameter'</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode GetReaderInfo(
			bool aBlocking,
			System.Int32 aReaderIndex,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			// Widening to MulticastDelegate lets one low-level signature take any of the delegate
			// types. A null callback stays null, which selects returning the result directly
			// instead of through a callback.
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;

			IntPtr handle = IntPtr.Zero;
			// DangerousGetHandle hands over the raw OS handle without adding a reference. The
			// caller must keep aEvent open and undisposed until the native side has set it. A null
			// event passes IntPtr.Zero, so no handle is signalled.
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			ErrorCode rEc = LowLevelAPI.RFGetReaderInfo(
				aBlocking,
				aReaderIndex,
				dataCallback, aParam, aSequenceNum, handle);

			return rEc;
		}

		/// <summary>
		/// Updates settings used in all RF processes, use to change the processing settings once the RF modules has been initialised.<para/>
		/// Settings which can be changed:<para/>
		/// 'execRF_ReadEF_CVCA', 'execRF_ReadEF_CardAccess', 'execRF_ReadEF_CardSecurity', 'execRF_ReadEF_ChipSecurity', 'execRF_ReadAARemoteSensingBand',<para/>
		/// 'antennaMode', 'maxAPDUAttempts', 'performTerminalSecurity', 'performChipSecurity', 'performDataIntegrityChecks', 'reportChipChecksum',<para/>
		/// 'timeout_initialZero', 'timeout_standardOp', 'timeout_secureMessaging', 'timeout_wireless', 'timeout_fileRead', 'timeout_responseApdu',<para/>
		/// 'readNonMandatoryItems', 'readNonMandatoryImages', 'performActiveAuthentication', 'performPassiveAuthentication',<para/>
		/// 'validateDocSignerCert', 'rAppletSelectionMode', 'rDefaultChipBaudRate', 'certMode', 'allowRevokedCerts',<para/>
		/// 'cscaLDAPSearchURL', 'rfPassword', 'onDemandCertificateRetrieval', 'performSignerTest', 'addCertTimeToContext',<para/>
		/// 'preferGETForCertSign', ['pDocSignerCertMode' - read only], 'isOnDemandDSCCallback'
		/// </summary>
		/// <param name="aSettings">structure containing new RF process settings</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode UpdateSettings(
			ref RFProcessSettings aSettings)
		{
			// Passed by ref so the caller's own structure reaches the native call. Per the
			// summary, only the listed fields take effect after initialisation.
			return LowLevelAPI.RFUpdateSettings(ref aSettings);
		}

		/// <summary>
		/// Connects to a smart card.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aBacString">BAC password used by chip (format doc number + DOB + DOE)</param>
		/// <param name="aAntennaMode">This controls whether only one antenna will be used on a dual interface reader when two chips are present.</param>
		/// <param name="aMaxAPDUAttempts">maximum number of retries of APDU commands when unexpected SW1/SW2 status words are returned. A zero means allow system to choose. Applicable to CCID and SCSI protocols only.</param>
		/// <param name="aDefaultChipBaudRate">default baud rate used to communicate with the chip. A zero should be used for systems which don't use/switch baud rates. Applicable to CCID and SCSI protocols only.</param>
		/// <param name="aSelectLDSApplication">select LDS application.</param>
		/// <param name="aChipOpenedCallback">user supplied method to use to return 'RFOpen' function result asychronously, if NULL then return the result as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <param name="aReaderIndex">index of reader within array passed to the RFInitialise function call.</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode Open(
			bool aBlocking,
			string aBacString,
			AntennaMode aAntennaMode,
			Int32 aMaxAPDUAttempts,
			Int32 aDefaultChipBaudRate,
			bool aSelectLDSApplication,
			EventDelegate aChipOpenedCallback,
			IntPtr aParam,
			WaitHandle aEvent,
			Int32 aReaderIndex)
		{
			ErrorCode rEc = ErrorCode.NO_ERROR_OCCURRED;
			MulticastDelegate resultsCallback = null;
			if(null != aChipOpenedCallback)
				resultsCallback = aChipOpenedCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			// A .NET string cannot be passed by address, so the BAC string is copied into a pinned
			// ANSI buffer and the native call gets a stable char pointer.
			GCHandle pinnedBacStr = Marshaller.CreatePinnedAnsiString(aBacString);

			try {
				rEc = LowLevelAPI.RFOpen(
					aBlocking,
					pinnedBacStr.AddrOfPinnedObject(),
					aAntennaMode,
					aMaxAPDUAttempts,
					aDefaultChipBaudRate,
					aSelectLDSApplication,
					resultsCallback,
					aParam,
					handle,
					aReaderIndex);
			}
			finally {
				// The pin is released as soon as RFOpen returns, also when aBlocking is false. The
				// pointer is only held valid for the length of this call.
				Marshaller.FreeGCHandles(pinnedBacStr);
			}

			return rEc;
		}


		/// <summary>
		/// Connects to a smart card.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aBacString">BAC password used by chip (format doc number + DOB + DOE)</param>
		/// <param name="aAntennaMode">This controls whether only one antenna will be used on a dual interface reader when two chips are present.</param>
		/// <param name="aMaxAPDUAttempts">maximum number of retries of APDU commands when unexpected SW1/SW2 status words are returned. A zero means allow system to choose. Applicable to CCID and SCSI protocols only.</param>
		/// <param name="aDefaultChipBaudRate">default baud rate used to communicate with the chip. A zero should be used for systems which don't use/switch baud rates. Applicable to CCID and SCSI protocols only.</param>
		/// <param name="aSelectLDSApplication">select LDS application.</param>
		/// <param name="aChipOpenedCallback">user supplied method to use to return 'RFOpen' function result asychronously, if NULL then return the result as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <param name="aReaderIndex">index of reader within array passed to the RFInitialise function call.</param>
		/// <param name="aApplication">application to be used if using selectLDSApplication</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode OpenEx(
			bool aBlocking,
			string aBacString,
			AntennaMode aAntennaMode,
			Int32 aMaxAPDUAttempts,
			Int32 aDefaultChipBaudRate,
			bool aSelectLDSApplication,
			EventDelegate aChipOpenedCallback,
			IntPtr aParam,
			WaitHandle aEvent,
			Int32 aReaderIndex,
			PASSPORT_APPLICATION aApplication)
		{
			ErrorCode rEc = ErrorCode.NO_ERROR_OCCURRED;
			MulticastDelegate resultsCallback = null;
			if(null != aChipOpenedCallback)
				resultsCallback = aChipOpenedCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			// Same pinned ANSI copy as in Open(), released in the finally block below once
			// RFOpenEx returns.
			GCHandle pinnedBacStr = Marshaller.CreatePinnedAnsiString(aBacString);

			try {
				// The two trailing native arguments are always zero from this wrapper. Only the
				// parameters above can be set through OpenEx.
				rEc = LowLevelAPI.RFOpenEx(
					aBlocking,
					pinnedBacStr.AddrOfPinnedObject(),
					aAntennaMode,
					aMaxAPDUAttempts,
					aDefaultChipBaudRate,
					aSelectLDSApplication,
					resultsCallback,
					aParam,
					handle,
					aReaderIndex,
					aApplication,
					IntPtr.Zero,
					IntPtr.Zero);
			}
			finally {
				Marshaller.FreeGCHandles(pinnedBacStr);
			}

			return rEc;
		}


		/// <summary>
		/// Select passport application.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aApplicationSelectedCallback">user supplied method to use to return 'RFSelectApplication' function result asychronously, if NULL then return the result as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <param name="aReaderIndex">index of reader within array passed to the RFInitialise function call.</param>
		/// <param name="aApplication">application selected by user</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode SelectApplication(
			bool aBlocking,
			EventDelegate aApplicationSelectedCallback,
			IntPtr aParam,
			WaitHandle aEvent,
			Int32 aReaderIndex,
			PASSPORT_APPLICATION aApplication)
		{
			MulticastDelegate resultsCallback = null;
			if(null != aApplicationSelectedCallback)
				resultsCallback = aApplicationSelectedCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			// As in OpenEx, the two trailing native arguments are always zero here.
			ErrorCode rEc = LowLevelAPI.RFSelectApplication(
				aBlocking,
				resultsCallback,
				aParam,
				handle,
				aReaderIndex,
				aApplication,
				IntPtr.Zero,
				IntPtr.Zero);

			return rEc;
		}

		/// <summary>
		/// Waits for a smart card to be opened asynchronously or immediately opens a chip already present.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aBacString">BAC password used by chip (format doc number + DOB + DOE)</param>
		/// <param name="aAntennaMode">This controls whether only one antenna will be used on a dual interface reader when two chips are present.</param>
		/// <param name="aMaxAPDUAttempts">maximum number of retries of APDU commands when unexpected SW1/SW2 status words are returned. A zero means allow system to choose. Applicable to CCID and SCSI protocols only.</param>
		/// <param name="aDefaultChipBaudRate">default baud rate used to communicate with the chip. A zero should be used for systems which don't use/switch baud rates. Applicable to CCID and SCSI protocols only.</param>
		/// <param name="aSelectLDSApplication">select LDS application.</param>
		/// <param name="aTimeoutMillisecs">timeout for removing a previously opened document; 0 = wait indefinitely; -1 = no wait</param>
		/// <param name="aChipOpenedCallback">user supplied method to use to return 'RFWaitForOpen' function result asychronously, if NULL then return the result as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <param name="aReaderIndex">index of reader within array passed to the RFInitialise function call.</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode WaitForOpen(
			bool aBlocking,
			string aBacString,
			AntennaMode aAntennaMode,
			Int32 aMaxAPDUAttempts,
			Int32 aDefaultChipBaudRate,
			bool aSelectLDSApplication,
			Int32 aTimeoutMillisecs,
			EventDelegate aChipOpenedCallback,
			IntPtr aParam,
			WaitHandle aEvent,
			Int32 aReaderIndex)
		{
			ErrorCode rEc = ErrorCode.NO_ERROR_OCCURRED;
			MulticastDelegate resultsCallback = null;
			if(null != aChipOpenedCallback)
				resultsCallback = aChipOpenedCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			// Same pinned ANSI copy as in Open(), released once RFWaitForOpen returns, whatever
			// aBlocking is.
			GCHandle pinnedBacStr = Marshaller.CreatePinnedAnsiString(aBacString);

			try {
				// The timeout is forwarded unchanged: 0 waits indefinitely and -1 does not wait.
				rEc = LowLevelAPI.RFWaitForOpen(
					aBlocking,
					pinnedBacStr.AddrOfPinnedObject(),
					aAntennaMode,
					aMaxAPDUAttempts,
					aDefaultChipBaudRate,
					aSelectLDSApplication,
					aTimeoutMillisecs,
					resultsCallback,
					aParam,
					handle,
					aReaderIndex);
			}
			finally {
				Marshaller.FreeGCHandles(pinnedBacStr);
			}

			return rEc;
		}

		/// <summary>
		/// Waits for a smart card to be removed. By providing callback to obtain on chip file data before removal allows DF1 interface to send information required for Active Authentication to DocuCheck7.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aTimeoutMillisecs">timeout for removing a previously opened document; 0 = wait indefinitely; -1 = no wait</param>
		/// <param name="aChipRemovedCallback">user supplied method to use to return 'RFWaitForRemoval' function result asychronously, if NULL then return the result as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <param name="aReaderIndex">index of reader within array passed to the RFInitialise function call.</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode WaitForRemoval(
			bool aBlocking,
			Int32 aTimeoutMillisecs,
			EventDelegate aChipRemovedCallback,
			IntPtr aParam,
			WaitHandle aEvent,
			Int32 aReaderIndex)
		{
			MulticastDelegate resultsCallback = null;
			if(null != aChipRemovedCallback)
				resultsCallback = aChipRemovedCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			// The timeout keeps the same meaning as in WaitForOpen: 0 waits indefinitely and -1
			// does not wait.
			ErrorCode rEc = LowLevelAPI.RFWaitForRemoval(
				aBlocking, aTimeoutMillisecs,
				resultsCallback, aParam, handle, aReaderIndex);

			return rEc;
		}


		/// <summary>
		/// Obtains data from a given DG or file on the chip. Valid for ePassports and eIDs.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aItem">specifies item to fetch from chip</param>
		/// <param name="aDataCallback">user supplied method to use to return raw data asychronously, if NULL then return the raw data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode GetFile(
			bool aBlocking,
			RFItem aItem,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			ErrorCode rEc;
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			// aItem is passed through without a range check. NUM_RF_ITEMS counts the items and is
			// not itself a readable file.
			rEc = LowLevelAPI.RFGetFile(aBlocking, aItem, dataCallback, aParam, aSequenceNum, handle);
			return rEc;
		}

		/// <summary>
		/// Performs Digest check on data for a given DG on the chip.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aItem">specifies DG to apply Digest check</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode ValidateDataGroup(
			bool aBlocking,
			RFItem aItem,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			// Same callback and event handling as GetFile(). aItem names the data group whose
			// digest is checked.
			return LowLevelAPI.RFValidateDataGroup(aBlocking, aItem, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Decodes data for a given DG on the chip.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aItem">specifies DG to decode data for</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode DecodeDataGroup(
			bool aBlocking,
			RFItem aItem,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			// Same callback and event handling as GetFile(). aItem names the data group to decode.
			return LowLevelAPI.RFDecodeDataGroup(aBlocking, aItem, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Checks the signature on a DG or file.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode ValidateSignature(
			bool aBlocking,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			return LowLevelAPI.RFValidateSignature(aBlocking, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Checks the signature on signed attributes.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode ValidateSignedAttributes(
			bool aBlocking,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			return LowLevelAPI.RFValidateSignedAttributes(aBlocking, dataCallback, aParam, aSequenceNum, handle);
		}


		/// <summary>
		/// Obtains the current air transmission baud rate between the smart card and the reader hardware.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode GetAirBaudRate(
			bool aBlocking,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			return LowLevelAPI.RFGetAirBaudRate(aBlocking, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Obtains status of Basic Access Control on the currently open chip.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode GetBacStatus(
			bool aBlocking,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			return LowLevelAPI.RFGetBACStatus(aBlocking, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Obtains status of Supplementary Access Control using PACE on the currently open chip.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode GetSacStatus(
			bool aBlocking,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			return LowLevelAPI.RFGetSACStatus(aBlocking, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Obtains unique identifier of the chip.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode GetChipId(
			bool aBlocking,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			return LowLevelAPI.RFGetChipId(aBlocking, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Resets the passport.
		/// </summary>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode ResetPassport()
		{
			return LowLevelAPI.RFResetPassport();
		}

		/// <summary>
		/// Sends user supplied a APDU command to the slave.
		/// </summary>
		/// <param name="aAPDU">command to send</param>
		/// <param name="aResponseBuffer">array to put slave response into.</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode SendAPDU(
			byte[] aAPDU,
			ref byte[] aResponseBuffer,
			WaitHandle aEvent)
		{
			ErrorCode rEc = ErrorCode.NO_ERROR_OCCURRED;
			IntPtr handle = IntPtr.Zero;
			if(aEvent != null)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			// The array's current length goes in as the capacity the native call may fill, and the
			// same variable comes back holding the number of bytes written. A null aResponseBuffer
			// throws here, before anything is pinned.
			Int32 actualResponseLength = aResponseBuffer.Length;

			// Both arrays are pinned so the garbage collector cannot move them while the native
			// side reads the command and writes the reply through raw addresses.
			GCHandle pinnedAPDU = GCHandle.Alloc(aAPDU, GCHandleType.Pinned);
			GCHandle pinnedResponse = GCHandle.Alloc(aResponseBuffer, GCHandleType.Pinned);

			try {
				// The blocking flag is always true here, so this wrapper never queues the APDU.
				// aEvent is still passed through.
				rEc = LowLevelAPI.RFSendAPDU(
					true,
					pinnedAPDU.AddrOfPinnedObject(),
					aAPDU.Length,
					pinnedResponse.AddrOfPinnedObject(),
					ref actualResponseLength,
					handle);
			}
			finally {
				// Unpinned in finally so a throwing native call does not leave the arrays pinned.
				// The addresses handed over are not valid after this point.
				Marshaller.FreeGCHandles(pinnedAPDU, pinnedResponse);
			}

			// Trims the caller's array to the length the native call reported. For example, a
			// 256-byte buffer and a 2-byte reply leave aResponseBuffer as a new 2-element array.
			// This runs whatever rEc holds, so after an error the length is whatever the native
			// call left in actualResponseLength.
			Array.Resize<byte>(ref aResponseBuffer, actualResponseLength);

			return rEc;
		}

		/// <summary>
		/// Performs Chip Authentication using Public Key (CAPK) or Diffie Hellman Key (CADH). Valid for ePassports and eIDs.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode CheckActiveAuthentication(
			bool aBlocking,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			return LowLevelAPI.RFCheckActiveAuthentication(aBlocking, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Performs Passive Authentication using Chip Authentication with Supplementary Data (CASD) or EF.Security (CSD) Certificate. Valid for eDLs and IDLs.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode CheckPassiveAuthentication(
			bool aBlocking,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			return LowLevelAPI.RFCheckPassiveAuthentication(aBlocking, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Validates Document Signer Certificate against EF_SOD. Valid for ePassports and eIDs.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode ValidateDocSignerCert(
			bool aBlocking,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			return LowLevelAPI.RFValidateDocSignerCert(aBlocking, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Obtains minimum apdu command time used on a specific chip.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode GetChipApduTime(
			bool aBlocking,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			return LowLevelAPI.RFGetChipApduTime(aBlocking, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Obtains bytes read during chip commuincation on a specific chip.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode GetChipBytesRead(
			bool aBlocking,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			return LowLevelAPI.RFGetChipBytesRead(aBlocking, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Obtains authentication status of the chip.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode GetChipAuthenticationStatus(
			bool aBlocking,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			return LowLevelAPI.RFGetChipAuthenticationStatus(aBlocking, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Obtains authentication status of the terminal. Valid for IDLs.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aDataCallback">user supplied method to use to return data asychronously, if NULL then return the data as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aSequenceNum">user supplied sequence number which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode GetTerminalAuthenticationStatus(
			bool aBlocking,
			DataDelegate aDataCallback,
			IntPtr aParam,
			Int32 aSequenceNum,
			WaitHandle aEvent)
		{
			MulticastDelegate dataCallback = null;
			if(null != aDataCallback)
				dataCallback = aDataCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			return LowLevelAPI.RFGetTerminalAuthenticationStatus(aBlocking, dataCallback, aParam, aSequenceNum, handle);
		}

		/// <summary>
		/// Registers a callback to handle signing requests. Valid for IDLs.
		/// </summary>
		/// <param name="aSignRequestCallback">user supplied method to use to return data asychronously, if NULL then removes callback.</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode SetSignRequestCallback(
			MulticastDelegate aSignRequestCallback)
		{
			MulticastDelegate dataCallback = null;
			if(null != aSignRequestCallback)
				dataCallback = aSignRequestCallback;

			// A null delegate is passed straight through, which per the summary removes the
			// registered callback.
			return LowLevelAPI.RFSetSignRequestCallback(dataCallback);
		}

		/// <summary>
		/// Set the chip power off.
		/// </summary>
		/// <param name="aBlocking">if true then function call is blocking</param>
		/// <param name="aEventCallback">user supplied method to use to return 'RFPowerOff' function result asychronously, if NULL then return the result as 'return parameter'.</param>
		/// <param name="aParam">user supplied parameter which is returned to the user in the callback function</param>
		/// <param name="aEvent">user supplied Event of type 'HANDLE' which will be set when a non blocking call has finished</param>
		/// <returns>NO_ERROR_OCCURRED or error code in case of problem.</returns>
		public static ErrorCode PowerOff(
			bool aBlocking,
			EventDelegate aEventCallback,
			IntPtr aParam,
			WaitHandle aEvent)
		{
			// Uses EventDelegate like Open(), so this result comes back as an event rather than
			// data. A null callback returns it as the ErrorCode.
			MulticastDelegate resultsCallback = null;
			if(null != aEventCallback)
				resultsCallback = aEventCallback;
			IntPtr handle = IntPtr.Zero;
			if(null != aEvent)
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();

			ErrorCode rEc = LowLevelAPI.RFPowerOff(aBlocking, resultsCallback, aParam, handle);

			return rEc;
		}
	}
}
