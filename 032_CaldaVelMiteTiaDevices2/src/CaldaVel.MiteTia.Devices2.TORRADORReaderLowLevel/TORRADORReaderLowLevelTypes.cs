using System;
using System.Runtime.InteropServices;

namespace CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel
{
    /// <summary>A rectangle on the camera image (document position), with the mean brightness inside it.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct Box
    {
        /// <summary>
        /// Layout is sequential with Pack = 1, so these five ints sit back to back in 20 bytes.
        /// Changing a type or the order moves what the native side reads.
        /// </summary>
        public int left;
        public int top;
        public int wdt;
        public int hgt;
        public int ave;

        /// <summary>
        /// Every field is zero here: a box with no size at the origin.
        /// </summary>
        public static readonly Box Empty = new Box();
    }

    /// <summary>Exposure and colour settings of one light source.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct BrightnessSettings
    {
        public float exp;
        public float scaleBrightness;
        public float gamma;
        public int cmatrix;
        public int puIlluminationBanks;
        public TORRADORReaderAmbientRemovalMethod puAmbientRemoval;
        public int puLightingProfile;
        /// <summary>
        /// Each U1 flag is marshalled as one byte. Left to the default, a bool becomes a four-byte
        /// BOOL and shifts every later field.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool puHardwareWBG;
        [MarshalAs(UnmanagedType.U1)]
        public bool puUseAntiGlare;
        [MarshalAs(UnmanagedType.U1)]
        public bool puUseGammaInSnapshot;
        [MarshalAs(UnmanagedType.U1)]
        public bool puUseSequentialImaging;
    }

    /// <summary>The codeline (MRZ) layout rule the document detection looks for.</summary>
    internal enum CODELINECONTEXT
    {
        CONTEXT_NONE = 0,
        CONTEXT_PASSPORT,
        CONTEXT_TRAVEL_DOCUMENT,
        CONTEXT_VISA,
        CONTEXT_ID_CARD
    }

    /// <summary>The reader's settings as the SDK loads them from its ini files (field order of the SDK's ReaderSettings).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TORRADORReaderSettings
    {
        /// <summary>
        /// Each member is embedded by value, so the order here and every nested struct's size fix
        /// the offsets of all later members.
        /// </summary>
        public CameraSettings puCameraSettings;
        public DocDetectSettings puDocDetectSettings;
        public DocPositionSettings puDocumentPositionSettings;
        public DocPositionSettings puDocumentPositionSettingsSide2;
        public ImgSettings puImageSettings;
        public PhotoSettings puPhotoSettings;
        public OCRSettings puOcrSettings;
        public OCRUserSettings puOcrUserSettings;
        public DirtDetectSet puDirtDetectSettings;
        public SoundSettings puSoundSettings;
        public LedSettings puLedSettings;
        public RFIDSettings puRFIDSettings;
        public ImageDebug puImgDebug;
        public DataSendSet puDataToSend;
        public LoggingSettings puLoggingSettings;
        public TORRADORSwipeSettings puSwipeSettings;
        public UHFSettings puUHFSettings;
        public DocProcessingSettings puDocProcessingSettings;
        public ParserSettings puParserSettings;
    }

    /// <summary>A barcode decoded by an image plug-in.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TORRADORReaderPluginData
    {
        public TORRADORPluginID puFeatureTypeID;
        public TORRADORRegion puFeatureRegion;
        public int puDataLen;
        /// <summary>
        /// Held inline at a fixed 4096 bytes; an array of any other length fails to marshal.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public byte[] puData;
    }

    /// <summary>Which antenna a dual-interface reader uses when two chips are present.</summary>
    internal enum ANTENNA_MODE
    {
        /// <summary>
        /// Values count up from zero in this order and reach the SDK as numbers, so inserting or
        /// moving a member changes the meaning of the rest.
        /// </summary>
        AM_SINGLE,
        AM_DUAL_USE_DATA_PAGE,
        AM_DUAL_USE_NON_DATA_PAGE,
        AM_DUAL_USE_DATA_PAGE_THEN_NON_DATA_PAGE,
        AM_DUAL_USE_NON_DATA_PAGE_THEN_DATA_PAGE,
        AM_DUAL_USE_LAST_FOUND_FIRST
    }

    /// <summary>The passwords a chip may be opened with.</summary>
    internal enum AllowedPasswordMethods
    {
        ALLOWED_METHOD_MRZ = 0,
        ALLOWED_METHOD_MRZ_CAN,
        ALLOWED_METHOD_PIN,
        ALLOWED_METHOD_PIN_CAN,
        ALLOWED_METHOD_PIN_CAN_PUK
    }

    /// <summary>The password given to open a chip.</summary>
    internal enum AccessControlPasswordMethod
    {
        PASSWORD_MRZ_REQUIRED_FIELDS_ONLY,
        PASSWORD_MRZ,
        PASSWORD_CAN,
        PASSWORD_PIN,
        PASSWORD_PUK
    }

    /// <summary>Asks for the BAC codeline of a chip; aChipRemovedFromField tells that the chip has gone.</summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void BacDelegate(IntPtr aParam, int aSequenceNum, int aCodelineBufferLen, IntPtr aCodelineBuffer, [MarshalAs(UnmanagedType.I1)] ref bool aChipRemovedFromField);
}
