/*
 * Mirrors, field for field, the native reader's records that cross the interop boundary, such as
 * detection events, the full settings block, RF chip results, verifier results, UHF tag data and
 * certificate data. Every struct uses sequential layout with one-byte packing, so field order and
 * width must match the native declarations exactly or every later field shifts. Fixed-size arrays
 * and strings are marshalled inline with constant lengths, and the offset_uint and offset_ushort
 * aliases pin counters to 32 and 16 bits. Nested settings structs are embedded by value, so a
 * change to any of them changes these layouts too.
 */
using System;
using System.Runtime.InteropServices;
using TORRADOR.Readers.Modules;

namespace TORRADOR.Readers.Interop
{
    using MemoryBank = TORRADOR.Readers.Modules.UHF.MemoryBank;
    using offset_uint = System.UInt32;
    using offset_ushort = System.UInt16;
    using SwipeSettings = TORRADOR.Readers.Modules.Swipe.SwipeSettings;
    using TriState = TORRADOR.Readers.Modules.RF.TriState;
    using ValidationCode = TORRADOR.Readers.Modules.RF.ValidationCode;

    //===============================================================================

    /// <summary>
    /// Document detection context returned from the detection callback
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ReaderDocumentDetection
    {
        public FullPage.ReaderDocumentDetectionState state;
        /// <summary>
        /// A raw pointer with no length of its own; imageLength is its only bound, so any copy out
        /// of it must be limited by that value.
        /// </summary>
        public IntPtr image;
        public int imageLength;
    }

    /// <summary>
    /// Embeds each settings group by value in this exact order, followed by eight directory
    /// pointers; reordering or resizing any group moves the offset of every field after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ReaderSettings
    {
        public FullPage.CameraSettings          puCameraSettings;
        public FullPage.DocDetectSettings       puDocDetectSettings;
        public FullPage.DocPositionSettings     puDocumentPositionSettings;
        public FullPage.DocPositionSettings     puDocumentPositionSettingsSide2;
        public FullPage.ImgSettings             puImageSettings;
        public FullPage.PhotoSettings           puPhotoSettings;
        public FullPage.OCRSettings             puOcrSettings;
        public FullPage.OCRUserSettings         puOcrUserSettings;
        public FullPage.DirtDetectSet           puDirtDetectSettings;
        public FullPage.SoundSettings           puSoundSettings;
        public FullPage.LedSettings             puLedSettings;
        public FullPage.RFIDSettings            puRFIDSettings;
        public FullPage.ImageDebug              puImgDebug;
        public FullPage.DataSendSet             puDataToSend;
        public FullPage.LoggingSettings         puLoggingSettings;
        public SwipeSettings                    puSwipeSettings;
        public FullPage.UHFSettings             puUHFSettings;
        public FullPage.DocProcessingSettings   puDocProcessingSettings;
        public FullPage.ParserSettings          puParserSettings;

        /// <summary>
        /// The directory paths are raw pointers rather than strings, so the marshaler does no
        /// conversion and whoever fills them allocates and frees the text.
        /// </summary>
        public IntPtr puReaderDir;
        public IntPtr puExeDir;
        public IntPtr puBinDir;
        public IntPtr puCfgDir;
        public IntPtr puPluginDir;
        public IntPtr puDataDir;
        public IntPtr puLogDir;
        public IntPtr puLayoutDatabaseDir;
    };

    //===============================================================================

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct Region
    {
        /// <summary>
        /// The corners run top-left, top-right, bottom-right, bottom-left, so consecutive pairs
        /// trace the outline clockwise; the eight independent coordinates describe a general
        /// quadrilateral.
        /// </summary>
        public int puTopLeft_X;
        public int puTopLeft_Y;
        public int puTopRight_X;
        public int puTopRight_Y;
        public int puBottomRight_X;
        public int puBottomRight_Y;
        public int puBottomLeft_X;
        public int puBottomLeft_Y;
    };


