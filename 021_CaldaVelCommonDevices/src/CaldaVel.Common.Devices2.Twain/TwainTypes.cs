using System;
using System.Runtime.InteropServices;

using CaldaVel.Common.Imaging;

// The TWAIN protocol types that TwainSource exchanges with the data source manager (twaindsm),
// written from the public TWAIN specification (structures packed on 2 bytes, as twain.h declares them).
namespace CaldaVel.Common.Devices2.Twain {
    /// <summary>Data groups (DG_*).</summary>
    public enum TwDG : uint {
        /// <summary>
        /// Data groups are 32 bit, matching the DG parameter of DSM_Entry, while DAT and MSG values
        /// are 16 bit.
        /// </summary>
        Control = 0x0001,
        Image = 0x0002,
        Audio = 0x0004
    }

    /// <summary>Data argument types (DAT_*).</summary>
    public enum TwDAT : ushort {
        Null = 0x0000,
        Capability = 0x0001,
        Event = 0x0002,
        Identity = 0x0003,
        Parent = 0x0004,
        PendingXfers = 0x0005,
        SetupMemXfer = 0x0006,
        SetupFileXfer = 0x0007,
        Status = 0x0008,
        UserInterface = 0x0009,
        XferGroup = 0x000a,
        CustomDSData = 0x000c,
        DeviceEvent = 0x000d,
        FileSystem = 0x000e,
        PassThru = 0x000f,
        ImageInfo = 0x0101,
        ImageLayout = 0x0102,
        ImageMemXfer = 0x0103,
        ImageNativeXfer = 0x0104,
        ImageFileXfer = 0x0105,
        ExtImageInfo = 0x010b
    }

    /// <summary>Messages (MSG_*).</summary>
    public enum TwMSG : ushort {
        Null = 0x0000,
        Get = 0x0001,
        GetCurrent = 0x0002,
        GetDefault = 0x0003,
        GetFirst = 0x0004,
        GetNext = 0x0005,
        Set = 0x0006,
        Reset = 0x0007,
        QuerySupport = 0x0008,
        XFerReady = 0x0101,
        CloseDSReq = 0x0102,
        CloseDSOK = 0x0103,
        DeviceEvent = 0x0104,
        CheckStatus = 0x0201,
        OpenDSM = 0x0301,
        CloseDSM = 0x0302,
        OpenDS = 0x0401,
        CloseDS = 0x0402,
        UserSelect = 0x0403,
        DisableDS = 0x0501,
        EnableDS = 0x0502,
        EnableDSUIOnly = 0x0503,
        ProcessEvent = 0x0601,
        EndXfer = 0x0701,
        StopFeeder = 0x0702,
        PassThru = 0x0901
    }

    /// <summary>Return codes (TWRC_*).</summary>
    public enum TwRC : ushort {
        Success = 0,
        Failure = 1,
        CheckStatus = 2,
        Cancel = 3,
        DSEvent = 4,
        NotDSEvent = 5,
        XferDone = 6,
        EndOfList = 7,
        InfoNotSupported = 8,
        DataNotAvailable = 9
    }

    /// <summary>Condition codes (TWCC_*).</summary>
    public enum TwCC : ushort {
        Success = 0,
        Bummer = 1,
        LowMemory = 2,
        NoDS = 3,
        MaxConnections = 4,
        OperationError = 5,
        BadCap = 6,
        BadProtocol = 9,
        BadValue = 10,
        SeqError = 11,
        BadDest = 12,
        CapUnsupported = 13,
        CapBadOperation = 14,
        CapSeqError = 15,
        Denied = 16,
        FileExists = 17,
        FileNotFound = 18,
        NotEmpty = 19,
        PaperJam = 20,
        PaperDoubleFeed = 21,
        FileWriteError = 22,
        CheckDeviceOnline = 23
    }

    /// <summary>Capability containers (TWON_*).</summary>
    public enum TwOn : ushort {
        Array = 3,
        Enumeration = 4,
        OneValue = 5,
        Range = 6,
        /// <summary>
        /// DontCare in a TW_CAPABILITY lets the source choose the container when a value is got.
        /// </summary>
        DontCare = 0xffff
    }

