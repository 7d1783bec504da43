using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel
{
    /// <summary>
    /// Sequential with Pack = 1, so the field order here is the native layout. The
    /// BrightnessSettings fields sit inline, and their size fixes where serialNumber starts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CameraSettings
    {
        // Brightness values for the light sources
        public BrightnessSettings uv;
        public BrightnessSettings ir;
        public BrightnessSettings irlow;
        public BrightnessSettings red;
        public BrightnessSettings green;
        public BrightnessSettings blue;
        public BrightnessSettings reserved1;
        public BrightnessSettings reserved2;
        public BrightnessSettings vis;
        public BrightnessSettings irLeft;
        public BrightnessSettings irRight;
        public BrightnessSettings visLeft;
        public BrightnessSettings visRight;
        public BrightnessSettings OVD1;
        public BrightnessSettings OVD2;
        public BrightnessSettings ocrred; // Specific to readers which have special OCR tuning

        public BrightnessSettings barcode; // For 2D barcodes - not 1D - for 1D barcodes, should be available on all modules
    
        public int serialNumber;
        public int width;
        public int height;
            
        /// <summary>
        /// Visible light camera
        /// </summary>
        public int visible;

        /// <summary>
        /// Whether an image is CIS based
        /// Colour Contact Image Sensor - used on some double sheet detection modules
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool colour;

        [MarshalAs(UnmanagedType.U1)]
        public bool optiocr;
        [MarshalAs(UnmanagedType.U1)]
        public bool cropImages;

        // Legacy overrides for flap LED and UV period
        public int flap;
        public int uvstop;
        public int uvstart;
        [MarshalAs(UnmanagedType.U1)]
        public bool uvonenable;
        public int uvDisableTimeOff;
        [MarshalAs(UnmanagedType.U1)]
        public bool zeroBlack;

        /// <summary>
        /// This is an inline 260-character buffer, and a longer serial is cut to fit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string scannerSerial;

        /// <summary>
        /// Where a reader only has a single light for a whole scanline
        /// Useful for true colour reconstruction for an image
        /// The light sequence is RRR GGG BBB, rather than RGB RGB RGB
        /// This is used to increase data processing bandwidth
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool puUseTrueColour;

        /// <summary>
        /// Where 2 CMOS/CIS are on the same PCB for simultaneous camera capture
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool puSplitImage;

        /// <summary>
        /// If barrel distortion is present (also used for fish-eye lens alignment processing)
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool puNeedsDebarrel;

        // DPI settings which dictates image resolution
        public int xDPI;
        public int yDPI;

        // Capture width based on hardware generation - different hardware may have different packaging for light sources, larger glass screen
        public int widthCapture;

        public int heightCapture;

        // Some capture modules may have vertical offset if maintaining data alignment with an old module would cause issues with rest of system
        public int horizontalOffset;
        public int verticalOffset;

        /// <summary>
        /// For bandwidth reductions
        /// FPGA binning X0.5 for all sizes currently
        /// This means image width is halved on each dimension for 1/4 pixels
        /// </summary>
        public int scaleFactor;

        public int usbTimeout;
        public int usbPacketSize;

        /// <summary>
        /// Some UV implementations have a delay in the electronics from LED lighting to optical filter opening
        /// In these cases the UV is on a bit later and off a bit earlier.
        /// Newer modules can always apply the fix (which is enabled with this setting)
        /// </summary>
        [MarshalAs(UnmanagedType.U1)] 
        public bool optimizedUV;

        /// <summary>
        /// Still faster than normal UV mechanism but has to always use the calculations
        /// Applies to V2_44 modules with interim filter enabled
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool standardUV;

        /// <summary>
        /// Make use of firmware integration for LED support
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool enableFirmwareLedSupport;

        /// <summary>
        /// Make use of firmare support for cropping
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool enableFirmwareCropping;
    };

    /// <summary>
    /// With no explicit values, DEFAULT is 0 and THIRD_ORDER is 1. puDebarrelAlgorithm carries
    /// these as a 4-byte integer.
    /// </summary>
    enum DEBARREL_ALGORITHM
    {
        // Default algorithm - used for older readers with extreme calibration close up (which could support up to the 3rd order polynomial) - normally 1st order and 2nd order adjustment
        DEBARREL_ALGORITHM_DEFAULT,
        // General algorithm which can correct barrel for modules with extreme calibration close up to reader
        DEBARREL_ALGORITHM_THIRD_ORDER
    };

    /// <summary>
    /// The four mode fields are private but still marshalled, since the marshaller copies every
    /// instance field whatever its access. Each is a 4-byte integer; removing them would move
    /// puDGCCertsDir by 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DGCSettings
    {
        private EXTERNAL_CERT_MODE puDGCExternalDSCMode;
        private EXTERNAL_CERT_MODE puDGCExternalCSCMode;
        private EXTERNAL_CERT_MODE puDGCDSC_CRLMode;
        private EXTERNAL_CERT_MODE puDGCCSC_CRLMode;

        /// <summary>
        /// This is an inline 260-character buffer, followed by a 256-character one for the
        /// extensions. Longer strings are cut to fit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string puDGCCertsDir;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string puDGCCertFileExtensions;

        [MarshalAs(UnmanagedType.U1)]
        public bool puDGCCheckDSCRevocation;

        [MarshalAs(UnmanagedType.U1)]
        public bool puDGCCheckCSCRevocation;

        [MarshalAs(UnmanagedType.U1)]
        public bool puDGCValidateSignature;

        [MarshalAs(UnmanagedType.U1)]
        public bool puDGCValidateDocSignerCert;
    };

    /// <summary>
    /// IDSIZE is 52, one past IDCUSTOM at 51. Values are explicit, so moving lines keeps them, but
    /// reusing a number would make two documents alike.
    /// </summary>
    enum DOC_ID
    {
        // Miscellaneous aka Unknown
        // This is just enough to extra MRZ if present
        MISC 	= 	0,

        // Item 2 for passport
        V2_36 = 1,

        // Item 3 for passport
        I3_30 = 2,

        // Item 2 for passport
        PV2_44 = 3,

        // Item 2 for passport
        V2_44 = 4,

        // item 2 for visa
        I2_36 = 5,

        // UK Driving licence
        X2_30 = 6,

        IRIS1 = 7,

        IRIS2 = 8,

        // item 2 for residence perm France
        IFRA2_36 = 9,

        // 2018 - item 2 for residence perm France
        IFRA2_36_2018 = 10,

        // item 3 for table J Espagne
        IESP3_30 = 11,

        // item 3 for visa schengen
        CS3_30 = 12,

        // item 3 for visa schengen
        CSCHN3_30 = 13,

        // item 3 for visa chine
        CCHN3_30 = 14,

        // item 1 for spanish identity
        PESP1_47 = 15,

        // item 2 for slovak
        PSLV2_44 = 16,

        // item 2 for russia
        VRUS2_44 = 17,

        // item 2 for Slovakia
        ISVK2_34 = 18,

        // item 2 for romania
        IROM2_36 = 19,

        // item 2 for HK identity
        HK1_8 = 20,

        // item 2 for albania
        PALB2_44 = 21,

        // item 3 for albania
        IALB3_30 = 22,

        // item 2 for geogia
        CSGP2_30 = 23,

        // item 2 for Kosovo
        PKOR2_44 = 24,

        // item 2 for Liechenstien
        FCHE2_30 = 25,

        // item 2 for permis de conduire français
        DPOL2_38 = 26,

        // item 3 for permis de conduire italien
        IEDL3_30 = 27,

        // item 2 for kenya
        PKEN2_44 = 28,

        // item 3 for kenya
        VKEN2_44 = 29,

        // item 2 for namibia
        PNRUS2_44 = 30,

        //item 2 for Iraqi
        PISR2_45 = 31,

        // item 3 for US passport card
        INUSA3_30 = 32,

        // item 3 for canada visa
        CR3_30 = 33,

        // item 3 for canada travel
        CT3_30 = 34,

        // item 3 for HK visa
        CRHK3_30 = 35,

        // item 3 for HK travel
        CTHK3_30 = 36,

        // item 3 for US passport X page
        XUSA3_30 = 37,

        // item 3 for Bulgaria
        MBUL3_30 = 38,

        // item 1 for slovak driving lic
        DLSVK1_30 = 39,

        // item 3 for french/swiss visa
        CS1_30 = 40,

        // item 2 for visa for france
        CRFRA2_44 = 41,

        // item 3 for MX identity
        IDMEX3_30 = 42,

        // item 3 for UY identity
        IURY3_30 = 43,

        // item 1 for Iceland driving licence
        IDL1_30 = 44,

        // item 1 for Netherland driving licence
        DLNLD1_30 = 45,

        // item 1 for French/Spanish driving licence
        DLFRA1_30 = 46,

        // item 1 for HK ric
        RIC1_18 = 47,

        // item 1 for Cote D'Ivoire
        PK1_10 = 48,

        // item 1 for Spanish residence permit card
        SPA1_8 = 49,

        // item 3 for Chile
        CHID3_30 = 50,

        IDCUSTOM = 51,
        IDSIZE = 52,
    };

    /// <summary>
    /// The numbering starts at 1, so a zeroed field holds no named mode.
    /// </summary>
    enum DOC_SIGNER_CERT_MODE
    {
        DSCM_ON_CHIP_ONLY = 1,
        DSCM_EXTERNAL_ONLY = 2,
        DSCM_ON_CHIP_THEN_EXTERNAL = 3,
        DSCM_EXTERNAL_THEN_ON_CHIP = 4,

        // This is only used if external certs are provided using the 3M store file format
        DSCM_USE_3M_ISS = 5
    };

    // Document Params
    enum DTYPESTRPOS
    {
        STR_PASSPORT = 0,
        STR_VISA = 1,
        STR_IDENTITY = 2,
        STR_RESIDENCE = 3,
        STR_DL = 4,
        STR_TRAVEL = 5,
        STR_VEHREG = 6,
        STR_CUSTOM = 7,
        STR_UNKNOWN = 8
    };

    /// <summary>
    /// Cdecl matches the native caller. The delegate instance must stay referenced for as long as
    /// the native side keeps the pointer, or the garbage collector may free it and the call lands
    /// on freed code. aDataType says how the aDataLen bytes at aDataPtr are to be read.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void DataDelegate
        (
          IntPtr aParam,
          int aSequenceNum,
          TORRADORReaderDataFormat aDataType,
          int aDataLen,
          IntPtr aDataPtr
        );

    /// <summary>
    /// Six filename buffers of 260 characters sit inline, 1560 bytes with the ANSI default before
    /// sendSerial.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DataSendSet
    {
        public int send;
        public int special;
        public int sendRear;
        public int compression;
        public Single size;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string IRFname;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string UVFname;

        // Aka the reader visible file name
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string VisFname;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string PhotoFname;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Reserved1Fname;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Reserved2Fname;

        [MarshalAs(UnmanagedType.U1)]
        public bool sendSerial;

        [MarshalAs(UnmanagedType.U1)]
        public bool sendSockets;

        public int sendWaitTime;

        [MarshalAs(UnmanagedType.U1)]
        public bool puTrueColourUV;

        public int enabled;
        /// <summary>
        /// The marshalled sizes of ReaderState, RFIDDataToSend and UHFDataToSend set the offset of
        /// every field after them.
        /// </summary>
        public ReaderState startupState; 
     
        [MarshalAs(UnmanagedType.U1)]
        public bool autoDisableAfterRead;
        public RFIDDataToSend rfid;

        [MarshalAs(UnmanagedType.U1)]
        public bool progress; 

        public int detectionProgress; 
        /// <summary>
        /// There is no MarshalAs here, but an int-based enum still marshals as 4 bytes, the same as
        /// the I4 fields elsewhere.
        /// </summary>
        public TORRADORReaderImageFormats imageFormat;
        public UHFDataToSend uhf;
        public int autoOrientation;

        [MarshalAs(UnmanagedType.U1)]
        public bool firstBarcodeReporting;

        [MarshalAs(UnmanagedType.U1)]
        public bool restrictBarcodeId3;

        // Whether when a barcode is detected a 'barcode detected' event will be thrown immediately, or wait until sides are analysed
        // In spite of the name, this will be applied for visible and IR sides
        [MarshalAs(UnmanagedType.U1)]
        public bool barcodeIgnoreSecondSide;

        public int sendDCA;
        public int sendVDS;
    };

    /// <summary>
    /// The detection struct is passed by reference, so the native side hands over a pointer. Cdecl
    /// and keeping the delegate referenced apply as for DataDelegate.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void DetectionStatusDelegate(IntPtr aParam, ref ReaderDocumentDetection aReaderDocumentDetection);

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DirtDetectSet
    {
        public int windowx;
        public int windowy;
        public int history;
        public int minbadcharcount;
        public Single dirtthresh;

        [MarshalAs(UnmanagedType.U1)]
        public bool status;
    }

    /// <summary>
    /// The twenty-six Box fields are declared one by one so each lies inline in this order, with
    /// numBoxes right after the last.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DocDetectSettings
    {
        public Box box;
        public Box boxb;
        public Box boxc;
        public Box boxd;
        public Box boxDetectInsert;
        public Box boxDetectRemove;
        public Box boxes1;
        public Box boxes2;
        public Box boxes3;
        public Box boxes4;
        public Box boxes5;
        public Box boxes6;
        public Box boxes7;
        public Box boxes8;
        public Box boxes9;
        public Box boxes10;
        public Box boxes11;
        public Box boxes12;
        public Box boxes13;
        public Box boxes14;
        public Box boxes15;
        public Box boxes16;
        public Box boxes17;
        public Box boxes18;
        public Box boxes19;
        public Box boxes20;
        public int numBoxes;
        public int boxesRequired;
        public int flashIllum;
        public int boxesWhiteThresh;
        public int delay;
        public int bottom;
        public int left;

        [MarshalAs(UnmanagedType.U1)]
        public bool locateTop;

        public int activeVideoWhiteThresh;
        public int darkMovementThreshInitial;
        public int darkMovementThreshIncrease;
        public int darkMovementHistoryCycles;
        public int darkMovementPixelChange;
        public int movementThresh;
        public int activeVideoPixelCountThresh;

        [MarshalAs(UnmanagedType.U1)]
        public bool findDarkObjects;

        public int darkObjectsDrop;
        public int darkObjectsMax;

        [MarshalAs(UnmanagedType.U1)]
        public bool detectDuringRF;

        public int activeReaderBottomOffset;

        [MarshalAs(UnmanagedType.U1)]
        public bool useFirstImageCapturedForLocate;

        [MarshalAs(UnmanagedType.U1)]
        public bool useIRForDetect;

        [MarshalAs(UnmanagedType.U1)]
        public bool useBinnedForDetect;

        public int activeReaderWhiteThresh;
        public Single searchAreaMultiplier;

        [MarshalAs(UnmanagedType.U1)]
        public bool autoInsertDocument;

        [MarshalAs(UnmanagedType.U1)]
        public bool cropToLaminate;

        public int darkObjectsSubtract;

        [MarshalAs(UnmanagedType.U1)]
        public bool useHardwareAutoCapture;
        /// <summary>
        /// ByValArray places exactly 4 ints inline. When marshalling to native, a shorter array
        /// raises an exception and elements past the fourth are not sent.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] autoCaptureLight;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] autoCaptureLightFlag;

        [MarshalAs(UnmanagedType.U1)]
        public bool darkObjectsRequireMovement;
        public int darkObjectsChange;
        public int darkObjectsIRModifier;
        public int darkObjectsIRExpIncrease;

        public Single searchAreaMultiplierDarkObjects;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DocPositionSettings
    {
        public int dtype;
        public int height;
        public int width;
        public int bottom;
        public int left;
        public int rgt30;
        public int rgt44;
        public int rgt36;
        public int top30;
        public int top44;
        public int top36;
        public Single angle;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DocProcessingSettings
    {
        /// <summary>
        /// One-byte booleans sit between the ints. After them, ten strings follow as inline
        /// 100-character buffers.
        /// </summary>
        public int puMultiSideProcessing;

        [MarshalAs(UnmanagedType.U1)]
        public bool puDataCapture;

        [MarshalAs(UnmanagedType.U1)]
        public bool puAuthentication;

        [MarshalAs(UnmanagedType.U1)]
        public bool puDataMessagesDCA;

        [MarshalAs(UnmanagedType.U1)]
        public bool puDataMessagesPreDCA;

        [MarshalAs(UnmanagedType.U1)]
        public bool puVisibleImageDisableOverride;

        [MarshalAs(UnmanagedType.U1)]
        public bool puUltravioletImageDisableOverride;

        [MarshalAs(UnmanagedType.U1)]
        public bool puConfirmImageDisableOverride;

        [MarshalAs(UnmanagedType.U1)]
        public bool puSendImagesAccordingToLayoutDB;

        public int puHighLevelLoopTimeout;
        public int puRemoteImageCompressionLevel;
        public int puRemotePhotoCompressionLevel;
        public int puRemoteImageScaleDown;

        /// <summary>
        /// Each of these string fields is a fixed 100-character inline buffer, and longer values
        /// are cut to fit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string puAPIKey;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string puIDVServer;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string puVerificationUri;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string puFaceMatchUri;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string puAppClientId;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string puAppClientSecret;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string puAuthenticationServer;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string puAuthenticationUri;

        public int puDefaultRequestTimeout;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string puPrimaryChannel;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string puSecondaryChannel;

        public int puDebugFileSaves;
    };

    /// <summary>
    /// The numbering starts at 1, so the zeroed mode fields of a default DGCSettings hold no named
    /// mode.
    /// </summary>
    enum EXTERNAL_CERT_MODE
    {
        // This is also the behaviour used when an NCFile is NULL - normal PKD
        ECM_CERT_FILE_STORE = 1,

        // Not currently used externally by TORRADORReader - for host API use
        ECM_CERT_CALLBACK = 2,

        // Not currently used externally by TORRADORReader - for host API use
        ECM_SIGN_REQUEST = 3,

        // This uses the ... chain... from the 3M store file format - this is used with the SCSB dataset.
        // This supposes a 3rd party library has been used to generate proper signature checks for the SCSB dataset 
        ECM_USE_3M_ISS = 4
    };

    /// <summary>
    /// Unlike EventDelegate, aParam comes last here. The order must match the native signature, and
    /// aErrorMsg is marshalled from a native ANSI string by default.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void ErrorDelegate(TORRADORReaderErrorCode aEventType, string aErrorMsg, IntPtr aParam);
        
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void EventDelegate(IntPtr aParam, TORRADORReaderEventCode aEventType);

    /// <summary>
    /// Ten ICAOFIELDS of 20 bytes plus two ints make 208 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ICAOFIELDPOSNS
    {
        public ICAOFIELDS name; 
        public ICAOFIELDS firstname;
        public ICAOFIELDS nationality;
        public ICAOFIELDS docNum;
        public ICAOFIELDS issueCtry;
        public ICAOFIELDS dob; 
        public ICAOFIELDS sex;
        public ICAOFIELDS doe;
        public ICAOFIELDS optional;
        public ICAOFIELDS optionalb;
        public int overallcs;
        public int extendedcs; 
    };

    /// <summary>
    /// Five ints, 20 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ICAOFIELDS
    {
        public int line;
        public int start;
        public int len;
        public int cs;
        public int posnOverallCs;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ImageDebug
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool rte;

        [MarshalAs(UnmanagedType.U1)]
        public bool puSaveImages;

        public int puMaxSaveImageCount;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ImgSettings
    {
        public int maxBlack;
        public int peakstart;
        public int edgetol;
        public int threshhgt;
        public Single tLighter;
        public Single tDarker;
        public Single tNormal;
        public Single tSpanish;

        public int left;
        public int bottom;
        public int twidth;
        public int theight;            
        public int debarrelImages;
        public int rotateCodeline;
        public int useVisibleForBarcode;

        [MarshalAs(UnmanagedType.U1)]
        public bool allowGlareDetection;

        [MarshalAs(UnmanagedType.U1)]
        public bool checkVisibleOcr;

        [MarshalAs(UnmanagedType.U1)]
        public bool alignTopBottom;        
            
        [MarshalAs(UnmanagedType.U1)]
        public bool faceFind;
        public int barcodeThreads;

        [MarshalAs(UnmanagedType.U1)]
        public bool faceFindPassport;

        [MarshalAs(UnmanagedType.U1)]
        public bool useAmbientForBarcodeDarkObjects;

        [MarshalAs(UnmanagedType.U1)]
        public bool enhancedDarkObjectBarcodeDecoding;

        public int scaleDownBarcodeDPI;
        public int enhancedOCR;

        [MarshalAs(UnmanagedType.U1)]
        public bool useBinnedForCapture;
    };

    /// <summary>
    /// LOGMASK_ALL is -1 with every bit set, so it enables all categories, including unlisted bits.
    /// Flags combine by OR: OCR | CAMERA is 5.
    /// </summary>
    [Flags]
    internal enum LOGMASK
    {
        LOGMASK_ALL = -1,
        LOGMASK_OCR = 1,
        LOGMASK_IMAGE = 2,
        LOGMASK_CAMERA = 4,
        LOGMASK_SIGNAL = 8,
        LOGMASK_PLUGINS = 16,
        LOGMASK_MISC = 32,
        LOGMASK_HIGHLEVEL = 64,
        LOGMASK_IDVREMOTE = 128,
        LOGMASK_SERIAL = 256,
        LOGMASK_USB = 512,
        LOGMASK_DOCDETECT = 1024,
        LOGMASK_UHF = 2048,
        LOGMASK_RFID = 4096
    };

    /// <summary>
    /// LED settings are used for the older reader flap LED and USB power to run an LED
    /// Not currently considered to be of useful use
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct LedSettings
    {
        public int puDocumentStatusLedTimeout;

        [MarshalAs(UnmanagedType.U1)]
        public bool puEnableLegacyProgressLed;

        [MarshalAs(UnmanagedType.U1)]
        public bool puEnableLegacyReadyLed;

        public int unused;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct LoggingSettings
    {
        public int logLevel;
        /// <summary>
        /// LOGMASK and TORRADORReaderLoggingStrategy marshal as 4-byte integers.
        /// </summary>
        public LOGMASK logMask;
        public int flushLogFileMaxLines;
        public TORRADORReaderLoggingStrategy loggingStrategy;
        public int maxLogFileSize;
        public int readerLogLevel;
        /// <summary>
        /// UInt32 is 4 bytes, the same size as int but unsigned.
        /// </summary>
        public UInt32 maxLogFiles;

        [MarshalAs(UnmanagedType.U1)]
        public bool monthDayYearOrder;
    };

    /// <summary>
    /// NONE is -1, below FASTEST at 0, and the numbers reach the native side unchanged.
    /// </summary>
    enum TORRADORDemosaicQuality
    {
        NONE = -1,
        FASTEST = 0,
        FAST = 1,
        HIGH = 2,
        HIGHEST = 3,
    };

    /// <summary>
    /// Each light is one bit, so lights combine by OR: LIGHT_WHITE is 7 and LIGHT_IR is 24.
    /// </summary>
    [Flags]
    internal enum TORRADORLight
    {
        LIGHT_NONE = 0,
        LIGHT_RED = 1,
        LIGHT_GREEN = 2,
        LIGHT_BLUE = 4,
        LIGHT_IRFULL = 8,
        LIGHT_IRPART = 16,
        LIGHT_UV = 32,
        LIGHT_COAX_IR = 64,
        LIGHT_COAX_VIS = 128,
        LIGHT_BARCODE = 256,
        LIGHT_WHITE = (LIGHT_RED | LIGHT_GREEN | LIGHT_BLUE),
        LIGHT_IR = (LIGHT_IRFULL | LIGHT_IRPART),
        // The names of the coaxial and UV lights in another SDK version.
        COAX_IR_LIGHT = LIGHT_COAX_IR,
        /// <summary>
        /// The aliases share bits with the LIGHT_ names, so Enum.ToString may show either name for
        /// 32, 64 or 128.
        /// </summary>
        UV_LIGHT = LIGHT_UV,
        COAX_LIGHT = LIGHT_COAX_VIS,

        // These values declare a postgain ambient removal by methods that take more light data by post gain, main lighting is not important
        // This postgain subtraction is the only method whose impact is bounded for every source of light.
        LIGHT_BACKGROUNDSUBTRACT_POSTGAIN = 8192,
        /// <summary>
        /// The background-subtract bits, 8192 and 16384, lie above every light bit and add to them.
        /// LIGHT_WHITE | LIGHT_BACKGROUNDSUBTRACT is 16391.
        /// </summary>
        LIGHT_BACKGROUNDSUBTRACT = 16384
    };

    /// <summary>
    /// Each bank is one bit, and LIGHT_BANK_ALL is 15.
    /// </summary>
    enum TORRADORLightBank
    {
        LIGHT_BANK_LEFT = 1,
        LIGHT_BANK_FRONT = 2,
        LIGHT_BANK_RIGHT = 4,
        LIGHT_BANK_BACK = 8,
        LIGHT_BANK_ALL = (LIGHT_BANK_LEFT | LIGHT_BANK_FRONT | LIGHT_BANK_RIGHT | LIGHT_BANK_BACK)
    };

    /// <summary>
    /// The values are explicit, with a gap between 16 and 20. Plug-ins are identified by these
    /// numbers.
    /// </summary>
    enum TORRADORPluginID
    {
        TORRADOR_PID_1DBarcode_Industrial2Of5 = 1,
        TORRADOR_PID_1DBarcode_Interleaved2Of5 = 2,
        TORRADOR_PID_1DBarcode_IATA2Of5 = 3,			    // This one is currently treated the same as Interleaved2Of5 and may improve in the future
        TORRADOR_PID_1DBarcode_Code3Of9 = 4,			    // code3/9/128 at top of page or bottom 
        TORRADOR_PID_1DBarcode_Code128 = 5,
        TORRADOR_PID_2DBarcode_PDF417 = 6,				// pdf417
        TORRADOR_PID_Cheque_CMC7 = 7,				    // CMC7 bank cheques
        TORRADOR_PID_DrivingLicenceUK = 8,
        TORRADOR_PID_Visa_China = 9,
        TORRADOR_PID_2DBarcode_AztecCode = 10,
        TORRADOR_PID_Visa_US = 11,
        TORRADOR_PID_2DBarcode_QRCode = 12,
        TORRADOR_PID_1DBarcode_Code93 = 13,
        TORRADOR_PID_1DBarcode_Codabar = 14,             
        TORRADOR_PID_OCRToolKit = 15,
        TORRADOR_PID_1DBarcode_UPC_EAN = 16,
        TORRADOR_PID_2DBarcode_DataMatrix = 20,
        TORRADOR_PID_China_Entry_Exit_Stamp = 21,
    };

    /// <summary>
    /// Operations are bits and combine by OR. DEMOSAIC | CROP | ROTATE is 25.
    /// </summary>
    [Flags]
    enum TORRADORPostProcessingOperation
    {
        PP_NONE = 0,
        PP_DEMOSAIC = 1,
        PP_NORMALISE = 2,
        PP_SMALL = 4,
        PP_CROP = 8,
        PP_ROTATE = 16,
        PP_DEBARREL = 32,
        PP_RELOCATEDOCUMENT = 64,
        PP_SHARPEN = 128,
        PP_FULLGREY = 256,
        PP_GAMMA = 512,
        PP_CONTRAST = 1024,
        PP_COLOURHUE = 2048,
        PP_EDGE_ENHANCE = 4096,
        PP_TRUE_COLOUR = 8192,
        PP_SPLIT = 16384,
        PP_ALIGNTOPBOTTOM = 32768
    };

    enum TORRADORReaderAmbientRemovalMethod
    {
        MRAS_NO_AMBIENT_REMOVAL = 0,
        MRAS_BASIC_AMBIENT_REMOVAL = 1,
        MRAS_POSTGAIN_AMBIENT_REMOVAL = 2,
        MRAS_HARDWARE_AMBIENT_REMOVAL = 3,
        MRAS_HARDWARE_AMBIENT_REMOVAL_MEDIUM = 4,
        MRAS_HARDWARE_AMBIENT_REMOVAL_EXTREME = 5,
        MRAS_LOCATE_AMBIENT_REMOVAL = 6
    };
    
    /// <summary>
    /// Three ints, 12 bytes, with Day first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TORRADORReaderDate
    {
        public int Day;
        public int Month;
        public int Year;
    };

    /// <summary>
    /// DataDelegate receives one of these as aDataType. DF_NumOfDataFormat is 23, one past
    /// DF_STRUCT_UHF_TAG_MEMORY_DATA.
    /// </summary>
    enum TORRADORReaderDataFormat
    {
        DF_STRING = 0,
        DF_STRING_ASCII = 1,
        DF_STRING_UNICODE = 2,
        DF_IMAGE = 3,
        DF_IMAGE_JPEG = 4,
        DF_BINARYDATA = 5,
        DF_INT = 6,
        DF_BYTE = 7,
        DF_BYTE_ARRAY = 8,
        DF_BOOLEAN = 9,
        DF_FLOAT = 10,
        DF_STRUCT = 11,
        DF_ECI_DATA = 12,
        DF_STRUCT_DATE = 13,
        DF_STRUCT_BARCODE_INFORMATION = 14,
        DF_STRUCT_AAMVA = 15,
        DF_STRUCT_CODELINEDATA = 16,
        DF_STRUCT_RF = 17,
        DF_STRUCT_MSR_DATA = 18,
        DF_STRUCT_FINGERPRINT = 19,
        DF_STRUCT_QA_COMPARE_MEASUREMENTS = 20,
        DF_STRUCT_UHF_TAG_ID_DATA = 21,
        DF_STRUCT_UHF_TAG_MEMORY_DATA = 22,
        DF_NumOfDataFormat
    };
}