    //===============================================================================

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ResultRF
    {
        /// <summary>
        /// Marshalled as an inline block of exactly 16 TriState values; when the struct is sent to
        /// native code, the managed array must hold 16 entries.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public TriState[] puDataGroupList;

        public TriState puDataGroup_SOD;
        public TriState puDataGroup_EFCOM;
        public TriState puDataGroup_EFCardAccess;

        /// <summary>
        /// Another fixed 16-entry inline block that follows the three single TriState fields, so
        /// its offset depends on TriState's underlying size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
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

        /// <summary>
        /// ByValTStr reserves 16 characters including the terminator, so at most 15 characters of
        /// the chip ID survive. With the default ANSI character set, each character takes one byte.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string puChipID;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string puAirBaud;
    };

    //===============================================================================

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TextDataExtracted
    {
        /// <summary>
        /// There are always 20 inline entries, whatever fieldListCount holds, so iteration should
        /// stop at the smaller of the two.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public ExtractedFieldEntry[] fieldList;

        public int fieldListCount;
    };

    //===============================================================================

    /// <summary>
    /// Verifier result(s) returned from the verifier/MRZ callback
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct VerifierResult
    { 
        /// <summary>
        /// Each 120-character field keeps at most 119 characters plus the terminator; longer text
        /// is cut off.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puSpecificVariantName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puVerifierName;
        public float puMininumConfidence;
        public float puCalculatedConfidence;
        public uint puWeight;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puVerifierType;
    }

    //===============================================================================

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct UHFTagIDData
    {
        // Raw Data Buffer
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] puRawDataBuffer;
        /// <summary>
        /// A 32-bit size placed right after the 8-byte buffer. With one-byte packing, it starts at
        /// offset 8 with no padding.
        /// </summary>
        public offset_uint puRawDataBufferSize;

        // The tag's IC Manufacturer ID
        public offset_ushort puManufacturerID;   
        // The tag's IC Serial Number  
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] puSerialNumber;     
        // The tag's Mask Designer ID  
        public offset_ushort puMaskDesignerID;   
        // The tag's Model Number  
        public offset_ushort puModelNumber; 
    }

    //===============================================================================

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct UHFTagMemoryData
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public byte[] puUID;

        /// <summary>
        /// The 32-bit length for the 100-byte puUID block; with no padding, it sits at offset 100.
        /// </summary>
        public offset_uint puUIDLen;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public byte[] puDataBuffer;

        /// <summary>
        /// Sits at offset 204: 100 bytes of UID, then 4 bytes of length, then 100 bytes of data.
        /// </summary>
        public offset_uint puDataBufferLen;
        public MemoryBank puMemoryBank;
        /// <summary>
        /// Follows the MemoryBank enum, so its position depends on that enum's underlying size.
        /// </summary>
        public offset_uint puBankOffset;
    }


    //===============================================================================


    /// A warning callback function is called when a warning has occured 
    /// which is typically the result of some recovery attempt made by the reader.
    /// The developer can choose to use this if the reader is to be kept alive for future or
    /// to terminate the reader and restart to clean up any bad state.
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void WarningDelegate(WarningCode aErrorCode, [MarshalAs(UnmanagedType.LPStr)] string aWarningMsg);


    //===============================================================================

    /// <summary>
    /// eDV_DigitalGreenCertificateData info - managed by the reader and returned as 
    /// a C# implementation in TORRADOR.Readers.VerifierResults.VerifierResult.SpecificVariant.Basic.DigitalGreenCertificateData
    /// Flags are used instead of ValidationCode in the reader itself
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct eDV_DigitalGreenCertificateData
    {

        //Certificate Information
        public eDV_HealthCertificateClaim CertificateClaim;

        /// <summary>
        /// The three group records are embedded by value after CertificateClaim; each one's size
        /// shifts the offsets of Version and the name strings.
        /// </summary>
        public eDV_DGCVaccinationGroup VaccinationGroup;
        public eDV_DGCTestGroup TestGroup;
        public eDV_DGCRecoveryGroup RecoveryGroup;

        /// <summary>
        /// Version keeps at most 9 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string Version;
        /// <summary>
        /// Each name field reserves 400 characters, so up to 399 characters survive marshalling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 400)]
        public string Surnames;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 400)]
        public string StandardizedSurnames;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 400)]
        public string Fornames;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 400)]
        public string StandardizedFornames;
        /// <summary>
        /// DateOfBirth keeps at most 14 characters, in whatever text form the native side writes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string DateOfBirth;
    }

    //===============================================================================
}
