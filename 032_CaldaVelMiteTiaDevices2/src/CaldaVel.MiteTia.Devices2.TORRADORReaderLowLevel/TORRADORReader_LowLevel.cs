/*
 * Declares managed copies of the structs, enums and callback delegates that cross into a native
 * reader library, so their memory layout has to match the native definitions exactly. Each struct
 * is sequential with Pack = 1, which removes all padding, so a field's offset is the sum of the
 * sizes of the fields before it. Booleans are pinned to one byte with U1, and fixed-size text and
 * arrays are embedded inline through ByValTStr and ByValArray. Reordering, inserting or resizing
 * any field shifts every later offset and desynchronises both sides without any compile-time
 * error.
 */
using System;
using System.Runtime.InteropServices;

namespace CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel
{
    #region Structs

    /// <summary>
    /// With Pack = 1 and U1 flags the layout is two Int32 values (8 bytes), six one-byte flags (6)
    /// and one Int32 (4), for 18 bytes in all. Without U1 each bool would marshal as a four-byte
    /// BOOL and the struct would grow to 36 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct OCRUserSettings
    {
        public int context;
        public int useSpaceChars;
        [MarshalAs(UnmanagedType.U1)]
        public bool spaceChar;
        [MarshalAs(UnmanagedType.U1)]
        public bool badChar;
        [MarshalAs(UnmanagedType.U1)]
        public bool saveThreshImages;
        [MarshalAs(UnmanagedType.U1)]
        public bool accuracy;
        [MarshalAs(UnmanagedType.U1)]
        public bool visaLabelCheck;
        [MarshalAs(UnmanagedType.U1)]
        public bool despeckleCodelineImage;
        public int scaleDownDPI;
    }

    /// <summary>
    /// Values run consecutively from 0 to 3, unlike the bit values of RF_APPLICATION_MODE, so the
    /// two enums cannot be cast into each other. For example, EDL is 2 here but APP_EDL is 4.
    /// </summary>
    internal enum PASSPORT_APPLICATION
    {
        EPASSPORT = 0,
        EID = 1,
        EDL = 2,
        IDL = 3,
    }

    /// <summary>
    /// The struct wraps only a private DGCSettings, so its size and layout are exactly those of
    /// DGCSettings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ParserSettings
    {
        private DGCSettings puDGCSettings;
    }

    /// <summary>
    /// Four Int32 values plus a four-byte float give 20 bytes with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct PhotoSettings
    {
        public Int32 width;
        public Int32 height;
        public Int32 bottom;
        public Int32 left;
        public float dpmm;
    };

    /// <summary>
    /// The size depends on the process bitness because image is an IntPtr: 4 + 4 + 4 = 12 bytes in
    /// a 32-bit process and 4 + 8 + 4 = 16 in a 64-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ReaderDocumentDetection
    {
        public ReaderDocumentDetectionState state;
        /// <summary>
        /// Points into unmanaged memory, so the managed side has to copy the bytes out, using
        /// imageLength as the byte count, rather than dereference it directly.
        /// </summary>
        public IntPtr image;
        public Int32 imageLength;
    };

    /// <summary>
    /// NoDocument is 0, so a zero-initialised ReaderDocumentDetection reports that no document is
    /// present.
    /// </summary>
    internal enum ReaderDocumentDetectionState
    {
        NoDocument = 0,
        MovingDocument = 1,
        FoundDocument = 2,
    }

    /// <summary>
    /// READER_NOT_INITIALISED is 0, so a default ReaderState value reads as not initialised.
    /// </summary>
    internal enum ReaderState
    {
        READER_NOT_INITIALISED = 0,
        READER_ENABLED = 1,
        READER_DISABLED = 2,
        READER_ASLEEP = 3,
        READER_READING = 4,
        READER_ERRORED = 5,
        READER_FATAL_ERRORED = 6,
        READER_TERMINATED = 7,
        READER_SUSPENDED = 8,
        READER_NO_HARDWARE = 9,
    }


