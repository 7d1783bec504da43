using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

using TORRADOR.Readers.Modules;
using TORRADOR.Readers.Modules.RF;
using TORRADOR.Readers.Modules.UHF;

namespace TORRADOR.Readers.FullPage
{
    #region TORRADOR_ReaderAPI Structures

    /// <summary>
    /// The region occupied by a feature, such as a barcode or MRZ, that was found during processing.
    /// </summary>
    public struct Region
    {
        /// <summary>
        /// The location of the top-left of the feature.
        /// </summary>
        public Point puTopLeft;
        /// <summary>
        /// The location of the top-right of the feature.
        /// </summary>
        public Point puTopRight;
        /// <summary>
        /// The location of the bottom-right of the feature.
        /// </summary>
        public Point puBottomRight;
        /// <summary>
        /// The location of the bottom-left of the feature.
        /// </summary>
        public Point puBottomLeft;
    }

    /// <summary>
    /// The result of a verifier run against the document during identification.
    /// </summary>
    public struct VerifierResult
    {
        public string puSpecificVariantName;
        public string puVerifierName;
        public float puMininumConfidence;
        public float puCalculatedConfidence;
        public uint puWeight;
        public string puVerifierType;
    }

    /// <summary>
    /// The results of reading and validating an RF chip.
    /// </summary>
    public struct ResultRF
    {
        public TriState[] puDataGroupList;
        public TriState puDataGroup_SOD;
        public TriState puDataGroup_EFCOM;
        public TriState puDataGroup_EFCardAccess;
        public ValidationCode[] puDataGroupValidateList;
        public ValidationCode puDataGroupValidate_EFCOM;
        public ValidationCode puSOD_HASH_Result;
        public ValidationCode puSOD_DS_Result;
        public ValidationCode puSOD_DOC_SIGNER_Result;
        public TriState puBAC_Result;
        public TriState puSAC_Result;
        public TriState puAA_Result;
        public TriState puEAC_CVCA_Result;
        public TriState puEAC_CHIP_Result;
        public TriState puEAC_TERM_Result;
        public TriState puEFCOMtoSOD_Result;
        public TriState puMRZtoMRZ_Result;
        public string puChipID;
        public string puAirBaud;
    }

    #endregion

    #region TORRADOR_ReaderFullPageAPI Structures

    /// <summary>
    /// Struct representing a set of sound settings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SoundSettings
    {
        public SoundMode puMode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
        public byte[] puUseSound;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
        public SoundData[] puBeep;
    }

    /// <summary>
    /// Struct representing a set of frequency data for a sound profile.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SoundData
    {
        public int puFreq;
        public int puTime;
        public int puTimeOff;
        public int puCycles;
    }

    /// <summary>
    /// Struct representing a set of data file variants agreed between the host and the Reader.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Variants
    {
        /// <summary>
        /// An id.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public char[] id;
        /// <summary>
        /// Additional text.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)]
        public char[] idText;
        /// <summary>
        /// A string position indicator.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public OCRDTypeStrPos idType;
        public byte extendedCsIncludeFiller;
        public byte csumWarning;
    }

