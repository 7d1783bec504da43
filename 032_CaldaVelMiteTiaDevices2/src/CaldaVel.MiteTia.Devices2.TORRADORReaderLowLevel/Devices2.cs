/*
 * Defines the structs and enums used to exchange reader settings, hardware descriptions, status
 * codes and events with native code through marshalling. The settings types nest by value:
 * TORRADORSwipeSettings embeds the hardware, connection and protocol structs, and the protocol
 * struct embeds the RTE flags, so the outer struct forms one contiguous byte block. Each struct
 * uses sequential layout with Pack = 1, and its fields are marshalled with explicit widths, so
 * field order, field types and MarshalAs attributes together fix every byte offset. Enum values
 * follow from declaration order unless set explicitly, so the integers the native side sees depend
 * on member order as well as names. Nothing here holds state or runs code.
 */
using System.Runtime.InteropServices;
using System.Resources;

using Common = CaldaVel.MiteTia.Common;
using Devices = CaldaVel.MiteTia.Devices;
using Imaging = CaldaVel.Common.Imaging;

namespace CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel
{
    /// <summary>
    /// Pack = 1 removes all padding, so each field starts right after the previous one. Five
    /// four-byte fields give 20 bytes, with PortNumber at offset 0 and StopBits at 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TORRADORSerialConnectionSettings
    {
        public int PortNumber;
        public int BaudRate;
        public int ByteSize;
        /// <summary>
        /// I4 sends the enum as a four-byte signed integer, which puts Parity at offset 12.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public TORRADORSerialParityType Parity;
        [MarshalAs(UnmanagedType.I4)]
        public TORRADORSerialStopBitType StopBits;
    }

    /// <summary>
    /// Implicit values run from MSCT_UNKNOWN = 0 to MSCT_BT_SERIAL = 4, and
    /// MSCT_NUM_CONNECTION_TYPES = 5 counts the real members. A zero-filled struct reads as
    /// MSCT_UNKNOWN.
    /// </summary>
    internal enum TORRADORSerialConnectionType
    {
        MSCT_UNKNOWN,
        MSCT_SERIAL,
        MSCT_USB_VIRTUAL_COM,
        MSCT_USB_HID,
        MSCT_BT_SERIAL,
        MSCT_NUM_CONNECTION_TYPES
    }

    internal enum TORRADORSerialParityType
    {			
        MSPT_NONE,
        MSPT_ODD,
        MSPT_EVEN,
        MSPT_MARK,
        MSPT_SPACE
    }

    internal enum TORRADORSerialStopBitType
    {
        /// <summary>
        /// These values are positions in the list, not bit counts. MSSBT_ONE_POINT_FIVE is 1 and
        /// MSSBT_TWO is 2.
        /// </summary>
        MSSBT_ONE,
        MSSBT_ONE_POINT_FIVE,
        MSSBT_TWO
    }

    /// <summary>
    /// MSDT_NO_DEVICE is 0, so a default or zeroed hardware struct selects no device.
    /// MSDT_NUM_DEVICE_TYPES is 6.
    /// </summary>
    internal enum TORRADORSwipeDeviceType
    {
        MSDT_NO_DEVICE,           /* No device is available */
        MSDT_RTE670X_FAMILY,      /* Device is RTE670X Family */
        MSDT_MAGTEK_MSR,          /* Device is Magtek MSR series of card readers */
        MSDT_TORRADOR_CR_SERIES,       /* Device is the CR series of card readers */
        MSDT_TORRADOR_CR100_KBD,       /* Device is the TORRADOR CR100 Keyboard Wedge card readers */
        MSDT_IDTECH_MSR,          /* Device is the IDTech MSR series of card readers */
        MSDT_NUM_DEVICE_TYPES
    };

    /// <summary>
    /// With U1 booleans and no padding the struct is 22 bytes: DeviceType at 0,
    /// RebootOnFailedConnection at 4, RebootRetryAttempts at 5, RebootWaitTimeout at 9,
    /// RecoverWaitTimeout at 13, ConnectionType at 17 and USBAutoDetectPort at 21.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TORRADORSwipeHardwareSettings
    {
        [MarshalAs(UnmanagedType.I4)]
        public TORRADORSwipeDeviceType DeviceType;
        /// <summary>
        /// U1 marshals the bool as a single byte instead of the four-byte default. Dropping the
        /// attribute would grow the struct and shift every later offset by three.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool RebootOnFailedConnection;
        public int RebootRetryAttempts;
        public int RebootWaitTimeout;
        public int RecoverWaitTimeout;
        [MarshalAs(UnmanagedType.I4)]
        public TORRADORSerialConnectionType ConnectionType;
        [MarshalAs(UnmanagedType.U1)]
        public bool USBAutoDetectPort;
    }