    /// <summary>
    /// Each ByValTStr field is an inline character buffer of SizeConst elements that includes the
    /// terminator, so at most SizeConst - 1 characters survive marshalling; for example, puPIN
    /// keeps 9 characters. The buffers total 200 + 3×40 + 3×10 = 350 elements. The struct is passed
    /// by ref through PasswordDelegate, so values written into it travel back to native code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct RFAccessControlPasswords
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 200)]
        public String puFullMRZ;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public String puDocNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public String puDateOfBirth;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public String puDateOfExpiry;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public String puCardAccessNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public String puPIN;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public String puPUK;
    };



    /// <summary>
    /// Note, all structures must be marked as pack=1 for marshalling purposes!
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct RFIDSettings
    {
        /// <summary>
        /// Both settings structs are embedded by value, so any change to their size moves the
        /// offset of puCameraSerial.
        /// </summary>
        public RFInitSettings puRFInitSettings;
        public RFProcessSettings puRFProcessSettings;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public String puCameraSerial;
    };

    /// <summary>
    /// Three Int32 values followed by a one-byte flag give 13 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct RFInitSettings
    {
        public Int32 puCOMPort;
        public Int32 puCOMTimeoutMilliseconds;
        public Int32 puDisconnectBehaviour;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puPowerOffAntennaBetweenReads;
    };

    /// <summary>
    /// Enum-typed fields marshal as their underlying integer type, and the one-byte flags are
    /// interleaved between four-byte fields. Because Pack = 1 adds no padding, many later Int32
    /// fields sit at unaligned offsets that must match the native declaration one for one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct RFProcessSettings
    {
        public ANTENNA_MODE puAntennaMode;
        public Int32 puMaxAPDUAttempts;
        public Int32 puDefaultChipBaudRate;
        public Int32 puReadBinaryBufferSize;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puReadBinaryUseEFATRIfPresent;
        public DOC_SIGNER_CERT_MODE puDocSignerCertMode;
        public EXTERNAL_CERT_MODE puExternalDSCMode;
        public EXTERNAL_CERT_MODE puExternalCSCMode;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puCheckDSCRevocation;
        public EXTERNAL_CERT_MODE puDSC_CRLMode;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puCheckCSCRevocation;
        public EXTERNAL_CERT_MODE puCSC_CRLMode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public String puCertsDir;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puCertsIncludeSubDirs;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String puCertFileExtensions;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puSelectLDSApplication;
        public Int32 puOpenChipTimeout;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puEACEnabled;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puSACEnabled;
        public EXTERNAL_CERT_MODE puExternalCVCertsMode;
        public EXTERNAL_CERT_MODE puExternalPrivateKeyMode;
        public Int32 puEACVersion;
        public Int32 puRFApplicationMode;   //RF_APPLICATION_MODE.
        public TORRADORReaderTerminalType puTerminalType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        public String puTerminalAccessRights;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puBACFallbackEnabled;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puForceExtendedAPDU;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puPaceCamEnabled;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puCertTypeCheckingEnabled;
        public Int32 puChipInUseTimeout;
        public Int32 puValidateSecuritySetupFields;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puForceMrzCorrectionCallback;
        public Int32 puChipConnectTimeout;
        public Int32 puChipConnectTimeoutLowPower;
    } ;

    /// <summary>
    /// Values are distinct powers of two, so modes can be combined with bitwise OR into
    /// puRFApplicationMode; for example, APP_EPASSPORT | APP_EID gives 3.
    /// </summary>
    internal enum RF_APPLICATION_MODE
    {
        APP_EPASSPORT = 1,
        APP_EID = 2,
        APP_EDL = 4,
        APP_IDL = 8,
    }

    /// <summary>
    /// These are also single-bit values, so combinations are possible, and they can be tested with
    /// a bitwise AND.
    /// </summary>
    internal enum RT_ORIENTATION
    {
        RTO_LR = 1,
        RTO_RL = 2,
        RTO_TB = 4,
        RTO_BT = 8,
    }
	
	/// <summary>
	/// Each ByValArray field is inlined as exactly SizeConst Int32 values instead of a pointer. For
	/// example, puDGFile takes 17 × 4 = 68 bytes, so the array lengths fix every later field's
	/// offset.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct RFIDDataToSend
    {
        public Int32 puEFComFile;
        public Int32 puEFSodFile;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public Int32[] puDGFile;
        public Int32 puDG1MRZData;
        public Int32 puDG2FaceJPEG;
        public Int32 puDG3Fingerprints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public Int32[] puValidateDG;
        public Int32 puValidateSignedAttrs;
        public Int32 puValidateSignature;
        public Int32 puChipID;
        public Int32 puAirBaudRate;
        public Int32 puGetBACStatus;
        public Int32 puActiveAuthentication;
        public Int32 puValidateDocSignerCert;
        public Int32 puGetTerminalAuthStatus;
        public Int32 puGetChipAuthStatus;
        public Int32 puEFCVCAFile;
        public Int32 puCrosscheckEFComEFSod;
        public Int32 puPassiveAuthentication;
        public Int32 puEFCardAccessFile;
        public Int32 puGetSACStatus;
        public Int32 puEFCardSecurityFile;
        public Int32 puEFChipSecurityFile;
        /// <summary>
        /// The two EID arrays hold 23 elements each, or 92 bytes apiece.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 23)]
        public Int32[] puDGFileEID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 23)]
        public Int32[] puValidateDGEID;
        /// <summary>
        /// SizeConst evaluates to 15 elements, which is 60 bytes inline for each of the two EDL
        /// arrays.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (14 + 1))]
        public Int32[] puDGFileEDL;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (14 + 1))]
        public Int32[] puValidateDGEDL;
        public Int32 puEFComDGMap;
        public Int32 puEFSodHashMap;
        public Int32 puGetDocSignerCert;
        public Int32 puDG1EIDDocumentType;
        public Int32 puDG2EIDIssuingEntity;
        public Int32 puDG3EIDValidityPeriod;
        public Int32 puDG4EIDGivenNames;
        public Int32 puDG5EIDFamilyNames;
        public Int32 puDG6EIDNomDePlume;
        public Int32 puDG7EIDAcademicTitle;
        public Int32 puDG8EIDDateOfBirth;
        public Int32 puDG9EIDPlaceOfBirth;
        public Int32 puDG10EIDNationality;
        public Int32 puDG11EIDSex;
        public Int32 puDG12EIDOptionalData;
        public Int32 puDG13EIDBirthName;
        public Int32 puDG14EIDWrittenSignature;
        public Int32 puDG17EIDPlaceOfResidence;
        public Int32 puDG18EIDMunicipalityID;
        public Int32 puDG19EIDResidencePermit1;
        public Int32 puDG20EIDResidencePermit2;
        public Int32 puDG21EIDOptionalDataRW;
        public Int32 puGetAgeVerificationStatus;
        public Int32 puGetDocumentValidationStatus;
        public Int32 puGetCommunityIDVerificationStatus;
        public Int32 puGetRestrictedIdentificationStatus;
        public Int32 puDG6FaceJPEG;
        public Int32 puDG7Fingerprints;
        public Int32 puDG1DataEDL;
        public Int32 puDataPageToChipMrzComparison;
        public Int32 puDataPageToChipFaceComparison;
    };

    #endregion Structs

	/// <summary>
	/// CharSet.Ansi makes each ByValTStr character one byte, so the struct is 1024 + 1 + 4 + 1024 =
	/// 2053 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct SmartCardReaderInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public String puReaderName;
        [MarshalAs(UnmanagedType.U1)]
        public bool puIsContactReader;
        public Int32 puReaderIndex;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public String puFirmwareVersion;
    };

    #region structs_2
    /// <summary>
    /// After puMode come 25 one-byte flags and then 25 frequency/time Int32 pairs in the same order
    /// as the flags. That block takes 25 + 50×4 = 225 bytes on top of puMode's size. Adding a flag
    /// means adding a matching pair in the same position.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct SoundSettings
    {
        public TORRADORReaderSoundMode puMode;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseRead;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseUpdate;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseStandby;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseSoundReadError;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseSoundSuccess;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseDocFound;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseDocRemove;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseOffWindow;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseEndOfDoc;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseError;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseNoConnect;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseEnabled;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseDisabled;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseAsleep;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUsePower;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseShutdown;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseTestcard;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseCustom1;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseCustom2;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseCustom3;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseCustom4;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseCustom5;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseMagReadError;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseMagReadSuccess;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean puUseMag25;
        /// <summary>
        /// Because the 25 flags leave an odd byte count and Pack = 1 adds no padding, this first
        /// Int32 and all that follow sit at unaligned offsets exactly as declared.
        /// </summary>
        public Int32 puFreqSignalRead;
        public Int32 puTimeSignalRead;
        public Int32 puFreqSignalUpdate;
        public Int32 puTimeSignalUpdate;
        public Int32 puFreqSignalStandby;
        public Int32 puTimeSignalStandby;
        public Int32 puFreqSignalReadError;
        public Int32 puTimeSignalReadError;
        public Int32 puFreqSignalSuccess;
        public Int32 puTimeSignalSuccess;
        public Int32 puFreqSignalDocFound;
        public Int32 puTimeSignalDocFound;
        public Int32 puFreqSignalDocRemove;
        public Int32 puTimeSignalDocRemove;
        public Int32 puFreqSignalDocOffWindow;
        public Int32 puTimeSignalDocOffWindow;
        public Int32 puFreqSignalEndOfDoc;
        public Int32 puTimeSignalEndOfDoc;
        public Int32 puFreqSignalError;
        public Int32 puTimeSignalError;
        public Int32 puFreqSignalNoConnect;
        public Int32 puTimeSignalNoConnect;
        public Int32 puFreqSignalEnabled;
        public Int32 puTimeSignalEnabled;
        public Int32 puFreqSignalDisabled;
        public Int32 puTimeSignalDisabled;
        public Int32 puFreqSignalAsleep;
        public Int32 puTimeSignalAsleep;
        public Int32 puFreqSignalPower;
        public Int32 puTimeSignalPower;
        public Int32 puFreqSignalShutdown;
        public Int32 puTimeSignalShutdown;
        public Int32 puFreqSignalTestCard;
        public Int32 puTimeSignalTestCard;
        public Int32 puFreqSignalCustom1;
        public Int32 puTimeSignalCustom1;
        public Int32 puFreqSignalCustom2;
        public Int32 puTimeSignalCustom2;
        public Int32 puFreqSignalCustom3;
        public Int32 puTimeSignalCustom3;
        public Int32 puFreqSignalCustom4;
        public Int32 puTimeSignalCustom4;
        public Int32 puFreqSignalCustom5;
        public Int32 puTimeSignalCustom5;
        public Int32 puFreqSignalMagReadError;
        public Int32 puTimeSignalMagReadError;
        public Int32 puFreqSignalMagReadSuccess;
        public Int32 puTimeSignalMagReadSuccess;
        public Int32 puFreqSignal25;
        public Int32 puTimeSignal25;

    };

    /// <summary>
    /// The struct holds a single Int32, so it is 4 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct SwipeDataToSend
    {
        public Int32 puAAMVA;
    };

    /// <summary>
    /// TS_UNKNOWN aliases TS_NOT_PERFORMED at 0, so a switch cannot list both as separate cases and
    /// formatting 0 may print either name. The sign encodes the outcome: -1 is failure, 0 is
    /// nothing done and 1 is success.
    /// </summary>
    internal enum TRISTATE
    {
        TS_FAILURE = -1,
        TS_NOT_PERFORMED = 0,
        TS_SUCCESS = 1,
        TS_UNKNOWN = TS_NOT_PERFORMED,
    }

    /// <summary>
    /// Three Int32 values give 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct UHFDataToSend
    {
        public Int32 puTagID;
        public Int32 puEPC;
        public Int32 puMemoryMap;
    };

    /// <summary>
    /// Two Int32 values give 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct UHFSettings
    {
        public Int32 puCOMPort;
        public Int32 puCOMTimeoutMilliseconds; 
    };

    /// <summary>
    /// The buffers are inline at 6 and 31 characters including the terminator, so longer text is
    /// truncated when marshalled. The two trailing flags are one byte each because of U1.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct VARIANTS
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
        public String id; //Array of 4 letters specifying generated id ISO/IEC 7501-1 (first 3) and possible generic id for extended data ISO/IEC 18013
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public String idText; //Full generated id
        public DTYPESTRPOS idType;
        [MarshalAs(UnmanagedType.U1)]
        public Boolean extendedCsIncludeFiller; //Set to true to include filler in CS. Default is FALSE.
        [MarshalAs(UnmanagedType.U1)]
        public Boolean csumWarning; //Checksum inconsistency for ISO/IEC 18013 extended data
    };
    #endregion structs_2

    #region delegates_define

    /// <summary>
    /// Cdecl makes the caller clean the stack, which must agree with how native code invokes the
    /// callback. Any delegate instance handed to native code has to stay referenced on the managed
    /// side for as long as it may be called, or the garbage collector can free it and leave native
    /// code holding a dead function pointer. aWarningMsg is read from an ANSI char pointer into a
    /// new managed string.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void WarningDelegate(TORRADORReaderWarningCode aWarningCode,
                                           [MarshalAs(UnmanagedType.LPStr)] String aWarningMsg,
                                           IntPtr aCallbackParam);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void SkipPluginDelegate(IntPtr aParam, Int32 aSequenceNum);

    /// <summary>
    /// The Boolean return value has no MarshalAs attribute, so it marshals as a four-byte BOOL. The
    /// last parameter is explicitly U1 and therefore one byte. The three ref parameters let the
    /// callback fill in passwords, the chosen method and the removal flag for native code to read
    /// back.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate Boolean PasswordDelegate(IntPtr aParam, Int32 aSequenceNum,
                                ref RFAccessControlPasswords aPasswordsInOut,
                                AllowedPasswordMethods aAllowedPasswordMethods,
                                ref AccessControlPasswordMethod aPasswordMethodOut,
                                [MarshalAs(UnmanagedType.U1)] ref Boolean aChipRemovedFromFieldOut);
    #endregion delegates_define


    #region eIDRestrictedIdentificationData

    /// <summary>
    /// The struct has no CharSet, so it defaults to Ansi and each Char in these ByValArray buffers
    /// marshals as one byte. That gives 1024 + 4 + 1024 + 4 + 100 + 4 + 100 + 4 = 2264 bytes. Each
    /// Len field gives how many buffer elements are in use.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct eIDRestrictedIdentificationData
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public Char[] SectorPK1; //!< DER-encoded public key (without the ASN.1 header bytes)
        public Int32 SectorPK1Len;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public Char[] SectorPK2; //!< DER-encoded public key (without the ASN.1 header bytes)
        public Int32 SectorPK2Len;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public Char[] SectorIdentifier1; //!< DER-encoded sector identifier (without the ASN.1 header bytes)
        /// <summary>
        /// The identifier lengths are UInt32 while the key lengths are Int32; both are four bytes,
        /// so the layout is unaffected.
        /// </summary>
        public UInt32 SectorIdentifier1Len;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public Char[] SectorIdentifier2; //!< DER-encoded sector identifier (without the ASN.1 header bytes)
        public UInt32 SectorIdentifier2Len;
    };

    #endregion eIDRestrictedIdentificationData

    #region eIDAuxiliaryData

    /// <summary>
    /// Two TORRADORReaderDate structs are embedded by value ahead of the 25-element CommunityID
    /// buffer, so their size determines where CommunityID starts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct eIDAuxiliaryData
    {
        public TORRADORReaderDate AgeVerificationDate;
        public TORRADORReaderDate DocumentValidationDate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
        public Char[] CommunityID;
    };

    #endregion eIDAuxiliaryData
}
