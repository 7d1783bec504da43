/*
 * Declares the managed side of a COM binding for an RFID reading library. It has two event-sink
 * interfaces, with matching delegates, through which the native manager reports progress,
 * completion, available data and log text. It also has two creatable coclasses whose extern
 * methods are carried out by the COM object, and the integer enums passed across that boundary.
 * None of these interfaces or coclasses has a managed body, so signatures, member order and enum
 * values must match the native type library exactly.
 */
namespace ZenroFen
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// As an IUnknown-only ComImport interface it is bound by vtable slot in declaration order, so
    /// reordering or inserting members would route native callbacks to the wrong method. It keeps
    /// the two methods of _IRFIDManagerEvents in the same leading slots and adds DataAvailable and
    /// LogMessage after them.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("2EA6E19F-E089-44A1-8162-E6A230BE043C")]
    public interface _IRFIDManager2Events
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ReadingFinished();
        /// <summary>
        /// state arrives as a plain integer cast to tRFIDManagerState, so a value the enum does not
        /// list still reaches the handler as an unnamed enum value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetProgress([In] ZenroFen.tRFIDManagerState state, [In] double progress);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DataAvailable();
        /// <summary>
        /// The message crosses as a BSTR passed by reference, and [In] keeps the marshaler from
        /// copying any change a handler makes back to the native caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void LogMessage([In, MarshalAs(UnmanagedType.BStr)] ref string pMessage);
    }

    /// <summary>
    /// Each delegate copies the signature and marshaling attributes of one sink method.
    /// ComVisible(false) keeps these delegates out of anything exported to COM.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IRFIDManager2Events_DataAvailableEventHandler();

    [ComVisible(false)]
    public delegate void _IRFIDManager2Events_LogMessageEventHandler([In, MarshalAs(UnmanagedType.BStr)] ref string pMessage);

    [ComVisible(false)]
    public delegate void _IRFIDManager2Events_ReadingFinishedEventHandler();

    [ComVisible(false)]
    public delegate void _IRFIDManager2Events_SetProgressEventHandler([In] ZenroFen.tRFIDManagerState state, [In] double progress);

    /// <summary>
    /// Older sink holding only the first two slots of _IRFIDManager2Events, so its vtable has no
    /// place for DataAvailable or LogMessage.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("E051B726-15A4-4E10-8844-E0745FBA6738")]
    public interface _IRFIDManagerEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ReadingFinished();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetProgress([In] ZenroFen.tRFIDManagerState state, [In] double progress);
    }

    [ComVisible(false)]
    public delegate void _IRFIDManagerEvents_ReadingFinishedEventHandler();

    [ComVisible(false)]
    public delegate void _IRFIDManagerEvents_SetProgressEventHandler([In] ZenroFen.tRFIDManagerState state, [In] double progress);

    /// <summary>
    /// Using new on this class makes the runtime create the COM object with the Guid as class id,
    /// which FCanCreate permits. ClassInterfaceType.None means it is reached only through its
    /// interfaces.
    /// </summary>
    [ComImport, Guid("3D8400C4-2092-4E38-BA98-C06AB4ECA576"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class RFIDTagClass : IRFIDTag, RFIDTag
    {
        /// <summary>
        /// index is sent as its integer value, which for tDatagroup equals the number in the member
        /// name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern BiometricDataGroup getDataGroup([In] ZenroFen.tDatagroup index);
        [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ZenroFen.EF_COM getEF_COM();
        [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ZenroFen.EF_CVCA getEF_CVCA();
        [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ZenroFen.EF_SOD getEF_SOD();
        /// <summary>
        /// Marshaled as a VARIANT, so callers must check the runtime type of the returned object
        /// before using it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object getTransmittedCertificates();
    }

    /// <summary>
    /// Same creatable pattern and the same four data accessors as RFIDTagClass, without
    /// getTransmittedCertificates.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), Guid("410101ED-1EF5-447C-BF93-68F178BD0E70")]
    public class RFIDTag2Class : IRFIDTag2, RFIDTag2
    {
        [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern BiometricDataGroup getDataGroup([In] ZenroFen.tDatagroup index);
        [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ZenroFen.EF_COM getEF_COM();
        [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ZenroFen.EF_CVCA getEF_CVCA();
        [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ZenroFen.EF_SOD getEF_SOD();
    }

    /// <summary>
    /// RFID_CHECK_OK is the only positive value and RFID_CHECK_FAILED is zero, while every other
    /// outcome is negative. A test such as result &gt; 0 therefore singles out success, and
    /// default(RFID_CHECK_RESULT) reads as failed.
    /// </summary>
    public enum RFID_CHECK_RESULT
    {
        RFID_CHECK_EXPIRED = -2,
        RFID_CHECK_FAILED = 0,
        RFID_CHECK_NO_PERMISSION = -8,
        RFID_CHECK_NOT_EFFECTIVE = -5,
        RFID_CHECK_NOT_PERFORMED = -6,
        RFID_CHECK_NOT_POSSIBLE = -7,
        RFID_CHECK_OK = 1,
        RFID_CHECK_READ_ERROR = -1,
        RFID_CHECK_REVOKED = -3,
        RFID_CHECK_UNKNOWN_ERROR = -99
    }

    /// <summary>
    /// Zero is the Unknown member, so an uninitialized value reads as CBEFF_Unknown.
    /// </summary>
    public enum tCBEFFFormat
    {
        CBEFF_FAC = 1,
        CBEFF_FIR = 2,
        CBEFF_IIR = 3,
        CBEFF_Unknown = 0
    }

    /// <summary>
    /// The hex literals match the names: 0x10 is 16, up to 0x13 as 19. There is no zero member, so
    /// default(tDatagroup) names no data group.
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
    /// EL_NEVER is zero and therefore the default value.
    /// </summary>
    public enum tExtendedLengthMode
    {
        EL_ALWAYS = 1,
        EL_CHECK = 2,
        EL_NEVER = 0
    }

    public enum tFeatureDataFormat
    {
        FDF_Compressed_J2K = 5,
        FDF_Compressed_JPEG = 4,
        FDF_Compressed_WSQ = 3,
        FDF_MONO_RAW = 7,
        FDF_PNG = 6,
        FDF_RGB_RAW = 8,
        FDF_Uncompressed_BitPacked = 2,
        FDF_Uncompressed_NoBitPacking = 1,
        FDF_Unknown = 0
    }

    /// <summary>
    /// Values mix hex and decimal. Fingers run from 2 to 12, facial entries from 13 to 17, and eye
    /// entries from 0x12 (18) to 0x15 (21), so FT_Eye_Left sits one above FT_Eye_Right at 20.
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

    /// <summary>
    /// Members are listed by name, not by value. Numerically they run from State_RFID_Init at 0 to
    /// State_RFID_Finishing at 11, and these are the numbers the SetProgress callbacks carry.
    /// </summary>
    public enum tRFIDManagerState
    {
        State_RFID_Authenticating = 8,
        State_RFID_Connecting = 4,
        State_RFID_Finishing = 11,
        State_RFID_Init = 0,
        State_RFID_Ready = 2,
        State_RFID_Reading = 7,
        State_RFID_ReadingBiometrics = 9,
        State_RFID_ShutDown = 1,
        State_RFID_TryingAA = 10,
        State_RFID_TryingCA = 6,
        State_RFID_VerifyingSOD = 5,
        State_RFID_Waiting = 3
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

    /// <summary>
    /// TA_ALL_ACCESS is 3, which is numerically TA_DG3_ONLY | TA_DG4_ONLY (1 | 2), though the enum
    /// has no Flags attribute.
    /// </summary>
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
    /// Each known member's value equals the number in its name, and TS_UNKNOWN is -1. No member is
    /// zero, so default(tTransferSpeed) is not a named value.
    /// </summary>
    public enum tTransferSpeed
    {
        TS_106 = 106,
        TS_212 = 212,
        TS_424 = 424,
        TS_848 = 848,
        TS_UNKNOWN = -1
    }
}