    /// <summary>
    /// Struct for general RF PUP settings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RFProcessSettings
    {
        /// <summary>
        /// Mode is used to alter behaviour of opening mrtd chip so that it attempts to open when feature for mrtd
        /// attempted to be extracted.
        /// </summary>
        public AntennaMode puAntennaMode;
        /// <summary>
        /// Amount of attempts to transmit an APDU command. Needed for buggy chips
        /// </summary>
        public int puMaxAPDUAttempts;
        /// <summary>
        /// Used for Non-Extended Length ATR/ATS chips, in order to determine what
        /// data transfer size should be used. Examples of BaudRates would be values:
        /// 0x11, 0x12, 0x13, 0x14, 0x21, 0x22...Refer to ISO 8073-/A.1.4 for legal values
        /// when developing your own Chip Plugin. Possible parameter values
        /// would be BR_ASIS and BR_DEFAULT for 0 and 1 :-
        /// 
        /// BR_ASIS    = 0,            // don't change
        /// BR_DEFAULT = 1             // Chip default - normally 9600 for T=0 or T=1
        /// 
        /// Otherwise, the second digit being modified affects the Receive Buffer
        /// size according to the following ISO7816 values :-
        /// 
        ///                1-xx       2-xx       3-xx       4-xx       5-xx       6-xx       7-xx       8-xx
        /// x-RFU          RFU        RFU        RFU        RFU        RFU        RFU        RFU        RFU 
        /// x-TS 372       372        558        744        1116       1488       1860       RFU        RFU 
        /// x-TS 558       558        837        1116       1675       2232       2790       RFU        RFU 
        /// x-TS 744       744        1116       1488       2231       2976       3720       RFU        RFU 
        /// x-TS 1116      1116       1675       2232       3348       4464       5580       RFU        RFU
        /// x-TS 1488      1488       2232       2976       4464       5952       7440       RFU        RFU 
        /// x-TS 1860      1860       2790       3720       5580       7440       9300       RFU        RFU 
        /// x-TS 2232      2232       3348       4464       6695       8928       11161      RFU        RFU 
        /// x-TS 2976      2976       4464       5952       8929       11904      14880      RFU        RFU 
        /// x-TS 3344      3344       5016       6688       10031      13376      16719      RFU        RFU 
        /// x-TS 3720      3720       5580       7440       11160      14880      18601      RFU        RFU 
        /// x-TS 4464      4464       6696       8928       13393      17856      22320      RFU        RFU 
        /// x-TS 5580      5580       8370       11160      16740      22320      27901      RFU        RFU 
        /// 
        /// </summary>
        public int puDefaultChipBaudRate;
        /// <summary>
        /// Sets the maximum size of chunk of data that should read from chips without
        /// using extended-length APDU. 
        /// 0 = maximum chunk size allowed by the chip
        /// </summary>
        public int puReadBinaryBufferSize;
        /// <summary>
        /// Sets whether EFATR should be used, if it is available on the chip.
        /// </summary>
        public byte puReadBinaryUseEFATRIfPresent;
        /// <summary>
        /// Sets the Document Signer Cert comparison mode used to return related mrtd chip processing RF
        /// result.
        /// </summary>
        public DocSignerCertMode puDocSignerCertMode;
        /// <summary>
        /// Sets the external DSC certificate verifier mode for mrtd check signature result.
        /// </summary>
        public ExternalCertMode puExternalDSCMode;
        /// <summary>
        /// Sets the external CSC certificate verifier mode for mrtd check signature result.
        /// </summary>
        public ExternalCertMode puExternalCSCMode;
        /// <summary>
        /// Sets whether produce decoder attempts to confirm not-revoked DSC.
        /// </summary>
        public byte puCheckDSCRevocation;
        /// <summary>
        /// Sets the DSC CRL verifier mode for mrtd.
        /// </summary>
        public ExternalCertMode puDSC_CRLMode;
        /// <summary>
        /// Sets whether produce decoder attempts to confirm not-revoked EFCardSecurity CSC not-revoked.
        /// </summary>
        public byte puCheckCSCRevocation;
        /// <summary>
        /// Sets external CSC CRL verifier mode for mrtd.
        /// </summary>
        public ExternalCertMode puCSC_CRLMode;
        /// <summary>
        /// Sets the directory containing certificates used for signature verification.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public char[] puCertsDir;
        /// <summary>
        /// Sets whether files in subdirectories of puCertsDir will be included in certificate searching.
        /// </summary>
        public byte puCertsIncludeSubDirs;
        /// <summary>
        /// Sets filter for what file types within the puCertsDir will be considered during certificate searching.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] puCertFileExtensions;
        /// <summary>
        /// 0=don't select app, 1=select app
        /// </summary>
        public byte puSelectLDSApplication;
        /// <summary>
        /// The timeout used when opening the MRTD chip. If the chip doesn't return after this amount of time it will be assumed to be removed.
        /// </summary>
        public int puOpenChipTimeout;
        /// <summary>
        /// Sets whether Extended Access Control will be carried out on the document.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool puEACEnabled;
        /// <summary>
        /// Sets whether Secure Access Control will be carried out on the document.
        /// PACE With MappingInfo CAM, and PACE With MappingInfo IM are supported.
        /// This setting does not reflect if the Reader supports or enables a PACE PIN that can be determined by the GetStatus call with SD_PACE identifier.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool puSACEnabled;
        /// <summary>
        /// Sets the external CVCA certificate verifier mode for EAC.
        /// </summary>
        public ExternalCertMode puExternalCVCertsMode;
        /// <summary>
        /// Sets the external private key verifier mode for EAC.
        /// </summary>
        public ExternalCertMode puExternalPrivateKeyMode;
        /// <summary>
        /// Sets the EAC version which should be used during authentication terminal.
        /// </summary>
        public int puEACVersion;
        /// <summary>
        /// Sets which application should be targetted during authentication terminal.
        /// </summary>
        public int puRFApplicationMode;
        /// <summary>
        /// Sets the terminal type used during authentication terminal.
        /// </summary>
        public TORRADORReaderTerminalType puTerminalType;
        /// <summary>
        /// Sets read to do regardless of it being allowed by chip based on the access rights. 
        /// It needs define both read right list and write right list.
        /// Specifies the group for read rights.
        /// 
        /// Groups are in octet values hexadecimal 25,  bytes[0-24], each with 8 values per byet. 
        /// Total 200 values = possible 200 differently coded groups.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
        public char[] puTerminalAccessRights;
        /// <summary>
        /// Set this property when an instance of the MRTD PUP will be processing more than one ePassport
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool puBACFallbackEnabled;
        /// <summary>
        /// Flag if program processes documents of known high extended length requirements.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool puForceExtendedAPDU;
        /// <summary>
        /// When enabled will allow the SDK to use the best possible access control when processing chips that support more than one
        /// (i.e. use PACE+ over BAC).
        /// if set to 'false' then the SDK will fallback. Setting puPaceCamEnabled = false will reduce scan time for chips supporting both
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool puPaceCamEnabled;
        /// <summary>
        /// Enables or disables checking of the certificates miscelaneous extension (PDAKeyExtensionsListDAK - which has been know to be null incorrectly set to 0) against DataGroup Reservations
        /// This is designed to ensure the document is not forged. Can be changed if freshly issued documents are failing
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool puCertTypeCheckingEnabled;
        /// <summary>
        /// (Experimental) The timeout used when sending the inital Connect command.
        /// It is used primarily for getting soft reset detection to work - but can be used to speed up the connect initialisation if you are in full power mode, and low on the delay.
        /// Normally you wouldn't touch this, but used in conjunction with _ConnectTimeout, we can try to freeze the chip in position
        /// THis is experimental. The best way to use it is to not set it. High Power has a default of 50. Low power detection mode has a default of 20
        /// </summary>
        public int puChipInUseTimeout;
        /// <summary>
        /// bit field detemrining how to handle errors:
        /// 0x1: Validation failures = MRTD_MinimumSecurityRequirement_fail
        /// 0x2: ID missing check in EF.COM = MRTD_MinimumSecurityRequirement_fail
        /// 0x4: F,F,F or F,F,1 tagging checked and must be set or processors halts
        /// 0x8 PACE MSE must be vallid or processing halts
        /// </summary>
        public int puValidateSecuritySetupFields;
        /// <summary>
        /// Enables/disables forcing an MRZ correction callback
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool puForceMrzCorrectionCallback;
        /// <summary>
        /// (Experimental) The timeout used when sending the inital Connect command.
        /// It is used primarily for getting soft reset detection to work - but can be used to speed up the connect initialisation if you are in full power mode, and low on the delay.
        /// Normally you wouldn't touch this, but used in conjunction with _InUseTimeout, we can try to freeze the chip in position
        /// THis is experimental. The best way to use it is to not set it. High Power has a default of 32. Low power detection mode has a default of 16
        /// </summary>
        public int puChipConnectTimeout;

        public int puChipConnectTimeoutLowPower;
    }