    /// <summary>Item types (TWTY_*).</summary>
    public enum TwType : ushort {
        Int8 = 0,
        Int16 = 1,
        Int32 = 2,
        UInt8 = 3,
        UInt16 = 4,
        UInt32 = 5,
        Bool = 6,
        Fix32 = 7,
        Frame = 8,
        Str32 = 9,
        Str64 = 10,
        Str128 = 11,
        Str255 = 12
    }

    /// <summary>Operations a source supports on a capability (TWQC_*).</summary>
    [Flags]
    public enum TwQC : int {
        /// <summary>
        /// Flags combine: a capability that can be got and set reports Get | Set = 3.
        /// </summary>
        None = 0,
        Get = 0x0001,
        Set = 0x0002,
        GetDefault = 0x0004,
        GetCurrent = 0x0008,
        Reset = 0x0010
    }

    /// <summary>Pixel types (TWPT_*).</summary>
    public enum TwPixelType : ushort {
        BW = 0,
        Gray = 1,
        RGB = 2,
        Palette = 3
    }

    /// <summary>Direction of a pass-through command.</summary>
    public enum TwPassThruDirection : int {
        Get = 1,
        Set = 2
    }

    /// <summary>Capabilities (CAP_*, ICAP_*, ACAP_*); the vendor capabilities follow CAP_CUSTOMBASE.</summary>
    public enum TwCap : ushort {
        CAP_XFERCOUNT = 0x0001,
        ICAP_COMPRESSION = 0x0100,
        ICAP_PIXELTYPE = 0x0101,
        /// <summary>
        /// IPixelType shares the value of ICAP_PIXELTYPE, so formatting 0x0101 or Enum.GetName may
        /// yield either name.
        /// </summary>
        IPixelType = ICAP_PIXELTYPE,
        ICAP_UNITS = 0x0102,
        ICAP_XFERMECH = 0x0103,
        CAP_AUTHOR = 0x1000,
        CAP_CAPTION = 0x1001,
        CAP_FEEDERENABLED = 0x1002,
        CAP_FEEDERLOADED = 0x1003,
        CAP_TIMEDATE = 0x1004,
        CAP_SUPPORTEDCAPS = 0x1005,
        CAP_EXTENDEDCAPS = 0x1006,
        CAP_AUTOFEED = 0x1007,
        CAP_CLEARPAGE = 0x1008,
        CAP_FEEDPAGE = 0x1009,
        CAP_REWINDPAGE = 0x100a,
        CAP_INDICATORS = 0x100b,
        CAP_SUPPORTEDCAPSEXT = 0x100c,
        CAP_PAPERDETECTABLE = 0x100d,
        CAP_UICONTROLLABLE = 0x100e,
        CAP_DEVICEONLINE = 0x100f,
        CAP_AUTOSCAN = 0x1010,
        CAP_THUMBNAILSENABLED = 0x1011,
        CAP_DUPLEX = 0x1012,
        CAP_DUPLEXENABLED = 0x1013,
        CAP_ENABLEDSUIONLY = 0x1014,
        CAP_CUSTOMDSDATA = 0x1015,
        CAP_ENDORSER = 0x1016,
        CAP_JOBCONTROL = 0x1017,
        CAP_ALARMS = 0x1018,
        CAP_ALARMVOLUME = 0x1019,
        CAP_AUTOMATICCAPTURE = 0x101a,
        CAP_TIMEBEFOREFIRSTCAPTURE = 0x101b,
        CAP_TIMEBETWEENCAPTURES = 0x101c,
        CAP_CLEARBUFFERS = 0x101d,
        CAP_MAXBATCHBUFFERS = 0x101e,
        CAP_DEVICETIMEDATE = 0x101f,
        CAP_POWERSUPPLY = 0x1020,
        CAP_CAMERAPREVIEWUI = 0x1021,
        CAP_DEVICEEVENT = 0x1022,
        CAP_SERIALNUMBER = 0x1024,
        CAP_PRINTER = 0x1026,
        CAP_PRINTERENABLED = 0x1027,
        CAP_PRINTERINDEX = 0x1028,
        CAP_PRINTERMODE = 0x1029,
        CAP_PRINTERSTRING = 0x102a,
        CAP_PRINTERSUFFIX = 0x102b,
        CAP_LANGUAGE = 0x102c,
        CAP_FEEDERALIGNMENT = 0x102d,
        CAP_FEEDERORDER = 0x102e,
        CAP_REACQUIREALLOWED = 0x1030,
        CAP_BATTERYMINUTES = 0x1032,
        CAP_BATTERYPERCENTAGE = 0x1033,
        ICAP_AUTOBRIGHT = 0x1100,
        ICAP_BRIGHTNESS = 0x1101,
        ICAP_CONTRAST = 0x1103,
        ICAP_CUSTHALFTONE = 0x1104,
        ICAP_EXPOSURETIME = 0x1105,
        ICAP_FILTER = 0x1106,
        ICAP_FLASHUSED = 0x1107,
        ICAP_GAMMA = 0x1108,
        ICAP_HALFTONES = 0x1109,
        ICAP_HIGHLIGHT = 0x110a,
        ICAP_IMAGEFILEFORMAT = 0x110c,
        ICAP_LAMPSTATE = 0x110d,
        ICAP_LIGHTSOURCE = 0x110e,
        ICAP_ORIENTATION = 0x1110,
        ICAP_PHYSICALWIDTH = 0x1111,
        ICAP_PHYSICALHEIGHT = 0x1112,
        ICAP_SHADOW = 0x1113,
        ICAP_FRAMES = 0x1114,
        ICAP_XNATIVERESOLUTION = 0x1116,
        ICAP_YNATIVERESOLUTION = 0x1117,
        ICAP_XRESOLUTION = 0x1118,
        ICAP_YRESOLUTION = 0x1119,
        ICAP_MAXFRAMES = 0x111a,
        ICAP_TILES = 0x111b,
        ICAP_BITORDER = 0x111c,
        ICAP_CCITTKFACTOR = 0x111d,
        ICAP_LIGHTPATH = 0x111e,
        ICAP_PIXELFLAVOR = 0x111f,
        ICAP_PLANARCHUNKY = 0x1120,
        ICAP_ROTATION = 0x1121,
        ICAP_SUPPORTEDSIZES = 0x1122,
        ICAP_THRESHOLD = 0x1123,
        ICAP_XSCALING = 0x1124,
        ICAP_YSCALING = 0x1125,
        ICAP_BITORDERCODES = 0x1126,
        ICAP_PIXELFLAVORCODES = 0x1127,
        ICAP_JPEGPIXELTYPE = 0x1128,
        ICAP_TIMEFILL = 0x112a,
        ICAP_BITDEPTH = 0x112b,
        ICAP_BITDEPTHREDUCTION = 0x112c,
        ICAP_UNDEFINEDIMAGESIZE = 0x112d,
        ICAP_IMAGEDATASET = 0x112e,
        ICAP_EXTIMAGEINFO = 0x112f,
        ICAP_MINIMUMHEIGHT = 0x1130,
        ICAP_MINIMUMWIDTH = 0x1131,
        ICAP_FLIPROTATION = 0x1136,
        ICAP_BARCODEDETECTIONENABLED = 0x1137,
        ICAP_SUPPORTEDBARCODETYPES = 0x1138,
        ICAP_BARCODEMAXSEARCHPRIORITIES = 0x1139,
        ICAP_BARCODESEARCHPRIORITIES = 0x113a,
        ICAP_BARCODESEARCHMODE = 0x113b,
        ICAP_BARCODEMAXRETRIES = 0x113c,
        ICAP_BARCODETIMEOUT = 0x113d,
        ICAP_ZOOMFACTOR = 0x113e,
        ICAP_PATCHCODEDETECTIONENABLED = 0x113f,
        ICAP_SUPPORTEDPATCHCODETYPES = 0x1140,
        ICAP_PATCHCODEMAXSEARCHPRIORITIES = 0x1141,
        ICAP_PATCHCODESEARCHPRIORITIES = 0x1142,
        ICAP_PATCHCODESEARCHMODE = 0x1143,
        ICAP_PATCHCODEMAXRETRIES = 0x1144,
        ICAP_PATCHCODETIMEOUT = 0x1145,
        ICAP_FLASHUSED2 = 0x1146,
        ICAP_IMAGEFILTER = 0x1147,
        ICAP_NOISEFILTER = 0x1148,
        ICAP_OVERSCAN = 0x1149,
        ICAP_AUTOMATICBORDERDETECTION = 0x1150,
        ICAP_AUTOMATICDESKEW = 0x1151,
        ICAP_AUTOMATICROTATE = 0x1152,
        ICAP_JPEGQUALITY = 0x1153,
        ACAP_AUDIOFILEFORMAT = 0x1201,
        ACAP_XFERMECH = 0x1202,
        // Vendor capabilities (card scanners), after CAP_CUSTOMBASE.
        ICAP_EDGEFILLER = 0x8001,
        /// <summary>
        /// TWAIN fixes no meaning for these numbers, so the same value may mean something else on
        /// another vendor's source.
        /// </summary>
        ICAP_INFRARED = 0x8002,
        CAP_SELDEVICE = 0x8003,
        CAP_SENSOR = 0x8004,
        CAP_SS_ISCALIBRATED = 0x8005,
        CAP_SS_CALIBRATE = 0x8006,
        CAP_SS_CLEAN_DEVICE = 0x8007
    }