    /// <summary>
    /// Two one-byte flags make 2 bytes. The struct is embedded inline, not by pointer, wherever it
    /// appears.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TORRADORSwipeProtocolSettings_RTE
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool UseBCC;
        [MarshalAs(UnmanagedType.U1)]
        public bool AutoSendEnableDevice;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TORRADORSwipeProtocolSettings
    {
        /// <summary>
        /// ByValTStr makes an inline buffer of 260 characters. With no CharSet on the struct, these
        /// are single-byte characters, and the buffer holds at most 259 characters plus a
        /// terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string ProtocolName;
        public int CommandTimeout;
        /// <summary>
        /// The embedded RTE flags sit at offsets 264 and 265, right after CommandTimeout at 260.
        /// </summary>
        public TORRADORSwipeProtocolSettings_RTE RTE;
        /// <summary>
        /// These two fields are four-byte ints rather than U1 booleans, which puts them at offsets
        /// 266 and 270 and makes the struct 274 bytes. Changing either to bool would alter the
        /// size.
        /// </summary>
        public int SendMagTrackErrors;
        public int SendMagStartEndEvents;
    }

    /// <summary>
    /// Implicit values run from ANY = 0 to SANY = 12. Inserting a member renumbers everything after
    /// it.
    /// </summary>
    internal enum OCRTYPE
    {
        ANY,
        ANYZ,
        ANYZ_EXTENDED,
        ANYO,
        FALPHA,
        ALPHA,
        FDIGIT,
        DIGIT,
        FGEN,
        DGEN,
        TYPE,
        SFALPHA,
        SANY,
    };

    /// <summary>
    /// There are 27 four-byte fields and 108 bytes in total. The 23 ints fill offsets 0 to 91,
    /// qa_pixelsize is at 92, qa_yoffset at 96, rule at 100 and upsideDown at 104. deskew and
    /// upsideDown are ints, not booleans, so each takes four bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct OCRSettings
    {
        public int minCWidth;
        public int minCHeight;
        public int maxCHeight;
        public int maxUnknownChars;
        public int maxDensity;
        public int minDensity;
        public int maxBrokenChars;
        public int fxEnd;
        public int fxTD1;
        public int fx44;
        public int fx36;
        public int edgeTol;
        public int startedgeTol;
        public int endedgeTol;
        public int fTD1;
        public int f44;
        public int f36;
        public int searchHeight;
        public int optCentreDist;
        public int maxCentreDist;
        public int minCentreDist;
        public int noiseCentreDist;
        public int deskew;
        public float qa_pixelsize;
        public float qa_yoffset;
        /// <summary>
        /// rule crosses as a four-byte integer whatever the underlying type of CODELINECONTEXT is.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public CODELINECONTEXT rule;
        public int upsideDown;
    };

    /// <summary>
    /// The nested structs are laid end to end: Hardware at 0 (22 bytes), Connection at 22 (20
    /// bytes), Protocol at 42 (274 bytes) and puDataToSend at 316. That gives 320 bytes when
    /// SwipeDataToSend marshals as I4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TORRADORSwipeSettings
    {
        public TORRADORSwipeHardwareSettings Hardware;
        public TORRADORSerialConnectionSettings Connection;
        public TORRADORSwipeProtocolSettings Protocol;
        [MarshalAs(UnmanagedType.I4)]
        public SwipeDataToSend puDataToSend;
    }