    /// <summary>
    /// Struct for general UHF settings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UHFSettings
    {
        /// <summary>
        /// The COM port that the UHF device is connected on
        /// </summary>
        public int puCOMPort;
        /// <summary>
        /// The timeout value (in milliseconds) when reading the COM port
        /// </summary>
        public int puCOMTimeoutMilliseconds;
    }

    /// <summary>
    /// Struct defining data to send to an UHF tag. This is a superset of all memory banks to write.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UHFDataToSend
    {
        /// <summary>
        /// Tag ID bank data (Read only). Must be less than or equal to 12 bytes in length
        /// </summary>
        public Int32 puTagID;

        /// <summary>
        /// EPC memory bank data (Read / Write enabled)
        /// </summary>
        public Int32 puEPC;

        /// <summary>
        /// User memory block containing information stored on the tag in a structured format (Read / Write enabled)
        /// </summary>
        public Int32 puMemoryMap;
    }

    /// <summary>
    /// Struct which contains the all possible UHF tag raw data bank in Read directon only. This represents Tag ID bank
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UHFTagIDData
    {
        /// <summary>
        /// Full 16 bytes raw buffer of Tag ID bank
        /// </summary>
        public byte[] puRawDataBuffer;
        /// <summary>
        /// Data in Manufacturer ID
        /// </summary>
        public ushort puManufacturerID;
        /// <summary>
        /// Data in the Serial number of NXP translation of Manufacturer specific ID
        /// </summary>
        public byte[] puSerialNumber;
        /// <summary>
        /// Data in the Mask designer number of NXP translation of Manufacturer specific ID
        /// </summary>
        public ushort puMaskDesignerID;
        /// <summary>
        /// Data in the Modek number of NXP translation of Manufacturer specific ID
        /// </summary>
        public ushort puModelNumber;
    }