    /// <summary>TW_VERSION.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = CharSet.Ansi)]
    public struct TwVersion {
        public ushort MajorNum;
        public ushort MinorNum;
        public ushort Language;
        public ushort Country;
        /// <summary>
        /// ByValTStr with 34 characters holds at most 33 characters plus the terminator; longer
        /// strings are cut when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
        public string Info;
    }

    /// <summary>TW_IDENTITY: identifies the application or a source.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = CharSet.Ansi)]
    public struct TwIdentity {
        /// <summary>
        /// 0 until the manager assigns an Id; for the application identity, 0 means closed.
        /// </summary>
        public UInt32 Id;
        public TwVersion Version;
        public ushort ProtocolMajor;
        public ushort ProtocolMinor;
        public int SupportedGroups;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
        public string Manufacturer;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
        public string ProductFamily;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
        public string ProductName;

        /// <summary>An empty identity with its strings set, ready to be marshalled.</summary>
        public static TwIdentity New() {
            TwIdentity id = new TwIdentity();
            id.Version.Info = string.Empty;
            id.Manufacturer = string.Empty;
            id.ProductFamily = string.Empty;
            id.ProductName = string.Empty;
            return id;
        }
    }

    /// <summary>TW_FIX32: a fixed point number.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwFix32 {
        public short Whole;
        public ushort Frac;