    /// <summary>
    /// puLCBPartNum takes 20 single-byte characters, at most 19 plus a null, so puLCBVersion starts
    /// at offset 20.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TORRADORReaderHardwareConfig
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string puLCBPartNum;
        public int puLCBVersion;
        public int puLCBIssue;
        public int puCamWidth;
        public int puCamHeight;
        public float puDebarrelConstant;
        public float puDebarrelZoomHorizontal;
        public float puDebarrelZoomVertical;
        /// <summary>
        /// Each of the eight one-byte flags from puHasRF to puUsesUVTubes takes one byte, at
        /// offsets 48 to 55, so puColourMatrix begins at 56.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool puHasRF;
        [MarshalAs(UnmanagedType.U1)]
        public bool puHasUV;
        [MarshalAs(UnmanagedType.U1)]
        public bool puHasCoax;
        [MarshalAs(UnmanagedType.U1)]
        public bool puHasBankSwitching;
        [MarshalAs(UnmanagedType.U1)]
        public bool puHasShortIllumination;
        [MarshalAs(UnmanagedType.U1)]
        public bool puHasLongIllumination;
        [MarshalAs(UnmanagedType.U1)]
        public bool puHasRGBIllumination;
        [MarshalAs(UnmanagedType.U1)]
        public bool puUsesUVTubes;
        public int puColourMatrix;
        public int puTrueColourMatrix;
        [MarshalAs(UnmanagedType.U1)]
        public bool puCalibratedByAutoCal;
        [MarshalAs(UnmanagedType.U1)]
        public bool puCodelineOnly;
        public int puCamXDPI;
        public int puCamYDPI;
        [MarshalAs(UnmanagedType.U1)]
        public bool puIsUSBPowered;
        [MarshalAs(UnmanagedType.U1)]
        public bool puIsExternallyPowered;
        [MarshalAs(UnmanagedType.U1)]
        public bool puSupportsAntiGlare;
        [MarshalAs(UnmanagedType.U1)]
        public bool puHasMotorFeed;
        public int puRearImageTypes;
        [MarshalAs(UnmanagedType.U1)]
        public bool puIsDoubleSidedImage;
        [MarshalAs(UnmanagedType.U1)]
        public bool puSupportsImageScaling;
        [MarshalAs(UnmanagedType.I4)]
        public DEBARREL_ALGORITHM puDebarrelAlgorithm;
        public int puDebarrelColumnShift;
        public int puDebarrelRowShift;
        /// <summary>
        /// A C# long is eight bytes, so the native field must be 64-bit. It sits at offset 96, and
        /// the struct ends at 104 bytes.
        /// </summary>
        public long puPCBRevision;
    }

    internal enum TORRADORReaderTerminalType
    {
        INSPECTION_SYSTEM,
        AUTHENTICATION_TERMINAL,
        SIGNATURE_TERMINAL
    }

    /// <summary>
    /// Indicates the status of various authentication mechanisms
    /// </summary>
    internal enum TORRADORReaderRFStatus
    {
        /// <summary>
        /// The values are 0 to 3, and NUM_RF_STATUS_ITEMS = 4 can size an array indexed by status.
        /// </summary>
        RFID_AGE_VERIFICATION_STATUS, RFID_DOCUMENT_VALIDITY_VERIFICATION_STATUS,
        RFID_COMMUNITY_ID_VERIFICATION_STATUS, RFID_RESTRICTED_IDENTIFICATION_STATUS, NUM_RF_STATUS_ITEMS
    };

    internal enum TORRADORReaderRFItem
    {
        /// <summary>
        /// RFID_EF_COM is 0 and RFID_EF_SOD is 1, so RFID_DGn has value n + 1. For example,
        /// RFID_DG16 is 17, RFID_DG1_EID follows at 18, and NUM_RF_ITEMS is 58.
        /// </summary>
        RFID_EF_COM, RFID_EF_SOD, RFID_DG1, RFID_DG2, RFID_DG3, RFID_DG4, RFID_DG5, RFID_DG6, RFID_DG7, RFID_DG8, RFID_DG9,
        RFID_DG10, RFID_DG11, RFID_DG12, RFID_DG13, RFID_DG14, RFID_DG15, RFID_DG16,
        RFID_DG1_EID, RFID_DG2_EID, RFID_DG3_EID, RFID_DG4_EID, RFID_DG5_EID, RFID_DG6_EID, RFID_DG7_EID, RFID_DG8_EID,
        RFID_DG9_EID, RFID_DG10_EID, RFID_DG11_EID, RFID_DG12_EID, RFID_DG13_EID, RFID_DG14_EID, RFID_DG15_EID, RFID_DG16_EID,
        RFID_DG17_EID, RFID_DG18_EID, RFID_DG19_EID, RFID_DG20_EID, RFID_DG21_EID, RFID_DG22_EID,
        RFID_DG1_EDL, RFID_DG2_EDL, RFID_DG3_EDL, RFID_DG4_EDL, RFID_DG5_EDL, RFID_DG6_EDL, RFID_DG7_EDL, RFID_DG8_EDL,
        RFID_DG9_EDL, RFID_DG10_EDL, RFID_DG11_EDL, RFID_DG12_EDL, RFID_DG13_EDL, RFID_DG14_EDL,
        RFID_EF_CVCA_FILE, RFID_EF_CARD_ACCESS, RFID_EF_CARD_SECURITY, RFID_EF_CHIP_SECURITY,
        NUM_RF_ITEMS
    };

    internal enum TORRADORReaderValidationCode
    {
        /// <summary>
        /// NOT_PERFORMED is the only negative value, so a sign test tells a skipped check apart
        /// from any outcome. Both RFID_VC_VALID and RFID_VC_VALID_WITH_REVOKED_CERT are positive.
        /// </summary>
        RFID_VC_NOT_PERFORMED = -1, RFID_VC_INVALID = 0, RFID_VC_VALID = 1, RFID_VC_VALID_WITH_REVOKED_CERT = 2,
        RFID_VC_NO_DSC_LOADED = 3, RFID_VC_NO_CSC_LOADED = 4
    };

    internal enum TORRADORReaderUHFMemoryBank
    {
        /// <summary>
        /// The bank numbers are set explicitly, so reordering these members does not change what
        /// the native side receives.
        /// </summary>
        UHF_MB_RESERVED = 0, UHF_MB_EPC = 1, UHF_MB_TID = 2, UHF_MB_USER = 3
    }

    /// <summary>
    /// The uint base lets ERROR_EXCEPTION_OCCURRED hold 0xC0000000. Several names share the value
    /// 0, so Enum.ToString on 0 is not guaranteed to return NO_ERROR_OCCURRED.
    /// </summary>
    internal enum TORRADORReaderErrorCode : uint
    {
        /// <summary>
        /// NO_ERROR_OCCURRED is 0, and each following code is one more than the previous one until
        /// NUM_ERROR_CODES. Inserting or removing a member shifts every later code.
        /// </summary>
        NO_ERROR_OCCURRED, UNKNOWN_ERROR_OCCURRED,
        ERROR_FEATURE_NOT_ENABLED,
        ERROR_FEATURE_NOT_SUPPORTED,
        ERROR_NOT_INITIALISED,
        ERROR_ALREADY_INITIALISED,
        ERROR_INITIALISATION_FAILED,
        ERROR_DEVICE_SUSPENDED,
        ERROR_DEVICE_ALREADY_IN_USE,
        ERROR_READER_NOT_CONNECTED,
        ERROR_UNKNOWN_DATA_FORMAT,
        ERROR_FILE_DOES_NOT_EXIST,
        ERROR_READING_FILE,
        ERROR_WRITING_FILE,
        ERROR_CANNOT_OBTAIN_VERSION,
        ERROR_CANNOT_OBTAIN_MODULE_INFO,
        ERROR_CANNOT_LOCATE_SERIAL,
        ERROR_LOADING_DLL,
        ERROR_NO_ROOT_INI_FILE,
        ERROR_INVALID_CUSTOM_SETTINGS_PATH,
        ERROR_INVALID_CONFIG_FILE_FORMAT,
        ERROR_OS_ERROR,
        ERROR_ALLOCATING_MEMORY,
        ERROR_PARAMETER_INVALID,
        ERROR_INDEX_OUT_OF_BOUNDS,
        ERROR_STRING_BUFFER_TOO_SMALL,
        ERROR_DATA_BUFFER_TOO_SMALL,
        ERROR_IMAGE_TOO_SMALL,
        ERROR_IMAGE_WRONG_FORMAT,
        ERROR_IMAGE_LOCKBITS_FAILED,
        ERROR_TIMED_OUT,
        ERROR_CURRENTLY_IN_USE,
        ERROR_OPERATION_CANCELLED,
        ERROR_ALREADY_STARTED,
        ERROR_NOT_STARTED,
        ERROR_CAMERA_NOT_FOUND,
        ERROR_OPENING_CAMERA,
        ERROR_CAMERA_DRIVER_ERROR,
        ERROR_PREVIOUS_CAMERA_DRIVER_ERROR,
        ERROR_CAMERA_AND_SETTINGS_MISMATCH,
        ERROR_WRONG_SIZE_SETTINGS_BUFFER,
        ERROR_USB1_NOT_SUPPORTED,
        ERROR_INCORRECT_DRIVERS,
        ERROR_GPIO,
        ERROR_RF_DEVICE_NOT_FOUND,
        ERROR_UNRECOGNISED_DEVICE,
        ERROR_DEVICE_NOT_PRESENT,
        ERROR_CANNOT_DISABLE_DEVICE,
        ERROR_CANNOT_ENABLE_DEVICE,
        ERROR_VOLUME_MISSING,
        ERROR_NO_AVAILABLE_DRIVES,
        ERROR_CANNOT_GET_DEVICE_DETAILS,
        ERROR_UNKNOWN_USB_REPORT,
        ERROR_GETTING_USB_VALUE,
        ERROR_CAMERA_DEVICE_DISABLED,
        ERROR_RF_BIOCHIP_DEAD,
        ERROR_RF_INVALID_DATAGROUP,
        ERROR_RF_SELECT_APP_FAILED,
        ERROR_RF_DG_NOT_PRESENT,
        ERROR_RF_GET_DATA_ITEM_FAILED,
        ERROR_RF_VALIDATE_DATA_ITEM_FAILED,
        ERROR_RF_DECODE_DATA_ITEM_FAILED,
        ERROR_RF_DECODE_DATA_ITEM_EMPTY,
        ERROR_RF_BAC_FAILURE,
        ERROR_RF_ACTIVE_AUTHENTICATION_FAILURE,
        ERROR_RF_SIGNED_ATTRS_FAILED,
        ERROR_RF_SIGNATURE_FAILED,
        ERROR_RF_READER_DEAD,
        ERROR_RF_APDU_NO_TAG_IN_FIELD,
        ERROR_RF_APDU_NO_RESPONSE,
        ERROR_RF_APDU_CRC_FAILURE,
        ERROR_RF_APDU_GENERAL_FAILURE,
        ERROR_RF_APDU_ERR_RESPONSE,
        ERROR_RF_APDU_UNKNOWN_COMMAND,
        ERROR_RF_APDU_OP_MODE_FAILURE,
        ERROR_RF_APDU_PARAM_OUT_OF_RANGE,
        ERROR_RF_APDU_ACCESS_DENIED,
        ERROR_RF_APDU_UNKNOWN_ERROR,
        ERROR_RF_DECODE_EF_COM_FAILURE,
        ERROR_RF_DECODE_EF_SOD_FAILURE,
        ERROR_RF_DECODE_EF_CHIP_SECURITY_FAILURE,
        ERROR_RF_DECODE_EF_CARD_SECURITY_FAILURE,
        ERROR_RF_DECODE_EF_CARD_ACCESS_FAILURE,
        ERROR_RF_CHIP_AUTHENTICATION_FAILED,
        ERROR_RF_CERTS_LOAD_FAILED,
        ERROR_RF_TERMINAL_AUTHENICATION_FAILED,
        ERROR_RF_UNAUTHORISED_SENSITIVE_DG,
        ERROR_RF_NO_CHIP_SELECTED,
        ERROR_RF_ABORTED,
        ERROR_RF_READER_INDEX_UNKNOWN,
        ERROR_OPENING_COM_PORT,
        ERROR_SETTING_COM_PORT_TIMEOUTS,
        ERROR_SETTING_COM_PORT,
        ERROR_CLOSING_COM_PORT,
        ERROR_READING_COM_PORT,
        ERROR_WRITING_COM_PORT,
        ERROR_CONNECTING_DEVICE,
        ERROR_DISCONNECTING_DEVICE,
        ERROR_SWIPE_READER_NOT_CONNECTED,
        ERROR_MSR_NOT_CONNECTED,
        ERROR_SW_UNKNOWN_PROTOCOL,
        ERROR_SW_NO_SERIAL_DATA,
        ERROR_SW_COMMAND_PARAMETER_INVALID,
        ERROR_SW_UNKNOWN_PROTOCOL_COMMAND,
        ERROR_SW_BAD_CHARACTER,
        ERROR_SW_CANNOT_PROCESS_COMMANDS,
        ERROR_SW_INVALID_PROTOCOL_COMMAND,
        ERROR_SW_PROTOCOL_COMMAND_FAILED,
        ERROR_SW_COMMAND_NOT_ACKNOWLEDGED,
        ERROR_SW_RTE_SOH_MISSING,
        ERROR_SW_RTE_INCORRECT_MESSAGE_LENGTH,
        ERROR_SW_RTE_STX_MISSING,
        ERROR_SW_RTE_ETX_MISSING,
        ERROR_SW_RTE_NO_MESSAGE_CONTENT,
        ERROR_SW_RTE_BAD_MESSAGE_CHECKSUM,
        ERROR_SW_RTE_BAD_TRACK_CHECKSUM,
        ERROR_SW_RTE_BAD_BLOCK_CHECKSUM,
        ERROR_SW_RTE_QA_STX_MISSING,
        ERROR_SW_RTE_QA_ETX_MISSING,
        ERROR_SW_RTE_QA_NO_MESSAGE_CONTENT,
        ERROR_SW_RTE_QA_INCORRECT_LINE_COUNT,
        ERROR_SW_RTE_QA_INCORRECT_PARAM_COUNT,
        ERROR_SW_MUSE_STX_MISSING,
        ERROR_SW_MUSE_ETX_MISSING,
        ERROR_SW_MUSE_NO_MESSAGE_CONTENT,
        ERROR_SW_MUSE_UNKNOWN_DEVICE_TYPE,
        ERROR_SW_MUSE_BAD_CRC16,
        ERROR_SW_CUTE_SOD_MISSING,
        ERROR_SW_CUTE_STX_MISSING,
        ERROR_SW_CUTE_ETX_MISSING,
        ERROR_SW_CUTE_EOD_MISSING,
        ERROR_SW_CUTE_NO_MESSAGE_CONTENT,
        ERROR_SW_CUTE_UNKNOWN_DEVICE_TYPE,
        ERROR_SW_MAGMSR_TRACK_ERROR,
        ERROR_UHF_READER_DEAD,
        ERROR_UHF_READ_TAGID,
        ERROR_UHF_READ_EPC,
        ERROR_UHF_READ_MEMORY_BANK,
        ERROR_UHF_READ_ERROR,
        ERROR_UHF_TAG_MEMORY_MAP_UNKNOWN,
        ERROR_UHF_TAG_LOST,
        ERROR_DECODE_ERROR,
        ERROR_INVALID_STATE_CHANGE,
        ERROR_BLOCKING_ONLY,
        ERROR_MID_STATECHANGE,
        ERROR_NO_DOC_ON_WINDOW,
        ERROR_MMMR_SETTNGS_NOT_FOUND,
        ERROR_MEMORY_PARSING_ERROR,
        ERROR_UNINITIALISED_EEPROM,
        ERROR_NO_MOTOR_FEED_CALL_ISSUED,
        ERROR_PLUGIN_ERROR,
        ERROR_PARAMETER_INCORRECT,
        ERROR_LAYOUT_LOAD_FAILURE,
        ERROR_UNKNOWN_DATA_ITEM,
        ERROR_LAYOUT_DATABASE_ISSUE,
        ERROR_IMAGE_NOT_AVAILABLE,
        ERROR_CANNOT_FIND_LAYOUT_OBJECT,
        ERROR_INVALID_STATE_FOR_REQUEST,
        ERROR_LICENSE_FILE_DOES_NOT_EXIST,
        ERROR_NO_LICENSE_FILE_LOADED,
        ERROR_LICENSE_FILE_EXPIRED,
        ERROR_LICENSE_FILE_INVALID,
        ERROR_LICENSE_CUSTOMER_NUMBER_INVALID,
        ERROR_LICENSE_COMPUTER_NAME_INVALID,
        ERROR_LICENSE_MACHINE_FINGERPRINT_INVALID,
        ERROR_OCR_FAILURE,
        ERROR_GET_DATA_ITEM_FAILURE,
        ERROR_INSUFFICIENT_PERMISIONS,
        ERROR_PLUGABLE_ERROR,
        ERROR_BARCODE_PLUGIN_UNAVAILABLE,
        ERROR_NO_FLIPSIDE_AVAILABLE,
        ERROR_INVALID_STATE_FOR_DATA_RETRIEVAL,
        ERROR_READING_REFERENCE_FILE_PROCESS,
        ERROR_READING_REFERENCE_FILE_IDENTIFIER,
        ERROR_INCORRECT_PIXEL_FORMAT_PROCESS,
        ERROR_INCORRECT_PIXEL_FORMAT_IDENTIFIER,
        ERROR_REFERENCE_FILE_USAGE,
        ERROR_CREATING_EIGEN_REFERENCE_FILE,
        ERROR_READING_EIGEN_REFERENCE_FILE,
        ERROR_WRITING_EIGEN_REFERENCE_FILE,
        ERROR_MISMATCHING_EIGEN_REFERENCE_FILE,
        ERROR_CREATING_EIGEN_MATRIX,
        ERROR_READING_EIGEN_MATRIX,
        ERROR_CREATING_EIGEN_COEFFICIENT,
        ERROR_CALCULATING_EIGEN_VECTOR,
        ERROR_LOADING_IMAGE_INTO_OCR_TOOLKIT,
        ERROR_PARAMETER_INVALID_PROCESS,
        ERROR_PARAMETER_INVALID_IDENTIFIER,
        ERROR_PARAMETER_INVALID_VERIFIER,
        ERROR_SEARCH_ZONE_INCORRECT,
        ERROR_REFERENCE_FILE_LEARN,
        ERROR_REFERENCE_FILE_REDUCTION,
        ERROR_REFERENCE_PIXEL_FORMAT_PROCESS,
        ERROR_REFERENCE_PIXEL_FORMAT_IDENTIFIER,
        ERROR_SUBIMAGE_EXTRACT,
        ERROR_SW_TECS_GS_MISSING,
        ERROR_SW_TECS_EOT_MISSING,
        ERROR_SW_TECS_NO_MESSAGE_CONTENT,
        ERROR_SW_TECS_UNKNOWN_DEVICE_TYPE,
        ERROR_FACE_MATCH_INVALID_PRODUCT_KEY,
        ERROR_FACE_MATCH_PRODUCT_KEY_EXPIRED,
        ERROR_FACE_MATCH_GENERAL_FAILURE,
        /// <summary>
        /// NUM_ERROR_CODES equals the number of sequential codes before it, which stays far below
        /// CUSTOM_ERROR_CODE_MIN.
        /// </summary>
        NUM_ERROR_CODES,
        /// <summary>
        /// 1 &lt;&lt; 16 is 65536 and (1 &lt;&lt; 17) - 1 is 131071. That range is set apart for
        /// custom codes, so sequential codes and custom codes cannot collide.
        /// </summary>
        CUSTOM_ERROR_CODE_MIN = 1 << 16,
        CUSTOM_ERROR_CODE_MAX = (1 << 17) - 1,
        // Device errors of a later SDK version, after the custom codes.
        ERROR_USB_DEVICE_ERROR,
        /// <summary>
        /// The member before this one gets 131072 by implicit increment from CUSTOM_ERROR_CODE_MAX,
        /// and this one gets 131073. Both lie just above the custom range.
        /// </summary>
        ERROR_SCANNER_DEVICE_ERROR,
        /// <summary>
        /// 0xC0000000 is 3221225472, which is larger than int.MaxValue. The enum can hold it only
        /// because its base is uint.
        /// </summary>
        ERROR_EXCEPTION_OCCURRED = 0xC0000000,
        // The names of the OK code in the other versions of this enumeration.
        ERROR_OK = NO_ERROR_OCCURRED, SUCCESS = NO_ERROR_OCCURRED, NONE = NO_ERROR_OCCURRED, TORRADOR_READER_OK = NO_ERROR_OCCURRED
    };

    /// <summary>
    /// UNKNOWN_WARNING_OCCURRED is 0, WARNING_CR5400_ARM_TIMEOUT is 1 and NUM_WARNING_CODES is 2.
    /// </summary>
    internal enum TORRADORReaderWarningCode
    {
        UNKNOWN_WARNING_OCCURRED, WARNING_CR5400_ARM_TIMEOUT, NUM_WARNING_CODES
    };

    /// <summary>
    /// All values are implicit, starting with DOC_ON_WINDOW at 0. READER_DISCONNECTED is 39 and
    /// NUM_EVENT_CODES is 40, so new events must go before the count to keep existing numbers.
    /// </summary>
    internal enum TORRADORReaderEventCode
    {
        DOC_ON_WINDOW, DOC_REMOVED, START_OF_DOCUMENT_DATA, END_OF_DOCUMENT_DATA,
        AUTOMATIC_STATE_CHANGE, RF_CHIP_OPENED_SUCCESSFULLY, RF_APPLICATION_OPENED_SUCCESSFULLY,
        RF_CHIP_OPEN_FAILED, READER_ERROR_RESOLVED, SETTINGS_INITIALISED, PLUGINS_INITIALISED,
        START_OF_PLUGINS_DECODE, RF_CHIP_OPEN_TIMEOUT, RF_CHIP_REMOVAL_SUCCESS, RF_CHIP_REMOVAL_TIMEOUT,
        READY_FOR_SMARTCARD, BEGIN_RESOLVING_ERROR, COM_PORT_OPEN, COM_PORT_CLOSED, READING_DATA, DATA_READ,
        START_OF_SWIPE_DATA, END_OF_SWIPE_DATA, DEVICE_CONNECTED, DEVICE_DISCONNECTED,
        SWIPE_READER_CONNECTED, SWIPE_READER_DISCONNECTED, READER_STATE_CHANGED, UHF_READ_TIMEOUT, UHF_READ_COMPLETE,
        DOC_FEED_COMPLETE, DOC_FEED_FAILED, DIRT_DETECTED_ON_SCANNER_WINDOW, SWIPE_REQUESTED, UHF_REQUESTED,
        RF_CHIP_DETECTED, FLIP_DOCUMENT_OVER, READER_CONNECTED, READER_DISCONNECTED, NUM_EVENT_CODES
    }

    internal enum TORRADORReaderImageFormats
    {
        /// <summary>
        /// The values are explicit and not contiguous, so they cannot be walked by incrementing or
        /// used as dense array indexes.
        /// </summary>
        MMMR_IF_GDIPLUSBITMAP = 0, MMMR_IF_TIFF = 3, MMMR_IF_BMP = 6, MMMR_IF_JPEG = 10, MMMR_IF_PNG = 75, MMMR_IF_JPEG2000 = 163
    }

    internal enum TORRADORReaderSoundMode
    {
        /// <summary>
        /// SM_NONE is 0, so a zeroed value selects no sound. SM_READER_BEEP is 4.
        /// </summary>
        SM_NONE, SM_BEEP, SM_WAV_SPEECH, SM_WAV_EFFECTS, SM_READER_BEEP
    }

    internal enum TORRADORReaderSignal
    {
        SIGNAL_READ = 0, SIGNAL_UPDATE, SIGNAL_STANDBY, SIGNAL_READERROR, SIGNAL_SUCCESS, SIGNAL_DOCFOUND,
        SIGNAL_DOCREMOVE, SIGNAL_DOCOFFWINDOW, SIGNAL_ENDOFDOC, SIGNAL_ERROR, SIGNAL_NOCONNECT, SIGNAL_ENABLED,
        SIGNAL_DISABLED, SIGNAL_ASLEEP, SIGNAL_POWER, SIGNAL_SHUTDOWN, SIGNAL_TESTCARD, SIGNAL_CUSTOM1,
        SIGNAL_CUSTOM2, SIGNAL_CUSTOM3, SIGNAL_CUSTOM4, SIGNAL_CUSTOM5, SIGNAL_MAG_READ_ERROR, SIGNAL_MAG_READ_SUCCESS,
        /// <summary>
        /// SIGNAL_COUNT is 26. The aliases after it take explicit values, SIGNAL_WAIT = 0 and
        /// SIGNAL_READY = 11, so they do not raise the count.
        /// </summary>
        SIGNAL_PROCESSING_COMPLETE, SIGNAL_LED_OFF, SIGNAL_COUNT,
        // The alert indicator's names in another SDK version: on while reading, off when enabled.
        SIGNAL_WAIT = SIGNAL_READ, SIGNAL_READY = SIGNAL_ENABLED
    }

    internal enum TORRADORReaderLoggingStrategy
    {
        /// <summary>
        /// Each strategy is given an explicit value, 0 to 2, so the integers stay fixed if the
        /// members are reordered.
        /// </summary>
        MRLS_APPEND = 0, MRLS_TRUNCATE = 1, MRLS_FILE_SIZE = 2
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TORRADORRegion
    {
        /// <summary>
        /// The eight ints give four corner points in order top-left, top-right, bottom-right,
        /// bottom-left, each with X before Y, for 32 bytes. The corners need not form an
        /// axis-aligned rectangle.
        /// </summary>
        public int puTopLeft_X;
        public int puTopLeft_Y;
        public int puTopRight_X;
        public int puTopRight_Y;
        public int puBottomRight_X;
        public int puBottomRight_Y;
        public int puBottomLeft_X;
        public int puBottomLeft_Y;
    }
}
