/*
 * Declares the Cdecl callback signatures and the byte-packed structs used to exchange data with a
 * native reader library. Most result structs begin with a BaseProcessResult and then carry
 * DCADataObject descriptors, which pair a native pointer with a size and a DataFormat rather than
 * holding the payload inline. Names and text are held either as fixed-length inline buffers or as
 * pointers, depending on the field. Because almost every struct is sequential with Pack = 1, each
 * field sits directly after the previous one with no padding. Reordering a field or changing its
 * type or SizeConst moves every later field and breaks the match with the native layout.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

using TORRADOR.Readers.FullPage;


namespace TORRADOR.Readers.Interop
{
    #region Delegates
    /// <summary>
    /// The buffer length is passed by reference, so the callback can write a length back to native
    /// code. The bool return is marshaled as one byte. A delegate handed to native code as a
    /// function pointer must stay referenced for as long as native code may call it, or the garbage
    /// collector can collect it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal delegate bool CertificateDelegate(IntPtr aParam, IntPtr aCertIdentifier, Int32 aCertIdentifierLen, Modules.RF.CertType aCertType, IntPtr aCertBuffer, ref Int32 aCertBufferLen);

    /// <summary>
    /// This callback has no context parameter, unlike the others. The error message arrives as an
    /// ANSI C string, and the marshaler copies it into a managed string.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void ErrorDelegate(ErrorCode aErrorCode, [MarshalAs(UnmanagedType.LPStr)] string aErrorMsg);
    /// <summary>
    /// Callback for data read from the Data File Process Engine.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void DataDelegate(IntPtr aParam, DataType aDataType, Int32 aDataLen, IntPtr aDataPtr);
    /// <summary>
    /// Callback for Events that occur in the reader.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void EventDelegate(IntPtr aParam, EventCode aEventType);
    /// <summary>
    /// The two image snippets are each passed as a native pointer with an explicit byte length, and
    /// each has its own ANSI threshold string. The pointers are only meaningful during the call.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void AuthenticationImageDelegate(IntPtr aParam, FullPage.Authentication.DataType aDataType, IntPtr aSnippet1, UInt32 aSnippet1Length, [MarshalAs(UnmanagedType.LPStr)] string aThresh1, 
                                                                                                                   IntPtr aSnippet2, UInt32 aSnippet2Length, [MarshalAs(UnmanagedType.LPStr)] string aThresh2);
    /// <summary>
    /// AuthRect and AuthLightSource are passed by value, so their managed layouts must match what
    /// native code pushes for each argument.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void AuthenticationImageDelegateEx(IntPtr aParam, IntPtr aImage, uint aImageLength, [MarshalAs(UnmanagedType.LPStr)] string aProcessName, [MarshalAs(UnmanagedType.LPStr)] string aItemName,
                                                                                                           FullPage.Authentication.AuthRect aImageRect, FullPage.Authentication.AuthLightSource aLightSource);
    /// <summary>
    /// The result text is an ANSI string that the marshaler copies. The enum gives the kind of
    /// result it describes.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void AuthenticationResultDelegate(IntPtr aParam, FullPage.Authentication.Result aResultType, [MarshalAs(UnmanagedType.LPStr)] string aResult);
    /// <summary>
    /// Callback to validate the structure of the output of the Mrz Correction Screen
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal delegate bool MrzCorrectionDelegate(IntPtr aParam,
                                                 IntPtr aMrzLine1, IntPtr aMrzLine2, IntPtr aMrzLine3, Int32 aLineCount);

    #endregion

    #region Structs
    /// <summary>
    /// Parsed and Header are embedded inline, so their sizes determine where DataItemCount starts.
    /// DataItems points to DataItemCount native items that must be read from unmanaged memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct AAMVAData
    {
        public AAMVAParsedData Parsed;
        public AAMVAHeader Header;
        public Int32 DataItemCount;
        public IntPtr DataItems;
    };
    /// <summary>
    /// puFeatureName is an inline fixed buffer of 120 characters including the terminator, so at
    /// most 119 characters survive marshaling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct BarcodeInformation
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puFeatureName;

        public PluginID puFeatureTypeID;
        public BarcodeMagContentType puContentType;
    }
    /// <summary>
    /// This struct is embedded first in every ProcessResult struct here, so changing its size
    /// shifts every result field after it. The two bools are one byte each, which the I1 attributes
    /// enforce.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct BaseProcessResult
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puProcessName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puProcessTypeStr;
        public ProcessType puProcessType;
        public ProcessCategory puProcessCategory;
        public Int32 puWeighting;
        public float puConfidence;
        public float puConfidenceSuccessThreshold;
        public double puXOffset;
        public double puYOffset;
        [MarshalAs(UnmanagedType.I1)]
        public bool puResult;
        [MarshalAs(UnmanagedType.I1)]
        public bool puMandatoryFailFromProcess;
    };
    /// <summary>
    /// puScanDirectory is an inline buffer of 3000 characters, which makes this struct large. Two
    /// different confidence values are kept side by side.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CompletionResult
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puSpecificNameFlipSide;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puVariantNameFlipSide;
        public float puMininumAuthConfidence;
        public float puAuthConfidence;
        public Int32 puTimeTakenToProcessDocument;
        public Int32 puTotalTimeTaken;
        public Int32 puPassedAuthenticationCount;
        public Int32 puFailedAuthenticationCount;
        public Int32 puScanNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3000)]
        public string puScanDirectory;
        public Modules.RF.TriState puAuthenticationResult;
        [MarshalAs(UnmanagedType.I1)]
        public bool puFlipSideScanAvailable;
        [MarshalAs(UnmanagedType.I1)]
        public bool puFlipSideIdentified;
        [MarshalAs(UnmanagedType.I1)]
        public bool puMandatoryFailFromProcess;
    };
    /// <summary>
    /// puData is a native pointer with puDataSize giving its length, and puType tells the reader
    /// how to interpret those bytes. LocateInfo is embedded inline, adding six uints before the
    /// pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DCADataObject
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puItemName;
        public LocateInfo puLocateInfo;
        public IntPtr puData;
        public Int32 puDataSize;
        public DataFormat puType;
    };
    /// <summary>
    /// The image bytes are not inline. puDataBuffer points to native memory and puDataBufferSize
    /// gives its length, while the pixel counts describe the image dimensions.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DG3FingerImage
    {
        public Int32 puDataAndHeaderLength;
        public FIR_FINGER_POSITION puFingerPosition;
        public byte puNumberOfViews;
        public byte puViewNumber;
        public byte puImageQuality;
        public byte puImpressionType;
        public Int32 puHorizNumPixels;
        public Int32 puVertNumPixels;
        public IntPtr puDataBuffer;
        public Int32 puDataBufferSize;
    };
    /// <summary>
    /// The FIR identifier fields are fixed byte arrays of 4 or 2 elements, so any array assigned to
    /// them must match those counts for marshaling to native.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DG3FingerprintData
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] puFIRFormatID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] puFIRVersion;
        public Int32 puFIRRecordLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] puFIRCBEFFProductID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] puFIRScannerID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] puFIRImgAcquisitionLevel;
        public Int32 puFIRNumFingers;
        public Int32 puFIRScaleUnits;
        public Int32 puFIRScanResHoriz;
        public Int32 puFIRScanResVert;
        public Int32 puFIRImageResHoriz;
        public Int32 puFIRImageResVert;
        public Int32 puPixelDepth;
        public FIR_IMG_COMPRESSION puFIRImgCompresion;
    };
    /// <summary>
    /// letters is an inline buffer of 200 elements declared with an I2 subtype.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ExtractedFieldEntry
    {
        public FieldDataType fieldType;
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.I2, SizeConst = 200)]
        public byte[] letters;
    }

    /// <summary>
    /// Each name field is an inline 120-character buffer. puDisplayNameRegional is a 480-element
    /// inline array declared with an I2 subtype, separate from the ANSI string fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct IdentifyResult
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puGroupName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puSpecificName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puVariantName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 480, ArraySubType = UnmanagedType.I2)]
        public byte[] puDisplayNameRegional;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string puRiskAlert;
        public float puSpecificMininumIdConfidence;
        public float puSpecificIdConfidence;
        public float puVariantMininumIdConfidence;
        public float puVariantIdConfidence;
        public Int32 puTimeTakenToIdentify;
        public Int32 puVerifierCount;
        public Int32 puScanNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3000)]
        public string puScanDirectory;
        [MarshalAs(UnmanagedType.I1)]
        public bool puPortraitOrientation;
        [MarshalAs(UnmanagedType.I1)]
        public bool puFlipSideAvailable;
        [MarshalAs(UnmanagedType.I1)]
        public bool puBackSideFlag;
    };
    /// <summary>
    /// This struct is read as one fixed block. DataFields always holds 20 inline slots, and
    /// DataFieldCount is a separate value alongside them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct LiteDataCapture
    {
        //General Info
        public float IdentificationConfidence;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 200)]
        public string DocumentName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 200)]
        public string DocumentType;

        [MarshalAs(UnmanagedType.I1)]
        public bool FoundToBeRotated180;

        [MarshalAs(UnmanagedType.I1)]
        public bool FoundtoBePortrait;

        [MarshalAs(UnmanagedType.I1)]
        public bool FoundtoBeBackSide;

        //Data Fields
        public Int32 DataFieldCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public LiteDataField[] DataFields;

        // Photo
        [MarshalAs(UnmanagedType.I1)]
        public bool PhotoAvailable;
        public Int32 PhotoLocationLeft;
        public Int32 PhotoLocationRight;
        public Int32 PhotoLocationTop;
        public Int32 PhotoLocationBottom;
    }

    /// <summary>
    /// FieldName holds at most 49 characters plus the terminator. FieldValue is a 400-element
    /// inline array with an I2 subtype.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct LiteDataField
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string FieldName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 400, ArraySubType = UnmanagedType.I2)]
        public byte[] FieldValue;
    }

    /// <summary>
    /// These six uints, 24 bytes in total, make up the location block embedded in every
    /// DCADataObject.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct LocateInfo
    {
        public uint puLeft;
        public uint puTop;
        public uint puWidth;
        public uint puHeight;
        public uint puRotation;
        public uint puLightSource;
    };
    
    /// <summary>
    /// Unlike the inline name buffers elsewhere, puFeatureName and puFieldName are native pointers,
    /// so they must be read from unmanaged memory while that memory is valid. puFeatureRegion
    /// embeds the four Point corners of FullPage.Region inline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct PluginData
    {
        public PluginID puFeatureTypeID;
        public FullPage.Region puFeatureRegion;
        public Int32 puFeatureNum;
        public Int32 puTotalFeatures;
        public Int32 puPartNum;
        public Int32 puTotalParts;
        public DataFormat puDataFormat;
        public IntPtr puData;
        public Int32 puDataLen;
        public Int32 puECINumber;
        public IntPtr puFeatureName;
        public IntPtr puFieldName;
        public RT_ORIENTATION puOrientation;
    }
    
    
    /// <summary>
    /// Four DCADataObject descriptors follow the base result, each pointing at its own native
    /// buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ProcessResultBarcode
    {
        public BaseProcessResult puBaseResults;
        public DCADataObject puBarcodeData;
        public DCADataObject puBarcodeInformation;
        public DCADataObject puBarcodeImage;
        public DCADataObject puBarcodeContent;
    };
    /// <summary>
    /// puItemList always has 30 inline DCADataObject slots regardless of puItemCount.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ProcessResultGeneral
    {
        public BaseProcessResult puBaseResults;
        public Int32 puItemCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public DCADataObject[] puItemList;
    }
    /// <summary>
    /// This struct has no StructLayout attribute, so the C# default sequential layout with default
    /// packing applies rather than Pack = 1. Its field order still determines the marshaled layout.
    /// </summary>
    internal struct ProcessResultIcaoMrz
    {
        public BaseProcessResult puBaseResults;
        public DCADataObject puCodeLine;
        public DCADataObject puCodeLineData;
    }
    /// <summary>
    /// Like ProcessResultIcaoMrz, this struct relies on default sequential layout and packing
    /// instead of an explicit Pack = 1.
    /// </summary>
    internal struct ProcessResultIcaoMrzQA
    {
        public BaseProcessResult puBaseResults;
        public DCADataObject puQaCompareMeasurements;
        public DCADataObject puQaZoneImage;
    }
    /// <summary>
    /// puSImageType is an enum field placed between the base result and the three descriptors, so
    /// its size affects their offsets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ProcessResultImageCompare
    {
        public BaseProcessResult puBaseResults;
        public SubImageType puSImageType;
        public DCADataObject puMatchImage;
        public DCADataObject puReferenceImage;
        public DCADataObject puReferenceText;
    };
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ProcessResultImageZone
    {
        public BaseProcessResult puBaseResults;
        public DCADataObject puImage;
    };
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ProcessResultMagData
    {
        public BaseProcessResult puBaseResults;
        public DCADataObject puMagData;
        public DCADataObject puMagContent;
    }
    /// <summary>
    /// puDataGroups always has 16 inline descriptor slots, and puDataGroupsCount is held
    /// separately.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ProcessResultRF
    {
        public BaseProcessResult puBaseResults;
        public DCADataObject puRFResults;
        public DCADataObject puCodeLineData;
        public DCADataObject puPhotoData;
        public DCADataObject puFingerPrintData;
        public Int32 puDataGroupsCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public DCADataObject[] puDataGroups;
    };
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ProcessResultTextCompare
    {
        public BaseProcessResult puBaseResults;
        public DCADataObject puTextCompareSideA;
        public DCADataObject puTextCompareSideB;
    };
    /// <summary>
    /// puTextFieldList always has 30 inline descriptors after the count and the two text-zone
    /// descriptors.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ProcessResultTextZone
    {
        public BaseProcessResult puBaseResults;
        public DCADataObject puTextZoneText;
        public DCADataObject puTextZoneImage;
        public Int32 puTextFieldCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public DCADataObject[] puTextFieldList;
    };
    #endregion
}
