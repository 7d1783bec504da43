/*
 * Declares the managed entry points into the native TORRADORReaderLowLevelAPI.dll and adds a few
 * wrappers around exports whose results need extra marshaling work. The imports cover camera
 * capture and document detection, image post-processing and codeline reading, image plugins, RF
 * chip access, LED and sound signalling, logging, settings loading and scanner selection. Most
 * calls return a TORRADORReaderErrorCode and pass settings structures by reference. Many
 * asynchronous-style calls end with a blocking flag, a callback delegate, a user parameter, a
 * sequence number and a wait handle. The private imports that return raw pointers or fill
 * character buffers are reached only through the public wrappers at the end, which turn them into
 * managed strings or structures.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace CaldaVel.MiteTia.Devices2.TORRADORReaderLowLevel
{
    /// <summary>
    /// Every import names its export through EntryPoint, so the managed name can differ from the
    /// export, as with LoadSettings binding to TORRADORReader_LL_LoadSettings; renaming a method
    /// here does not change what it calls. All use Cdecl, so the caller pops the arguments.
    /// SetLastError is false, so Marshal.GetLastWin32Error says nothing about these calls and
    /// status comes back only through the return value. No CharSet is given, so strings and
    /// StringBuilder buffers marshal as ANSI.
    /// </summary>
    internal static class TORRADORReaderImport
    {
        /// <summary>
        /// The three queue-cancel calls and LL_RFAbort take no arguments, so they can only act on
        /// state the library already holds from earlier initialise and queue calls.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_CameraCancelQueue", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode CameraCancelQueue();

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFIDCancelQueue", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFIDCancelQueue();

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_ImageProcessingCancelQueue", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode ImageProcessingCancelQueue();

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_RFAbort", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode LL_RFAbort();

        /// <summary>
        /// Arguments are matched to the native parameters by position only, so the order and types
        /// here must mirror the export exactly; an extra or swapped argument shifts every later
        /// one. The ref structures go over as pointers, which is how aDocPosition and the one-byte
        /// ref bool aDarkObjectFound can carry results back into the caller's variables. Each
        /// delegate becomes a native function pointer that stays valid only while the delegate
        /// object is reachable, so if the library calls it after returning, the caller must hold a
        /// reference to it.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_CameraDetectDocumentEx", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode CameraDetectDocumentEx(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            [MarshalAs(UnmanagedType.U1)] bool aUseUV,
            [MarshalAs(UnmanagedType.U1)] bool aQA,
            ref Box aDocPosition,
            ref CameraSettings aCamSettings,
            ref OCRUserSettings aOCRUserSettings,
            ref DocDetectSettings aDocDetectSettings,
            EventDelegate aDocFoundCallback,
            EventDelegate aDocRemovedCallback, 
            DataDelegate aValidateDocumentPositionCallback,
            DetectionStatusDelegate aDetectionStatusCallback,            
            [MarshalAs(UnmanagedType.U1)] bool aDetectImage,
            IntPtr aParam,
            System.Threading.WaitHandle aEvent,
            ref DocPositionSettings aDocPosSettings,
            ref ImgSettings aImgSettings,
            int aFlashIllum,
            IntPtr image,
            [MarshalAs(UnmanagedType.U1)] bool locateDocPos,
            [MarshalAs(UnmanagedType.U1)] ref bool aDarkObjectFound);

        /// <summary>
        /// Compared with the one-sided form, each side-2 argument follows its side-1 counterpart
        /// (aDocPositionSide2 after aDocPosition, aDocPosSettingsSide2 after aDocPosSettings), and
        /// insertDoc comes before the final ref bool, so an argument list cannot be reused between
        /// the two by position.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_CameraDetectDocumentTwoSidedEx", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode CameraDetectDocumentTwoSidedEx(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            [MarshalAs(UnmanagedType.U1)] bool aUseUV,
            [MarshalAs(UnmanagedType.U1)] bool aQA,
            ref Box aDocPosition,
            ref Box aDocPositionSide2,
            ref CameraSettings aCamSettings,
            ref OCRUserSettings aOCRUserSettings,
            ref DocDetectSettings aDocDetectSettings,
            EventDelegate aDocFoundCallback,
            EventDelegate aDocRemovedCallback,
            DataDelegate aValidateDocumentPositionCallback,
            DetectionStatusDelegate aDetectionStatusCallback,
            [MarshalAs(UnmanagedType.U1)] bool aDetectImage,
            IntPtr aParam,
            System.Threading.WaitHandle aEvent,
            ref DocPositionSettings aDocPosSettings,
            ref DocPositionSettings aDocPosSettingsSide2,
            ref ImgSettings aImgSettings,
            int aFlashIllum,
            IntPtr image,
            [MarshalAs(UnmanagedType.U1)] bool locateDocPos,
            [MarshalAs(UnmanagedType.U1)] bool insertDoc,
            [MarshalAs(UnmanagedType.U1)] ref bool darkObjectFound);

        /// <summary>
        /// The reader directory is copied into a temporary null-terminated ANSI buffer for the
        /// duration of the call, and characters outside the system code page are replaced in that
        /// conversion. U1 sends aStartSuspended as a single byte, matching a C++ bool rather than a
        /// four-byte BOOL.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_CameraInitialise", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode CameraInitialise(
            ref CameraSettings aSettings, 
            [MarshalAs(UnmanagedType.LPStr)] string aReaderDir, 
            [MarshalAs(UnmanagedType.U1)] bool aStartSuspended);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_CameraShutdown", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode CameraShutdown();

        /// <summary>
        /// aLight is an enum passed as its underlying integer and aLightingBanks a plain int. Both
        /// settings structures go by reference, so the native side reads the caller's values as
        /// they are at call time.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_CameraTakeSnapshot", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode CameraTakeSnapshot(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            TORRADORLight aLight, 
            int aLightingBanks,
            ref BrightnessSettings aBrightnessSettings,
            ref CameraSettings aCameraSettings, 
            DataDelegate aDataCallback, 
            IntPtr aParam,
            int aSequenceNum,
            System.Threading.WaitHandle aEvent);

        /// <summary>
        /// Takes the same TORRADORReaderSettings structure type that LoadSettings receives, also by
        /// reference.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_CameraUpdateSettings", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode CameraUpdateSettings(
            ref TORRADORReaderSettings aTheSettings);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_DestroyCachedData", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode DestroyCachedData();

        /// <summary>
        /// Takes a raw IntPtr, which the marshaler passes through unchanged; DestroyCachedData
        /// above takes no argument at all.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_DestroyCachedObject", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode DestroyCachedObject(IntPtr aObject);

        /// <summary>
        /// Returns void, so unlike most imports there is no status to check after the call;
        /// InsertDocument, EjectDocument and the two handler setters are the same.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_DocumentProcessingComplete", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void DocumentProcessingComplete();

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_EnableTwainScanners", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode EnableTwainScanners(
            [MarshalAs(UnmanagedType.U1)] bool aEnabled);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_EnableUV", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode EnableUV(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            [MarshalAs(UnmanagedType.U1)] bool aEnabled,
            System.Threading.WaitHandle aEvent);

        /// <summary>
        /// Private because the caller must supply a buffer and its length; GetConnectedScanners
        /// wraps it. The StringBuilder is marshaled as a writable ANSI buffer of its capacity, and
        /// the text is copied back into the builder up to the first null when the call returns.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_GetConnectedScanners", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern TORRADORReaderErrorCode TORRADORReader_LL_GetConnectedScanners(
            StringBuilder aSerialNumbers, 
            int aSerialNumbersLen, 
            ref int aNumScanners);

        /// <summary>
        /// Returns a bare int, not a TORRADORReaderErrorCode; RFGetReaderCount and
        /// GetDetectDocumentState do the same.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_GetDocumentCount", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDocumentCount();

        /// <summary>
        /// Returns a pointer that this class never frees; GetHardwareConfig copies a structure out
        /// of it and SetDebarrelConstant writes back through it. The default false for
        /// aUpdateUsbStatusMembers applies to C# callers of this declaration, and U1 sends it as
        /// one byte.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_GetHardwareConfig", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr TORRADORReader_GetHardwareConfig(
            [MarshalAs(UnmanagedType.U1)] bool aUpdateUsbStatusMembers = false);

        /// <summary>
        /// The length goes by reference so it can carry a size both ways; GetSerialNumber calls
        /// first with a null buffer to learn the length and then again with a buffer sized from it.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_GetSerialNumber", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern TORRADORReaderErrorCode TORRADORReader_LL_GetSerialNumber(          
            [MarshalAs(UnmanagedType.LPStr)] string aReaderDir, 
            StringBuilder aSerialStr, 
            ref int aSerialLen);

        /// <summary>
        /// aDecoderHandle is the value ImagePluginLoad writes out. Unlike the other asynchronous
        /// calls, aEvent here is a raw IntPtr, so the caller passes a handle value itself instead
        /// of a WaitHandle object. Both strings are ANSI copies that exist only during the call.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_ImagePluginDecode", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode ImagePluginDecode(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            IntPtr aDecoderHandle,
            IntPtr aInputImage,
            [MarshalAs(UnmanagedType.LPStr)] string aDocumentCodeline,
            int aImageId,
            [MarshalAs(UnmanagedType.LPStr)] string aDecoderInfoName,
            DataDelegate aDataCallback,
            IntPtr aParam,
            int aSequenceNum,
            IntPtr aEvent,
            SkipPluginDelegate aSkipCallback);

        /// <summary>
        /// The decoder handle comes back through the ref IntPtr; that value is what
        /// ImagePluginDecode and ImagePluginUnLoad take. Three ANSI strings give the plugin file,
        /// its INI directory and aMSDPath.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_ImagePluginLoad", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode ImagePluginLoad(
            [MarshalAs(UnmanagedType.LPStr)] string aFilename,
            [MarshalAs(UnmanagedType.LPStr)] string aINIFileDir,
            ref IntPtr aDecoderHandle,
            [MarshalAs(UnmanagedType.LPStr)] string aMSDPath);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_ImagePluginUnLoad", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode ImagePluginUnLoad(IntPtr aDecoderHandle);

        /// <summary>
        /// aOperations and aDMQuality are enums passed as integers, aCorrectionMatrix is an int and
        /// aGammaValue a 32-bit float, matching a C float parameter. aDocPosition goes by
        /// reference, so the caller can hand in a position and see any update the native side
        /// makes.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_ImagePostProcessImage", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode ImagePostProcessImage(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            IntPtr aInputImage, 
            TORRADORLight aLight, 
            int aLightingBanks,
            [MarshalAs(UnmanagedType.U1)] bool aColour, 
            TORRADORPostProcessingOperation aOperations, 
            TORRADORDemosaicQuality aDMQuality, 
            int aCorrectionMatrix, 
            float aGammaValue,
            ref CameraSettings aSettings, 
            ref DocDetectSettings aDocDetectSettings, 
            ref Box aDocPosition, 
            DataDelegate aPostProcessCallback,
            IntPtr aParam, 
            int aSequenceNum, 
            System.Threading.WaitHandle aEvent,
            ref DocPositionSettings aDocPosSettings);

        /// <summary>
        /// Same order as the one-sided form, with aDocPositionSide2 inserted after aDocPosition and
        /// aDocPosSettingsSide2 appended at the end; the callback has the same DataDelegate type
        /// under another name.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_ImagePostProcessImageTwoSided", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode ImagePostProcessImageTwoSided(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            IntPtr aInputImage, 
            TORRADORLight aLight, 
            int aLightingBanks,
            [MarshalAs(UnmanagedType.U1)] bool aColour, 
            TORRADORPostProcessingOperation aOperations, 
            TORRADORDemosaicQuality aDMQuality, 
            int aCorrectionMatrix, 
            float aGammaValue,
            ref CameraSettings aSettings, 
            ref DocDetectSettings aDocDetectSettings, 
            ref Box aDocPosition, 
            ref Box aDocPositionSide2, 
            DataDelegate aDataCallback,
            IntPtr aParam, 
            int aSequenceNum, 
            System.Threading.WaitHandle aEvent,
            ref DocPositionSettings aDocPosSettings,
            ref DocPositionSettings aDocPosSettingsSide2);

        /// <summary>
        /// Takes camera, dirt-detection and image settings by reference plus the reader directory
        /// as an ANSI string; these are structure types that LoadCameraImageSettings also receives.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_ImageProcessingInitialise", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode ImageProcessingInitialise(
            ref CameraSettings aCamSettings,
            [MarshalAs(UnmanagedType.LPStr)] string aReaderDir, 
            ref DirtDetectSet aDirtDetectSettings,
            ref ImgSettings aImgSettings);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_ImageProcessingShutdown", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode ImageProcessingShutdown();

        /// <summary>
        /// The one-byte ref bool flags, thresholdUsed and aDirtPosn go by reference, so values the
        /// native side stores during the call appear in the caller's variables. The marshaler only
        /// guarantees those locations while the call runs, so anything written after a non-blocking
        /// call returns would not reach them; the callback is the separate path for later results.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_ImageReadCodeline", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode ImageReadCodeline(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            IntPtr aInputImage,
            [MarshalAs(UnmanagedType.U1)] bool aVisibleLight, 
            ref OCRSettings aOCRSettings,
            ref OCRUserSettings aOCRUserSettings, 
            ref Box aDocPosition, 
            [MarshalAs(UnmanagedType.U1)] ref bool aTooLight,
            [MarshalAs(UnmanagedType.U1)] ref bool aDocUpsideDown, 
            ref int thresholdUsed,
            DataDelegate aDataCallback, 
            IntPtr aParam, 
            int aSequenceNum, 
            System.Threading.WaitHandle aEvent, 
            ref ImgSettings aImgSettings, 
            ref DocPositionSettings aDocPosSettings, 
            ref int aDirtPosn);

        /// <summary>
        /// Keeps ImageReadCodeline's parameters in the same order and appends aInputRearImage and a
        /// one-byte ref bool, prMrzOnRearSide, that can report back through the caller's variable.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_ImageReadCodelineTwoSided", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode ImageReadCodelineTwoSided(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            IntPtr aInputImage,
            [MarshalAs(UnmanagedType.U1)] bool aVisibleLight,
            ref OCRSettings aOCRSettings,
            ref OCRUserSettings aOCRUserSettings, 
            ref Box aDocPosition, 
            [MarshalAs(UnmanagedType.U1)] ref bool aTooLight, 
            [MarshalAs(UnmanagedType.U1)] ref bool aDocUpsideDown, 
            ref int thresholdUsed,
            DataDelegate aDataCallback, 
            IntPtr aParam, 
            int aSequenceNum, 
            System.Threading.WaitHandle aEvent, 
            ref ImgSettings aImgSettings, 
            ref DocPositionSettings aDocPosSettings, 
            ref int aDirtPosn,
            IntPtr aInputRearImage,
            [MarshalAs(UnmanagedType.U1)] ref bool prMrzOnRearSide);

        /// <summary>
        /// Takes an enable flag, two integers for level and mask, and an ANSI file name;
        /// ShutdownLogging is the matching teardown import.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_InitialiseLogging", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode InitialiseLogging(
            [MarshalAs(UnmanagedType.U1)] bool aEnabled, 
            int aLogLevel,
            int aLogMask,
            [MarshalAs(UnmanagedType.LPStr)] string aFilename);

        /// <summary>
        /// Without the U1 return attribute the marshaler would read a four-byte Win32 BOOL, and
        /// stray upper bytes around a one-byte C++ bool could turn false into true; all four
        /// Is*Initialised queries carry the attribute.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_IsCameraInitialised", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsCameraInitialised();

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_IsImageProcessingInitialised", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsImageProcessingInitialised();

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_IsRFInitialised", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsRFInitialised();

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_IsSignalInitialised", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsSignalInitialised();

        /// <summary>
        /// The settings structure goes by reference, so values the native side writes land in the
        /// caller's variable; the export name carries LL_ while the managed name does not.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_LoadSettings", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode LoadSettings(
            ref TORRADORReaderSettings theSettings);

        /// <summary>
        /// Eight settings structures go by reference in one call; they are the same types that
        /// CameraDetectDocumentEx, ImageReadCodeline and ImageProcessingInitialise take.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_LoadCameraImageSettings", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode LoadCameraImageSettings(
            ref CameraSettings aCameraSettings,
            ref DocDetectSettings aDocDetectSettings, 
            ref DocPositionSettings aDocPosSettings, 
            ref ImgSettings aImageSettings,
            ref PhotoSettings aPhotoSettings,
            ref OCRSettings aOcrSettings, 
            ref OCRUserSettings aOcrUserSettings,
            ref DirtDetectSet aDirtDetectSettings);

        /// <summary>
        /// The two-sided variant inserts puDocPosSettingsSide2 right after the first
        /// DocPositionSettings; the other seven structures keep their order.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_LoadCameraImageSettingsTwoSided", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode LoadCameraImageSettingsTwoSided(
            ref CameraSettings aCameraSettings,
            ref DocDetectSettings aDocDetectSettings, 
            ref DocPositionSettings aDocPosSettings, 
            ref DocPositionSettings puDocPosSettingsSide2,
            ref ImgSettings aImageSettings,
            ref PhotoSettings aPhotoSettings,
            ref OCRSettings aOcrSettings, 
            ref OCRUserSettings aOcrUserSettings,
            ref DirtDetectSet aDirtDetectSettings);

        /// <summary>
        /// Here aBlocking and aEvent come after the settings structures rather than first as in
        /// CameraDetectDocumentEx, and aDocFound is an extra ref bool, so copying an argument list
        /// between the two calls by position would misassign values.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LocateDocumentEx", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode LocateDocumentEx(
            [MarshalAs(UnmanagedType.U1)] bool aUseUV,
            [MarshalAs(UnmanagedType.U1)] bool aQA, 
            ref Box aDocPosition,
            [MarshalAs(UnmanagedType.U1)] ref bool aDocFound, 
            ref CameraSettings aCamSettings, 
            ref OCRUserSettings aOCRUserSettings, 
            ref DocDetectSettings aDocDetectSettings,
            [MarshalAs(UnmanagedType.U1)] bool aBlocking, 
            System.Threading.WaitHandle aEvent, 
            ref DocPositionSettings aDocPosSettings,
            ref ImgSettings aImgSettings,
            IntPtr image,
            [MarshalAs(UnmanagedType.U1)] bool locateDocPos,
            [MarshalAs(UnmanagedType.U1)] ref bool aDarkObjectFound);

        /// <summary>
        /// Same as LocateDocumentEx, with the side-2 Box and DocPositionSettings after their side-1
        /// counterparts and insertDoc before the final flag.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LocateDocumentTwoSidedEx", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode LocateDocumentTwoSidedEx(
            [MarshalAs(UnmanagedType.U1)] bool aUseUV,
            [MarshalAs(UnmanagedType.U1)] bool aQA, 
            ref Box aDocPosition,
            ref Box aDocPositionSide2,
            [MarshalAs(UnmanagedType.U1)] ref bool aDocFound, 
            ref CameraSettings aCamSettings, 
            ref OCRUserSettings aOCRUserSettings, 
            ref DocDetectSettings aDocDetectSettings,
            [MarshalAs(UnmanagedType.U1)] bool aBlocking, 
            System.Threading.WaitHandle aEvent, 
            ref DocPositionSettings aDocPosSettings, 
            ref DocPositionSettings aDocPosSettingsSide2,
            ref ImgSettings aImgSettings,
            IntPtr image,
            [MarshalAs(UnmanagedType.U1)] bool locateDocPos,
            [MarshalAs(UnmanagedType.U1)] bool insertDoc, 
            [MarshalAs(UnmanagedType.U1)] ref bool aDarkObjectFound);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_ResetSettingsData", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode ResetSettingsData();

        /// <summary>
        /// This and the RF query imports below, except RFGetReaderCount, share one shape: a
        /// blocking flag, a DataDelegate, an opaque pointer-sized parameter, a sequence number and
        /// a WaitHandle. RFGetFile and RFGetReaderInfo add one extra argument each, in different
        /// positions.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFCheckActiveAuthentication", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFCheckActiveAuthentication(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            DataDelegate aDataCallback,
            IntPtr aParam, 
            int aSequenceNum, 
            System.Threading.WaitHandle aEvent);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFCheckPassiveAuthentication", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFCheckPassiveAuthentication(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            DataDelegate aDataCallback,
            IntPtr aParam,
            int aSequenceNum,
            System.Threading.WaitHandle aEvent);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFGetAirBaudRate", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFGetAirBaudRate(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking, 
            DataDelegate aDataCallback,
            IntPtr aParam,
            int aSequenceNum,
            System.Threading.WaitHandle aEvent);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFGetBACStatus", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFGetBACStatus(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking, 
            DataDelegate aDataCallback,
            IntPtr aParam,
            int aSequenceNum,
            System.Threading.WaitHandle aEvent);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFGetChipAuthenticationStatus", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFGetChipAuthenticationStatus(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking, 
            DataDelegate aDataCallback, 
            IntPtr aParam,
            int aSequenceNum, 
            System.Threading.WaitHandle aEvent);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFGetChipId", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFGetChipId(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking, 
            DataDelegate aDataCallback,
            IntPtr aParam, 
            int aSequenceNum, 
             System.Threading.WaitHandle aEvent);

        /// <summary>
        /// aItem is a TORRADORReaderRFItem enum and is passed as its integer value, second after
        /// the blocking flag.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFGetFile", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFGetFile(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking, 
            TORRADORReaderRFItem aItem,
            DataDelegate aDataCallback,
            IntPtr aParam,
            int aSequenceNum,
            System.Threading.WaitHandle aEvent);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFGetReaderCount", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RFGetReaderCount();

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFGetSACStatus", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFGetSACStatus(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            DataDelegate aDataCallback,
            IntPtr aParam,
            int aSequenceNum, 
           System.Threading.WaitHandle aEvent);

        /// <summary>
        /// aReaderIndex sits between aBlocking and the callback here, whereas in RFOpen and
        /// RFOpenEx the reader index comes after the wait handle.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFGetReaderInfo", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFGetReaderInfo(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            int aReaderIndex,
            DataDelegate aDataCallback,
            IntPtr aCallbackParam,
            int aSequenceNum,
            System.Threading.WaitHandle aEvent);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFGetTerminalAuthenticationStatus", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFGetTerminalAuthenticationStatus(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking, 
            DataDelegate aDataCallback,
            IntPtr aParam,
            int aSequenceNum, 
            System.Threading.WaitHandle aEvent);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_LoadRFSettings", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode LoadRFSettings(
            ref RFIDSettings aTheSettings);

        /// <summary>
        /// Hands over a BacDelegate and a progress DataDelegate at initialisation time. If the
        /// library keeps them for later RF operations, managed code must keep both delegates
        /// referenced for as long as they may be called, or the collected delegate leaves a
        /// dangling function pointer.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFInitialise", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFInitialise(
            ref RFIDSettings aTheSettings,
            BacDelegate aBACStringCallback,
            DataDelegate aRFProgressCallback, 
            [MarshalAs(UnmanagedType.U1)] bool aMRZDataRequiredFieldsOnly,
            [MarshalAs(UnmanagedType.U1)] bool aStartSuspended, 
            IntPtr aParam);

        /// <summary>
        /// The BAC string travels as an ANSI copy that exists only during the call. The Int32
        /// arguments are 32-bit on every platform, and ANTENNA_MODE is passed as its underlying
        /// integer.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFOpen", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFOpen(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            [MarshalAs(UnmanagedType.LPStr)] string aBACString, 
            ANTENNA_MODE aAntennaMode, 
            Int32 aMaxAPDUAttempts, 
            Int32 aDefaultChipBaudRate,
            [MarshalAs(UnmanagedType.U1)] bool aSelectLDSApplication,
            EventDelegate aChipOpenedCallback,
            IntPtr aParam,
            System.Threading.WaitHandle aEvent,
            Int32 aReaderIndex);

        /// <summary>
        /// Takes the same ten arguments as RFOpen in the same order and appends the application
        /// selector and two eID structures by reference, so an RFOpen argument list becomes an
        /// RFOpenEx one by adding three trailing arguments.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFOpenEx", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFOpenEx(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking,
            [MarshalAs(UnmanagedType.LPStr)] string aBACString, 
            ANTENNA_MODE aAntennaMode, 
            Int32 aMaxAPDUAttempts, 
            Int32 aDefaultChipBaudRate,
            [MarshalAs(UnmanagedType.U1)] bool aSelectLDSApplication,
            EventDelegate aChipOpenedCallback,
            IntPtr aParam,
            System.Threading.WaitHandle aEvent,
            Int32 aReaderIndex,
            PASSPORT_APPLICATION aApplication,
            ref eIDAuxiliaryData aAuxiliaryData,
            ref eIDRestrictedIdentificationData aRestrictedIdentificationData);

        /// <summary>
        /// Ends with the same four arguments as RFOpenEx: reader index, application selector and
        /// the two eID structures by reference.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFSelectApplication", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFSelectApplication(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking, 
            EventDelegate aApplicationSelectedCallback,
            IntPtr aParam,
            System.Threading.WaitHandle aEvent,
            Int32 aReaderIndex,
            PASSPORT_APPLICATION aApplication,
            ref eIDAuxiliaryData aAuxiliaryData,
            ref eIDRestrictedIdentificationData aRestrictedIdentificationData);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFPowerOff", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFPowerOff(
            [MarshalAs(UnmanagedType.U1)] bool aBlocking, 
            EventDelegate aAntennaPoweredOffCallback,
            IntPtr aParam,
            System.Threading.WaitHandle aEvent);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFResetPassport", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFResetPassport();

        /// <summary>
        /// Passes only the delegate, with no user parameter, unlike SetErrorHandler; the same rule
        /// applies about keeping a stored delegate reachable.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_SetRFPasswordCallback", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFSetPasswordCallback(
            PasswordDelegate aPasswordCallback);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_RFShutdown", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode RFShutdown();

        /// <summary>
        /// The serial number goes over as an ANSI string copied for the call.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_SelectScanner", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode SelectScanner(
            [MarshalAs(UnmanagedType.LPStr)] string aSerialNumber);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_GetDetectDocumentState", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDetectDocumentState();

        /// <summary>
        /// Both document-movement imports take and return nothing, so no failure can be observed
        /// through these declarations.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_InsertDocument", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void InsertDocument();

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_EjectDocument", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EjectDocument();

        /// <summary>
        /// The handler and aParam are handed over together. A handler the library stores must be
        /// kept reachable by the caller, since the marshaled function pointer dies with the
        /// delegate; SetWarningHandler follows the same pattern.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_SetErrorHandler", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetErrorHandler(
            ErrorDelegate aCallback, 
            IntPtr aParam);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_SetWarningHandler", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetWarningHandler(
            WarningDelegate aCallback,
            IntPtr aCallbackParam);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_ShutdownLogging", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode ShutdownLogging();

        /// <summary>
        /// Both paths go over as ANSI strings copied for the call.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_SignalInitialise", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode SignalInitialise(
            [MarshalAs(UnmanagedType.LPStr)] string aFileLocations, 
            [MarshalAs(UnmanagedType.LPStr)] string wavFileLocation);

        /// <summary>
        /// The managed name SignalLedEvent binds to TORRADORReader_LedEvent; aEvent here is a
        /// TORRADORReaderSignal enum, not a wait handle as the same name means elsewhere.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LedEvent", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode SignalLedEvent(
            ref LedSettings aLedSettings, 
            TORRADORReaderSignal aEvent);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_SignalShutdown", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern TORRADORReaderErrorCode SignalShutdown();

        /// <summary>
        /// These three return pointers to null-terminated text; they are private because the public
        /// GetReaderDir, GetConfigDir and GetPluginDir copy that text into managed strings.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_GetReaderDir", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr TORRADORReader_LL_GetReaderDir();

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_GetConfigDir", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr TORRADORReader_LL_GetConfigDir();

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_GetPluginDir", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr TORRADORReader_LL_GetPluginDir();

        public static TORRADORReaderErrorCode GetConnectedScanners(out string[] serialNumbers)
            {
            // A 1024-character buffer caps the combined length of all serial numbers; the native
            // side receives Capacity - 1 = 1023 as its limit, leaving one slot for the terminating
            // null.
            StringBuilder serialBuilder = new StringBuilder(1024);
            // numScanners starts at zero and goes by reference; the array the caller receives
            // comes from splitting the text, not from this count.
            int numScanners = 0;
            TORRADORReaderErrorCode result = TORRADORReader_LL_GetConnectedScanners(serialBuilder, serialBuilder.Capacity - 1, ref numScanners);
            if (result == TORRADORReaderErrorCode.TORRADOR_READER_OK)
                {
                // Split keeps empty entries, so "A1;B2" gives two serials, a trailing ";" adds an
                // empty string, and an empty buffer gives a one-element array holding "".
                serialNumbers = serialBuilder.ToString().Split(';');
                }
            else
                {
                // On any non-OK code the out parameter is still assigned, as C# requires, to an
                // empty array so callers can enumerate it without a null check.
                serialNumbers = new string[0];
                }
            return result;
            }

        /// <summary>
        /// Gets the structure containing the hardware settings for the currently selected reader.
        /// </summary>
        public static TORRADORReaderHardwareConfig GetHardwareConfig(bool aUpdateUsbStatusMembers = false)
            {
            IntPtr hwConfigPtr = TORRADORReader_GetHardwareConfig(aUpdateUsbStatusMembers);
            // PtrToStructure copies the native memory into a new managed value, so changes to the
            // returned structure do not reach the library; SetDebarrelConstant shows the
            // write-back path.
            return (TORRADORReaderHardwareConfig)Marshal.PtrToStructure(hwConfigPtr, typeof(TORRADORReaderHardwareConfig));
            }

        public static TORRADORReaderErrorCode GetSerialNumber(
            string aReaderDir,
            out string aSerialStr)
            {
            int strLen = 0;
            // The first call passes a null buffer and a length of 0 to ask for the required
            // length.
            TORRADORReaderErrorCode res = TORRADORReader_LL_GetSerialNumber(aReaderDir, null, ref strLen);
            // A zero length after the first call returns String.Empty together with whatever code
            // that call gave, and the second call is skipped.
            if (strLen == 0)
                {
                aSerialStr = String.Empty;
                return res;
                }
            // Example: if the first call reports 8, the builder gets capacity 9 and strLen is set
            // back to 8, leaving room for the terminating null.
            StringBuilder buf = new StringBuilder(strLen + 1);
            strLen = buf.Capacity - 1;
            res = TORRADORReader_LL_GetSerialNumber(aReaderDir, buf, ref strLen);
            // aSerialStr stays null when the second call fails or fills nothing, unlike the
            // String.Empty of the zero-length path.
            aSerialStr = null;
            if (res == TORRADORReaderErrorCode.TORRADOR_READER_OK && buf.Length > 0)
                {
                // Only the first space-separated token is kept: "AB12 rev" becomes "AB12". A
                // buffer holding only spaces yields null through FirstOrDefault.
                aSerialStr = buf.ToString().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }
            return res;
            }

        public static void SetDebarrelConstant(float constant)
            {   
            // Uses the raw pointer rather than GetHardwareConfig, because the wrapper returns only
            // a copy; the USB flag takes its default of false.
            IntPtr p = TORRADORReader_GetHardwareConfig();
            // A zero pointer makes the method return without doing anything.
            if (p != IntPtr.Zero)
                {
                // Read-modify-write: the whole structure is copied out, one field changed and the
                // whole structure copied back, so every other field is rewritten with the values
                // just read, and a change made natively between the two copies would be
                // overwritten.
                TORRADORReaderHardwareConfig hwConfigStruct = (TORRADORReaderHardwareConfig)Marshal.PtrToStructure(p, typeof(TORRADORReaderHardwareConfig));
                hwConfigStruct.puDebarrelConstant = constant;
                // fDeleteOld is false, so the marshaler frees nothing the old contents at p
                // referenced; only the bytes of the structure are replaced.
                Marshal.StructureToPtr(hwConfigStruct, p, false);
                }
            }

        public static string GetReaderDir()
        {
            // A zero pointer gives null; otherwise PtrToStringAnsi copies the text up to its first
            // null into a managed string, and the native memory is not freed here.
            IntPtr readerDirPtr = TORRADORReader_LL_GetReaderDir();
            if (readerDirPtr != IntPtr.Zero)
                return Marshal.PtrToStringAnsi(readerDirPtr);
            return null;
        }

        public static string GetConfigDir()
        {
            // Same pattern as GetReaderDir: null for a zero pointer, otherwise a managed copy of
            // the ANSI text.
            IntPtr configDirPtr = TORRADORReader_LL_GetConfigDir();
            if (configDirPtr != IntPtr.Zero)
                return Marshal.PtrToStringAnsi(configDirPtr);
            return null;
        }
        public static string GetPluginDir()
        {
            // Same pattern again, for the plugin directory export.
            IntPtr pluginDirPtr = TORRADORReader_LL_GetPluginDir();
            if (pluginDirPtr != IntPtr.Zero)
                return Marshal.PtrToStringAnsi(pluginDirPtr);
            return null;
        }
    }
}