    /// <summary>
    /// Data struct that contain all entities of the data layout required to write a tag. All may not be required.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UHFTagMemoryData
    {
        /// <summary>
        /// UID data
        /// </summary>
        public byte[] puUID;
        /// <summary>
        /// Data from memory
        /// </summary>
        public byte[] puDataBuffer;
        /// <summary>
        /// Represents Memory Bank
        /// </summary>
        public MemoryBank puMemoryBank;
        /// <summary>
        /// Address offset for reading data from the memory bank
        /// </summary>
        public uint puBankOffset;
    }

    #endregion

    #region TORRADOR_ReaderFullPageAPI Delegates

    /// <summary>
    /// Allows you to skip a plugin being run. Return true to skip the plugin, false otherwise.
    /// </summary>
    /// <param name="aPluginName">The name of the plugin that will be run</param>
    public delegate bool SkipPluginDelegate(string aPluginName);

    public delegate bool SignRequestDelegate(byte[] aBufferToSign, byte[] aCertificateBuffer, CertType aCertType, out byte[] aSignature);

    public enum ReaderState
    {
        READER_NOT_INITIALISED = 0,
        READER_ENABLED,
        READER_DISABLED,
        READER_ASLEEP,
        READER_READING,
        READER_ERRORED,
        READER_FATAL_ERRORED,
        READER_TERMINATED,
        READER_SUSPENDED,
        READER_NOHARDWARE
    }
    #endregion

    #region TORRADOR_RF_UHF_API Delegates

    /// <summary>
    /// Allows you to skip validating the position of the document. Return true to skip validation, false otherwise.
    /// </summary>
    public delegate bool ValidateDocPositionDelegate(IntPtr aImageData);

    #endregion

    #region TORRADOR_ReaderFullPageAPI Enumeration

    /// <summary>
    /// Enum of sound modes.
    /// </summary>
    public enum SoundMode
    {
        SM_NONE = 0,
        SM_BEEP,
        SM_WAV_SPEECH,
        SM_WAV_EFFECTS,
        SM_READER_BEEP
    };

    /// <summary>
    /// Enum of readersignals.
    /// </summary>
    public enum Signal
    {
        SIGNAL_READ = 0,
        SIGNAL_UPDATE,
        SIGNAL_STANDBY,
        SIGNAL_READERROR,
        SIGNAL_SUCCESS,
        SIGNAL_DOCFOUND,
        SIGNAL_DOCREMOVE,
        SIGNAL_DOCOFFWINDOW,
        SIGNAL_ENDOFDOC,
        SIGNAL_ERROR,
        SIGNAL_NOCONNECT,
        SIGNAL_ENABLED,
        SIGNAL_DISABLED,
        SIGNAL_ASLEEP,
        SIGNAL_POWER,
        SIGNAL_SHUTDOWN,
        SIGNAL_TESTCARD,
        SIGNAL_CUSTOM1,
        SIGNAL_CUSTOM2,
        SIGNAL_CUSTOM3,
        SIGNAL_CUSTOM4,
        SIGNAL_CUSTOM5,
        SIGNAL_MAG_READ_ERROR,
        SIGNAL_MAG_READ_SUCCESS,
        SIGNAL_PROCESSING_COMPLETE,
        SIGNAL_LED_OFF,
        SIGNAL_COUNT
    }

    /// <summary>
    /// Enum of subimage types.
    /// </summary>
    public enum SubImageType
    {
        SI_Photo = 0,
        SI_Signature,
        SI_FingerPrint,
        SI_InspectionPositive,
        SI_InspectionNegative,
        SI_InspectionExamination
    }

    /// <summary>
    /// Reader's document detection state.
    /// </summary>
    public enum ReaderDocumentDetectionState
    {
        /** Reader's document detection - No document. */
        NoDocument,
        /** Reader's document detection - Moving document. */
        MovingDocument,
        /** Reader's document detection - Found document. */
        FoundDocument
    }

    /// <summary>
    /// Orientation of data when retrieved through API.
    /// </summary>
    public enum RT_ORIENTATION : int
    {
        RTO_LR = 0x01,
        RTO_RL = 0x02,
        RTO_TB = 0x04,
        RTO_BT = 0x08
    }
    #endregion

    #region TORRADOR_ReaderFullPageAPI

    /// <summary>
    /// Information about the reader's document detection.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ReaderDocumentDetection
    {
        /// <summary>
        /// State of the reader's document detection.
        /// </summary>
        public ReaderDocumentDetectionState state;

        /// <summary>
        /// Bitmap snip related to the reader's document detection state. Is null for ReaderDocumentDetectionState.NoDocument.
        /// </summary>
        public Bitmap image;
    };

    #endregion
}