        public float ToFloat() {
            // Whole is signed and Frac adds 0 to 65535/65536. Whole 1 with Frac 32768 gives 1.5,
            // and -1.5 is stored as Whole -2 with Frac 32768.
            return Whole + Frac / 65536.0f;
        }

        public static TwFix32 FromFloat(float f) {
            // Scales by 65536 and adds 0.5 before truncating: 1.5 gives 98304.5, then 98304, i.e.
            // Whole 1, Frac 32768. Truncation goes toward zero, so -1.5 gives -98303, i.e. Whole
            // -2, Frac 32769. The whole part must fit a short, so values stay within -32768 to
            // about 32767.99998.
            int value = (int)(f * 65536.0f + 0.5f);
            return new TwFix32 { Whole = (short)(value >> 16), Frac = (ushort)(value & 0xffff) };
        }

        /// <summary>
        /// Math.Round rounds halves to even, so 2.5 converts to 2 and 3.5 to 4.
        /// </summary>
        public static implicit operator int(TwFix32 f) {
            return (int)Math.Round(f.ToFloat());
        }

        public override string ToString() {
            // Formatted with the current culture, so the decimal separator follows the thread's
            // culture.
            return ToFloat().ToString();
        }
    }

    /// <summary>TW_FIX32 as the image layout frames use it.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwainFix32 {
        /// <summary>
        /// Same 4-byte layout as TwFix32, without the conversions.
        /// </summary>
        public short Whole;
        public ushort Frac;
    }

    /// <summary>TW_FRAME.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwainFrame {
        public TwainFix32 Left;
        public TwainFix32 Top;
        public TwainFix32 Right;
        public TwainFix32 Bottom;
    }

    /// <summary>TW_IMAGELAYOUT.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwainImageLayout {
        public TwainFrame Frame;
        public int DocumentNumber;
        public int PageNumber;
        public int FrameNumber;
    }

    /// <summary>TW_CAPABILITY: a capability with its container, allocated with GlobalAlloc.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwCapability : IDisposable {
        /// <summary>
        /// A copy of this struct shares Handle. Dispose only one copy, because the others keep a
        /// freed handle.
        /// </summary>
        public ushort Cap;
        public ushort ConType;
        public IntPtr Handle;

        /// <summary>A capability to get: the source allocates the container.</summary>
        public TwCapability(TwCap cap) {
            // With Handle zero and ConType DontCare, the source allocates and fills the container.
            // Dispose frees what it returned.
            Cap = (ushort)cap;
            ConType = (ushort)TwOn.DontCare;
            Handle = IntPtr.Zero;
        }

        /// <summary>A one-value capability to set.</summary>
        public TwCapability(TwCap cap, TwType type, int value) {
            Cap = (ushort)cap;
            ConType = (ushort)TwOn.OneValue;
            TwOneValue one = new TwOneValue { ItemType = (ushort)type, Item = value };
            // The block is sized to one TW_ONEVALUE. It is unlocked after writing so the source
            // can lock it itself.
            Handle = TwainSource.GlobalAlloc(0x42, Marshal.SizeOf(typeof(TwOneValue)));
            IntPtr p = TwainSource.GlobalLock(Handle);
            // fDeleteOld is false because the block is new and holds no earlier structure to free.
            Marshal.StructureToPtr(one, p, false);
            TwainSource.GlobalUnlock(Handle);
        }

        /// <summary>An array of TW_FIX32 values to set.</summary>
        public TwCapability(TwCap cap, float[] values) {
            Cap = (ushort)cap;
            ConType = (ushort)TwOn.Array;
            // With Pack 2, ItemList follows the 2-byte ItemType and 4-byte NumItems, at offset 6.
            // Three values need 6 + 3 * 4 = 18 bytes.
            int offset = Marshal.OffsetOf(typeof(TwArray), "ItemList").ToInt32();
            int itemSize = Marshal.SizeOf(typeof(TwFix32));
            Handle = TwainSource.GlobalAlloc(0x42, offset + itemSize * values.Length);
            IntPtr p = TwainSource.GlobalLock(Handle);
            // The header is written by hand because TwArray's ItemList is fixed at one byte.
            // NumItems goes at offset 2 to match the packed layout. An empty array yields a 6-byte
            // header with count 0.
            Marshal.WriteInt16(p, (short)TwType.Fix32);
            Marshal.WriteInt32(p, 2, values.Length);
            for (int i = 0; i < values.Length; i++)
                Marshal.StructureToPtr(TwFix32.FromFloat(values[i]), IntPtr.Add(p, offset + i * itemSize), false);
            TwainSource.GlobalUnlock(Handle);
        }

        public void Dispose() {
            if (Handle != IntPtr.Zero)
                TwainSource.GlobalFree(Handle);
            // Zeroing Handle makes a second Dispose of the same copy do nothing.
            Handle = IntPtr.Zero;
        }
    }

    /// <summary>TW_ONEVALUE holding a 32 bit item.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwOneValue {
        public ushort ItemType;
        public int Item;
    }

    /// <summary>TW_ONEVALUE holding a TW_STR255.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = CharSet.Ansi)]
    public struct TwOneValueString {
        public ushort ItemType;
        /// <summary>
        /// 256 bytes, because TW_STR255 holds 255 characters plus the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Item;
    }

    /// <summary>TW_ENUMERATION header; the items follow it.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwEnumeration {
        public ushort ItemType;
        public int NumItems;
        public int CurrentIndex;
        public int DefaultIndex;
    }

    /// <summary>TW_ARRAY header; the items start at ItemList.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwArray {
        public ushort ItemType;
        public int NumItems;
        /// <summary>
        /// One byte only, so OffsetOf can find where the items begin. The real count is NumItems,
        /// and the items lie past the end of this struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte[] ItemList;
    }

    /// <summary>TW_USERINTERFACE.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwUserInterface {
        /// <summary>
        /// TW_BOOL is 16 bit, hence short rather than bool.
        /// </summary>
        public short ShowUI;
        public short ModalUI;
        public IntPtr ParentHand;
    }

    /// <summary>TW_STATUS.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwStatus {
        public ushort ConditionCode;
        public ushort Reserved;
    }

    /// <summary>TW_PENDINGXFERS.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwPendingXfers {
        /// <summary>
        /// TWAIN uses a Count of -1 when the source cannot tell how many transfers remain.
        /// </summary>
        public short Count;
        public int EOJ;
    }

    /// <summary>TW_IMAGEINFO.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwImageInfo {
        public TwFix32 XResolution;
        public TwFix32 YResolution;
        public int ImageWidth;
        public int ImageLength;
        public short SamplesPerPixel;
        /// <summary>
        /// Always 8 entries natively; only the first SamplesPerPixel entries carry values.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public short[] BitsPerSample;
        public short BitsPerPixel;
        public short Planar;
        public short PixelType;
        public ushort Compression;
    }

    /// <summary>TW_EVENT: a window message handed to the source.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwEvent {
        public IntPtr EventPtr;
        /// <summary>
        /// The source sets this on return, for example to XFerReady or CloseDSReq, when it handled
        /// the message.
        /// </summary>
        public short Message;
    }

    /// <summary>TW_PASSTHRU.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwPassThru {
        public IntPtr Command;
        public int CommandBytes;
        public TwPassThruDirection Direction;
        public IntPtr Data;
        public int DataBytes;
        public int DataBytesXfered;
    }

    /// <summary>TW_CUSTOMDSDATA: vendor data of the source (e.g. a magnetic stripe), in a global handle.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct TwCustomDSData {
        /// <summary>
        /// InfoLength is the byte count of the data behind Handle.
        /// </summary>
        public int InfoLength;
        public IntPtr Handle;
    }

    /// <summary>A TWAIN operation failed; the condition code tells why.</summary>
    public class TwainException : CaldaVelException {
        public TwainException(string message, TwCC conditionCode)
            : base(message) {
            // Condition codes are 16 bit unsigned. The cast to short keeps every listed code,
            // since all stay below 32768.
            ConditionCode = (short)conditionCode;
        }

        public TwainException(string message, short conditionCode)
            : base(message) {
            ConditionCode = conditionCode;
        }

        public short ConditionCode { get; private set; }
    }

    /// <summary>An image transferred from the source.</summary>
    public class ImageAcquiredEventArgs : EventArgs {
        public ImageAcquiredEventArgs(FastBitmap bitmap, int index) {
            Bitmap = bitmap;
            Index = index;
        }

        public FastBitmap Bitmap { get; private set; }
        public int Index { get; private set; }
    }

    /// <summary>The end of an acquisition: the images and custom data, or the error.</summary>
    public class AcquireCompletedEventArgs : EventArgs {
        public AcquireCompletedEventArgs(FastBitmap[] bitmaps, string customData) {
            Bitmaps = bitmaps;
            CustomData = customData;
        }

        public AcquireCompletedEventArgs(Exception exception) {
            Exception = exception;
        }

        /// <summary>
        /// The image constructor leaves Exception null, and the exception constructor leaves
        /// Bitmaps and CustomData null, so check Success before reading either.
        /// </summary>
        public bool Success { get { return Exception == null; } }
        public FastBitmap[] Bitmaps { get; private set; }
        public string CustomData { get; private set; }
        public Exception Exception { get; private set; }
    }

    /// <summary>Filters the window messages of the application (WPF HwndSourceHook signature).</summary>
    public delegate IntPtr FilterMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);

    /// <summary>The application's message loop, which relays window messages to the open source.</summary>
    public interface ITwainMessageHook {
        FilterMessage FilterMessageCallback { get; set; }
        IntPtr WindowHandle { get; }
    }
}
