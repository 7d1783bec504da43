/*
 * Imports native COM types into .NET so managed code can drive them. Interfaces hold InternalCall
 * methods that the runtime forwards to the native object, and creatable classes activate that
 * object by their Guid when constructed with new. Delegates match the manager's event interface,
 * and integer enums are passed across the boundary. A workflow object yields a root job through
 * getRootJob, and jobs grow a tree through addSubJob with a tJobType. The manager takes a workflow
 * through performWorkflow and reports back through JobDone and Error events. No managed state is
 * kept and every call goes straight to the native object, so failing HRESULTs surface as
 * exceptions.
 */
namespace FenlaRen
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// An IUnknown-based interface, so the runtime binds each method to a vtable slot by its
    /// position in this declaration. Reordering, inserting or removing a method shifts every later
    /// call onto the wrong native function. The Guid is the interface ID used in QueryInterface and
    /// must stay unchanged.
    /// </summary>
    [ComImport, Guid("60D735C1-B2B5-480B-8A38-811B36CAA751"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWorkflow
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void loadFromFile([In, MarshalAs(UnmanagedType.BStr)] string szFileName);
        /// <summary>
        /// Passes the address of pData rather than a copy, so a whole buffer is handed over as ref
        /// buffer[0] with its byte count in size.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void loadFromMemory([In] ref byte pData, [In] uint size);
        /// <summary>
        /// Takes glare reduction as a plain bool, while createWorkflow takes the three-valued
        /// tGlareReductionMode, whose GR_OPTIONAL (2) has no bool equivalent.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void loadICAODefault([In] bool GlareReduction);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        job getRootJob();
        /// <summary>
        /// RFIDRead and RFIDCheck are unsigned 32-bit and Barcode is unsigned 16-bit. The two enums
        /// cross as their int values, so an integer cast to them outside the named members reaches
        /// the native side unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void createWorkflow([In] bool MRZ, [In] uint RFIDRead, [In] uint RFIDCheck, [In] ushort Barcode, [In] tGlareReductionMode GlareReduction, [In] tExtendedLengthMode ExtendedLength);
    }

    /// <summary>
    /// The same slot-by-position rule as IWorkflow applies. Object results come back as COM
    /// interface pointers wrapped by the runtime, so getDevice, getMRZReader and getBarcodeReader
    /// hand back proxies to native objects, not managed copies.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("AE92151F-6B79-440A-8F9A-9D9AE0FE01D5"), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    public interface IWorkflowManager
    {
        /// <summary>
        /// Returns a SAFEARRAY marshaled as System.Array, whose element type this declaration does
        /// not fix, so callers cast the elements themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        Array getAvailableDeviceIDs();
        /// <summary>
        /// All four arguments cross as BSTRs, and a null string arrives on the native side as a
        /// null BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void init([In, MarshalAs(UnmanagedType.BStr)] string deviceID, [In, MarshalAs(UnmanagedType.BStr)] string PACertificateProvider, [In, MarshalAs(UnmanagedType.BStr)] string KeyManager, [In, MarshalAs(UnmanagedType.BStr)] string TACertificateProvider);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void unInit();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        IDevice getDevice();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        IMRZReader getMRZReader();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        IBarcodeReader getBarcodeReader();
        /// <summary>
        /// Takes the workflow through its Workflow interface, so a WorkflowClass instance can be
        /// passed directly because that class implements Workflow.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void performWorkflow([In, MarshalAs(UnmanagedType.Interface)] Workflow pWorkflow);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        DocumentData getDocumentData();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void abortCurrentAction();
    }

    /// <summary>
    /// Values mirror native result codes. Only RFID_CHECK_OK is positive (1), RFID_CHECK_FAILED is
    /// 0, and every other outcome is negative, down to -99. default(RFID_CHECK_RESULT) is therefore
    /// RFID_CHECK_FAILED, not an unset marker.
    /// </summary>
    public enum RFID_CHECK_RESULT
    {
        RFID_CHECK_OK = 1,
        RFID_CHECK_EXPIRED = -2,
        RFID_CHECK_FAILED = 0,
        RFID_CHECK_NO_PERMISSION = -8,
        RFID_CHECK_NOT_EFFECTIVE = -5,
        RFID_CHECK_NOT_PERFORMED = -6,
        RFID_CHECK_NOT_POSSIBLE = -7,
        RFID_CHECK_READ_ERROR = -1,
        RFID_CHECK_REVOKED = -3,
        RFID_CHECK_UNKNOWN_ERROR = -99
    }

    /// <summary>
    /// ClassInterface(None) generates no class interface, so callers reach the object through
    /// IWorkflow or Workflow. new WorkflowClass() creates the native object registered under this
    /// Guid and throws a COMException when no such class is registered. The virtual extern members
    /// have no managed body and are routed to the native object, so their signatures must match
    /// IWorkflow exactly.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("ACEBFBC2-F945-4BAA-B38E-AC625B64BB59"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class WorkflowClass : IWorkflow, Workflow
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void loadFromFile([In, MarshalAs(UnmanagedType.BStr)] string szFileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void loadFromMemory([In] ref byte pData, [In] uint size);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void loadICAODefault([In] bool GlareReduction);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern job getRootJob();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void createWorkflow([In] bool MRZ, [In] uint RFIDRead, [In] uint RFIDCheck, [In] ushort Barcode, [In] tGlareReductionMode GlareReduction, [In] tExtendedLengthMode ExtendedLength);
    }

    /// <summary>
    /// ComSourceInterfaces names the outgoing event interface in a double-NUL-terminated list. This
    /// lets the runtime implement _IWorkflowManagerEvents_Event by connecting managed handlers to
    /// the native object's connection points.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("FenlaRen._IWorkflowManagerEvents\0\0"), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("F131999C-A278-4A8D-8E51-F6C960FC8C1A")]
    public class WorkflowManagerClass : IWorkflowManager, WorkflowManager, _IWorkflowManagerEvents_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern Array getAvailableDeviceIDs();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void init([In, MarshalAs(UnmanagedType.BStr)] string deviceID, [In, MarshalAs(UnmanagedType.BStr)] string PACertificateProvider, [In, MarshalAs(UnmanagedType.BStr)] string KeyManager, [In, MarshalAs(UnmanagedType.BStr)] string TACertificateProvider);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void unInit();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IDevice getDevice();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IMRZReader getMRZReader();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IBarcodeReader getBarcodeReader();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void performWorkflow([In, MarshalAs(UnmanagedType.Interface)] Workflow pWorkflow);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DocumentData getDocumentData();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void abortCurrentAction();
    }

    /// <summary>
    /// The source interface the native manager calls back on. Its slot order must match the native
    /// side like any IUnknown-based interface, and the two delegates below repeat its parameter
    /// lists and marshaling.
    /// </summary>
    [ComImport, Guid("038F2C34-81FF-45FE-916F-D7A230E87545"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface _IWorkflowManagerEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void JobDone([In, MarshalAs(UnmanagedType.BStr)] string job);
        /// <summary>
        /// errorCode is marshaled as an HRESULT. pContinue is in/out, so whatever value a handler
        /// leaves in it is copied back to the native caller after the handler returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Error([In, MarshalAs(UnmanagedType.Error)] int errorCode, [Out, In] ref bool pContinue);
    }

    /// <summary>
    /// ComVisible(false) keeps the delegate itself out of COM. Only its signature matters, and it
    /// matches Error so a handler can be attached to the manager's event.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IWorkflowManagerEvents_ErrorEventHandler([In, MarshalAs(UnmanagedType.Error)] int errorCode, [Out, In] ref bool pContinue);

    [ComVisible(false)]
    public delegate void _IWorkflowManagerEvents_JobDoneEventHandler([In, MarshalAs(UnmanagedType.BStr)] string job);

    /// <summary>
    /// Job objects form a tree. addSubJob takes a tJobType and returns a job, while insertSubJob,
    /// removeSubJobAt, getSubJobCount and getSubJobAt address children by unsigned position.
    /// Properties are set, read and deleted by string name, with both name and value crossing as
    /// BSTRs.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("BD5BA29D-4D67-4C0F-85ED-C018894E306B")]
    public class jobClass : IJob, job
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void setPropertyString([In, MarshalAs(UnmanagedType.BStr)] string szPropertyName, [In, MarshalAs(UnmanagedType.BStr)] string szStringValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string getPropertyString([In, MarshalAs(UnmanagedType.BStr)] string szPropertyName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void deleteProperty([In, MarshalAs(UnmanagedType.BStr)] string szPropertyName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern job addSubJob([In] tJobType JobType);
        /// <summary>
        /// position is unsigned, so getSubJobCount() - 1 on a job with no children wraps in the
        /// default unchecked context: 0u - 1 gives 4294967295, not -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void insertSubJob([In] uint position, [In, MarshalAs(UnmanagedType.Interface)] job pJob);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void removeSubJobAt([In] uint position);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern uint getSubJobCount();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern job getSubJobAt([In] uint position);
    }

    /// <summary>
    /// Only the explicit values matter, not declaration order. Members here and in the enums below
    /// are listed alphabetically while their values follow another order, e.g. BCT_CODE39 is 0 and
    /// BCT_25INTERLEAVED is 3.
    /// </summary>
    public enum tBarcodeType
    {
        BCT_25INTERLEAVED = 3,
        BCT_CODE128 = 1,
        BCT_CODE39 = 0,
        BCT_EAN13 = 2,
        BCT_PDF417 = 4
    }

    public enum tCBEFFFormat
    {
        CBEFF_FAC = 1,
        CBEFF_FIR = 2,
        CBEFF_IIR = 3,
        CBEFF_Unknown = 0
    }

    public enum tColorType
    {
        CT_BGR_24 = 1,
        CT_BGRX_32 = 2,
        CT_Grayscale_08 = 0
    }

    /// <summary>
    /// Each DG_n member equals n, from 1 to 19, and there is no zero member, so default(tDatagroup)
    /// is not a named data group. The hex literals are the same numbers, e.g. 0x13 is 19 for DG_19.
    /// </summary>
    public enum tDatagroup
    {
        DG_1 = 1,
        DG_10 = 10,
        DG_11 = 11,
        DG_12 = 12,
        DG_13 = 13,
        DG_14 = 14,
        DG_15 = 15,
        DG_16 = 0x10,
        DG_17 = 0x11,
        DG_18 = 0x12,
        DG_19 = 0x13,
        DG_2 = 2,
        DG_3 = 3,
        DG_4 = 4,
        DG_5 = 5,
        DG_6 = 6,
        DG_7 = 7,
        DG_8 = 8,
        DG_9 = 9
    }

    /// <summary>
    /// This enum and tDocumentOnReaderState below share one layout: -1 is error, 0 is no document
    /// and 1 is detected.
    /// </summary>
    public enum tDocumentOnDeviceState
    {
        DOD_DETECTED_BRIGHTNESS = 1,
        DOD_ERROR = -1,
        DOD_NODOCUMENT = 0
    }

    public enum tDocumentOnReaderState
    {
        DOR_DETECTED = 1,
        DOR_ERROR = -1,
        DOR_NODOCUMENT = 0
    }

    public enum tExtendedLengthMode
    {
        EL_ALWAYS = 1,
        EL_CHECK = 2,
        EL_NEVER = 0
    }

    public enum tFeatureDataFormat
    {
        FDF_Compressed_JPEG = 4,
        FDF_Compressed_J2K = 5,
        FDF_Compressed_WSQ = 3,
        FDF_MONO_RAW = 7,
        FDF_PNG = 6,
        FDF_RGB_RAW = 8,
        FDF_Uncompressed_BitPacked = 2,
        FDF_Uncompressed_NoBitPacking = 1,
        FDF_Unknown = 0
    }

    /// <summary>
    /// Values run without gaps from 0 to 21. 3 to 7 cover right-hand fingers, 8 to 12 left-hand
    /// fingers, 13 to 17 facial types and 18 to 21 eye types. The hex entries are plain numbers,
    /// e.g. FT_Eye_Left is 0x15, which is 21.
    /// </summary>
    public enum tFeatureType
    {
        FT_Eye_Left = 0x15,
        FT_Eye_Right = 20,
        FT_Eye_Undef = 0x13,
        FT_Eye_Unknown = 0x12,
        FT_Facial_Basic = 14,
        FT_Facial_FullFrontal = 15,
        FT_Facial_Other = 0x11,
        FT_Facial_TokenFrontal = 0x10,
        FT_Facial_Unknown = 13,
        FT_Finger_Unknown = 2,
        FT_IndexFinger_Left = 9,
        FT_IndexFinger_Right = 4,
        FT_LittleFinger_Left = 12,
        FT_LittleFinger_Right = 7,
        FT_MiddleFinger_Left = 10,
        FT_MiddleFinger_Right = 5,
        FT_Other = 1,
        FT_RingFinger_Left = 11,
        FT_RingFinger_Right = 6,
        FT_Thumb_Left = 8,
        FT_Thumb_Right = 3,
        FT_Unknown = 0
    }

    public enum tFileSelectMode
    {
        FS_Always = 1,
        FS_Auto = 2,
        FS_Auto_Reset = 3,
        FS_Never = 0
    }

    public enum tGlareReductionMode
    {
        GR_ALWAYS = 1,
        GR_NONE = 0,
        GR_OPTIONAL = 2
    }

    /// <summary>
    /// These values are not interchangeable with tImageManagerFeature. IR, VISIBLE, UV and COAXIAL
    /// share 0 to 3 in both, but OVD is 4 here and 5 there, and VISIBLE_CAM2 is 5 here and 4 there,
    /// so casting one enum to the other swaps those two.
    /// </summary>
    public enum tImageBaseType
    {
        IBT_COAXIAL = 3,
        IBT_IR = 0,
        IBT_OVD = 4,
        IBT_UV = 2,
        IBT_VISIBLE = 1,
        IBT_VISIBLE_CAM2 = 5
    }

    /// <summary>
    /// Values 6 and 7 name features with no counterpart in tImageBaseType.
    /// </summary>
    public enum tImageManagerFeature
    {
        IMF_GLAREREDUCTION = 7,
        IMF_IMAGE_COAXIAL = 3,
        IMF_IMAGE_IR = 0,
        IMF_IMAGE_OVD = 5,
        IMF_IMAGE_UV = 2,
        IMF_IMAGE_VISIBLE = 1,
        IMF_IMAGE_VISIBLE_CAM2 = 4,
        IMF_RAYDIRECTIONCONTROL = 6
    }

    /// <summary>
    /// States run 0 to 4, so default(tJobState) is JS_Waiting.
    /// </summary>
    public enum tJobState
    {
        JS_Canceled = 4,
        JS_Done = 3,
        JS_Running = 2,
        JS_Scheduled = 1,
        JS_Waiting = 0
    }

    public enum tJobType
    {
        JT_CaptureImage = 4,
        JT_HumanInterface = 8,
        JT_ReadBarcode = 7,
        JT_ReadMRZ = 5,
        JT_ReadRFID = 6,
        JT_Sequence = 0,
        JT_StartParallel = 1,
        JT_WaitForDocument = 3,
        JT_WaitForJob = 2
    }

    public enum tMRZChecksum
    {
        MRZ_CS_DateOfBirth = 1,
        MRZ_CS_DateOfExpiry = 2,
        MRZ_CS_DocumentNumber = 0,
        MRZ_CS_Overall = 4,
        MRZ_CS_OptionalData = 3
    }

    /// <summary>
    /// Field items use every value from 0 to 15, and the whole lines follow at 16 to 18 (0x10 to
    /// 0x12). Any value of 16 or more therefore names a line rather than a single field.
    /// </summary>
    public enum tMRZDataItem
    {
        MRZ_DateOfBirth = 7,
        MRZ_DateOfBirthCheckDigit = 8,
        MRZ_DateOfExpiry = 10,
        MRZ_DateOfExpiryCheckDigit = 11,
        MRZ_DocumentNumber = 4,
        MRZ_DocumentNumberCheckDigit = 5,
        MRZ_DocumentType = 0,
        MRZ_Givenname = 3,
        MRZ_IssuingState = 1,
        MRZ_Line1 = 0x10,
        MRZ_Line2 = 0x11,
        MRZ_Line3 = 0x12,
        MRZ_Nationality = 6,
        MRZ_OptionalData = 12,
        MRZ_OptionalData2 = 15,
        MRZ_OptionalDataCheckDigit = 13,
        MRZ_OverallCheckDigit = 14,
        MRZ_Sex = 9,
        MRZ_Surname = 2
    }

    /// <summary>
    /// There is no zero member: BCT_None is 1, so default(tPreProcessingMode) is 0, which matches
    /// no name. The enhance levels are not contiguous either, jumping from 5 to 10 and then 20.
    /// </summary>
    public enum tPreProcessingMode
    {
        BCT_Enhance_1 = 2,
        BCT_Enhance_2 = 3,
        BCT_Enhance_3 = 4,
        BCT_Enhance_4 = 5,
        BCT_Enhance_5 = 10,
        BCT_Enhance_6 = 20,
        BCT_None = 1
    }

    public enum tRFIDTagType
    {
        TAGT_14443A = 1,
        TAGT_14443B = 2,
        TAGT_SR176 = 3,
        TAGT_UNKNOWN = 0
    }

    public enum tRfPosition
    {
        RF_FACING_MRZ = 2,
        RF_NOT_FACING_MRZ = 1,
        RF_UNKNOWN = 0
    }

    public enum tSegmentationFunctions
    {
        LOCAL_AUTO_SHAPE = 0,
        LOCAL_CONTRAST = 1
    }

    public enum tStatusLED
    {
        STATUS_DSCAN = 3,
        STATUS_GREEN = 2,
        STATUS_RED = 0,
        STATUS_YELLOW = 1
    }

    public enum tTA_AccessRights
    {
        TA_ALL_ACCESS = 3,
        TA_DG3_ONLY = 1,
        TA_DG4_ONLY = 2,
        TA_NO_ACCESS = 0
    }

    public enum tTA_Role
    {
        TA_ROLE_CVCA = 3,
        TA_ROLE_DV_DOMESTIC = 2,
        TA_ROLE_DV_FOREIGN = 1,
        TA_ROLE_IS = 0
    }

    /// <summary>
    /// Each named speed equals the number in its name, written in hex: 0x6a is 106, 0xd4 is 212,
    /// 0x1a8 is 424 and 0x350 is 848, while TS_UNKNOWN is -1.
    /// </summary>
    public enum tTransferSpeed
    {
        TS_106 = 0x6a,
        TS_212 = 0xd4,
        TS_424 = 0x1a8,
        TS_848 = 0x350,
        TS_UNKNOWN = -1
    }
}
