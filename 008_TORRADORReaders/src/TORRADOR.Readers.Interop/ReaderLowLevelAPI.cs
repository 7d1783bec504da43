/*
 * Declares the managed entry points into the native TORRADORReaderLowLevelAPI library through
 * P/Invoke, grouped by subsystem: camera, UV, image processing, signalling, logging, settings, QA,
 * data-capture plugins, RF, swipe, UHF, remote verification and document throughput. The class
 * holds no state, so each call goes straight to native code, with the marshaller converting bools,
 * strings, settings structs and delegates. Several subsystems follow an initialise, query and
 * shutdown pattern. The settings structs that the Initialise, Load and Save bindings fill by
 * reference are the same types later handed to camera, image and RF operations. Many operations
 * share a tail of blocking flag, callback delegate, opaque aParam pointer, sequence number and
 * aEvent pointer, so results can arrive through the callback rather than the return value. Nothing
 * here enforces call order; that lives in the native library and shows only in the returned
 * ErrorCode values.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

using TORRADOR.Readers.FullPage;

namespace TORRADOR.Readers.Interop
{
    /// <summary>
    /// A holder of static extern declarations only, with no fields, no checks and no locking. Each
    /// call marshals its arguments and jumps straight into the native export named by EntryPoint.
    /// The library loads on the first call to any member. An export that cannot be found surfaces
    /// as an EntryPointNotFoundException at the first call to that member, not at startup.
    /// Non-success ErrorCode values never throw here, so every caller must test the returned code
    /// itself.
    /// </summary>
    internal class LowLevelAPI
    {
        #region LL
        /// <summary>
        /// Takes no arguments and reports only through the returned ErrorCode. Like every binding
        /// in this class it uses Cdecl, so the caller pops the arguments, and Ansi, so any string
        /// parameters would cross as single-byte text.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_DestroyCachedData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode DestroyCachedData();

        /// <summary>
        /// Returns a plain int instead of an ErrorCode, so there is no status to test; the count
        /// comes back in the native four-byte int. GetEventCodeCount below follows the same shape.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetErrorCodeCount", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetErrorCodeCount();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetEventCodeCount", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetEventCodeCount();

        /// <summary>
        /// The result is a raw native address, not a marshalled structure, so the caller must read
        /// it itself, for example with Marshal.PtrToStructure into a matching layout; nothing here
        /// copies or frees the memory. The bool parameter has no MarshalAs, so it crosses as a
        /// four-byte value (true as 1, false as 0), unlike the one-byte I1/U1 flags used elsewhere
        /// in this class.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_GetHardwareConfig", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetHardwareConfig(bool aUpdateUsbStatusMembers);
        #endregion

        #region Camera
        /// <summary>
        /// The settings struct is marked In and Out, so the native side may change the caller's
        /// CameraSettings in place and those changes are visible after return. The marshaller
        /// converts aReaderDir to a null-terminated ANSI copy that lives only for this call.
        /// aStartSuspended is a raw byte with no bool conversion, unlike the I1 bool used for the
        /// same idea in RFInitialise, so the caller chooses the exact byte value sent.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_CameraInitialise", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode CameraInitialise(
                                [In,Out]  ref CameraSettings aSettings,
                               [In, MarshalAs(UnmanagedType.LPStr)] string aReaderDir,
                                [In]  byte aStartSuspended);

        /// <summary>
        /// Pairs with CameraInitialise. No managed guard stops a call before initialisation or a
        /// second shutdown; the outcome shows only in the returned code, and IsCameraInitialised
        /// can be queried first.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_CameraShutdown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode CameraShutdown();

        /// <summary>
        /// Takes the fully qualified FullPage.ReaderSettings by ref. A ref struct with no In or Out
        /// attributes is still marshalled both ways, so whatever the native side writes into it
        /// reaches the caller's variable.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_CameraUpdateSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode CameraUpdateSettings(ref TORRADOR.Readers.FullPage.ReaderSettings aTheSettings);

        /// <summary>
        /// Resume needs the CameraSettings struct again while Suspend takes nothing.
        /// IsCameraSuspended reports the resulting state.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_CameraResume", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode CameraResume(ref CameraSettings aSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_CameraSuspend", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode CameraSuspend();

        /// <summary>
        /// Declared void, so this binding gives the caller no way to learn whether the call
        /// succeeded.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_TurnOffIllum", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void TurnOffIllum();

        /// <summary>
        /// Arguments are matched purely by position under Cdecl, so this long list must keep the
        /// native order exactly. aBlocking is marked I1 and the other flags U1; both send one byte
        /// (true as 1). The four delegates become native function pointers that the marshaller
        /// keeps alive only during the call. If native code calls any of them after return, the
        /// caller must hold the delegate objects until those calls can no longer happen, or the
        /// garbage collector may reclaim them. aParam and aEvent pass through as untouched
        /// pointer-sized values.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_CameraDetectDocument", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode CameraDetectDocument([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In, MarshalAs(UnmanagedType.U1)] bool
                                    aUseUV, [In, MarshalAs(UnmanagedType.U1)] bool aQA, [In, Out] ref Box aDocPosition, ref CameraSettings aCamSettings, ref OCRUserSettings aOCRUserSettings, ref DocDetectSettings aDocDetectSettings, MulticastDelegate aDocFoundCallback,
                                    MulticastDelegate aDocRemovedCallback,
                                    MulticastDelegate aValidationDocumentPositionCallback,
                                    MulticastDelegate aCameraDetectDocumentCallback, [In, MarshalAs(UnmanagedType.U1)]
                                    bool aDetectImage, [In]  IntPtr aParam, [In]  IntPtr aEvent,
                                    ref DocPositionSettings aDocPosSettings, ref ImgSettings aImgSettings,
                                    [In]  int aFlashIllum
                                    );

        /// <summary>
        /// Mirrors CameraDetectDocument with two extra references: aDocPositionSide2 sits right
        /// after aDocPosition, and aDocPosSettingsSide2 right after aDocPosSettings, not at the
        /// end. aParam and aEvent lack [In] here, but an IntPtr passed by value only ever travels
        /// inward, so marshalling is unchanged. The same delegate-lifetime rule applies to the four
        /// callbacks.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_CameraDetectDocumentTwoSided", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode CameraDetectDocumentTwoSided([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In, MarshalAs(UnmanagedType.U1)] bool
                                    aUseUV, [In, MarshalAs(UnmanagedType.U1)] bool aQA, [In, Out] ref Box aDocPosition, ref Box aDocPositionSide2, ref CameraSettings aCamSettings, ref OCRUserSettings aOCRUserSettings, ref DocDetectSettings aDocDetectSettings, MulticastDelegate aDocFoundCallback,
                                    MulticastDelegate aDocRemovedCallback,
                                    MulticastDelegate aValidationDocumentPositionCallback,
                                    MulticastDelegate aCameraDetectDocumentCallback, [In, MarshalAs(UnmanagedType.U1)]
                                    bool aDetectImage, IntPtr aParam, IntPtr aEvent,
                                    ref DocPositionSettings aDocPosSettings, ref DocPositionSettings aDocPosSettingsSide2, ref ImgSettings aImgSettings,
                                    [In]  int aFlashIllum
                                    );

        /// <summary>
        /// A callback-free form of document detection whose results come back only through the ref
        /// parameters. aDocFound is one byte in both directions, so the caller's initial value is
        /// sent and the native value is read back; false goes in as 0. aDocPosition is marked In
        /// and Out, so the caller should start it from a known value.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LocateDocument", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LocateDocument([In, MarshalAs(UnmanagedType.U1)] bool aUseUV, [In, MarshalAs(UnmanagedType.U1)] bool aQA, [In, Out] ref Box aDocPosition, [In, Out, MarshalAs(UnmanagedType.U1)] ref bool aDocFound, ref CameraSettings aCamSettings, ref OCRUserSettings aOCRUserSettings, ref DocDetectSettings aDocDetectSettings, [In, MarshalAs(UnmanagedType.U1)]
                                    bool aBlocking,
                                    [In]  IntPtr aEvent,
                                    ref DocPositionSettings aDocPosSettings, ref ImgSettings aImgSettings);

        /// <summary>
        /// Adds aDocPositionSide2 after aDocPosition and aDocPosSettingsSide2 after
        /// aDocPosSettings, matching the two-sided detect binding. The rest of the list, including
        /// the one-byte aDocFound, is the same as LocateDocument.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LocateDocumentTwoSided", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LocateDocumentTwoSided([In, MarshalAs(UnmanagedType.U1)] bool aUseUV, [In, MarshalAs(UnmanagedType.U1)] bool aQA, [In, Out] ref Box aDocPosition,[In, Out]  ref Box aDocPositionSide2, [In, Out, MarshalAs(UnmanagedType.U1)] ref bool aDocFound, ref CameraSettings aCamSettings, ref OCRUserSettings aOCRUserSettings, ref DocDetectSettings aDocDetectSettings, [In, MarshalAs(UnmanagedType.U1)]
                                    bool aBlocking,
                                    [In]  IntPtr aEvent,
                                    ref DocPositionSettings aDocPosSettings, ref DocPositionSettings aDocPosSettingsSide2, ref ImgSettings aImgSettings);

        /// <summary>
        /// One data callback carries the result, tagged by the caller-chosen aSequenceNum passed
        /// through as a plain int. aLight and aLightingBanks are plain ints whose meaning is
        /// defined natively, so any values must match what the native side expects.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_CameraTakeSnapshot", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode CameraTakeSnapshot([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  int aLight, [In]  int aLightingBanks, ref BrightnessSettings aBrightnessSettings, ref CameraSettings aCamSettings, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        /// <summary>
        /// The return attribute makes the marshaller read a single byte: 0 maps to false and any
        /// non-zero byte to true. Without it the default bool marshalling would read four bytes.
        /// IsCameraSuspended and IsCameraActive below use the same one-byte return.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsCameraInitialised", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsCameraInitialised();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsCameraSuspended", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsCameraSuspended();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsCameraActive", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsCameraActive();

        /// <summary>
        /// Takes no arguments and reports only through its ErrorCode. The image, RF and IDVRemote
        /// subsystems each have their own cancel binding, so cancelling here affects only the
        /// export named in EntryPoint.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_CameraCancelQueue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode CameraCancelQueue();
        #endregion

        #region UV
        /// <summary>
        /// Both flags cross as one byte. The blocking flag and event pointer follow the same
        /// pattern as the camera calls, with no callback in this signature.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_EnableUV", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode EnableUV([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In, MarshalAs(UnmanagedType.I1)]  bool aEnabled, [In]  IntPtr aEvent);

        /// <summary>
        /// Takes CameraSettings by ref and returns the warm-up time through aWarmupTime, not the
        /// return value. The int is sent in with its current value and read back after the call, so
        /// read it only after checking the returned code.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_GetUVWarmupTime", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode GetUVWarmupTime(ref CameraSettings aSettings, [In, Out]  ref int aWarmupTime);

        /// <summary>
        /// Returns its value directly as an int with no status code, unlike GetUVWarmupTime, which
        /// reports through a ref parameter.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_GetUVEnabledTime", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetUVEnabledTime();

        /// <summary>
        /// One one-byte flag and an ErrorCode result. It is grouped with the UV bindings even
        /// though its export name concerns scanners.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_EnableTwainScanners", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode EnableTwainScanners([MarshalAs(UnmanagedType.I1)] bool aEnabled);
        #endregion

        #region Images
        /// <summary>
        /// Uses the same LPStr reader directory conversion as CameraInitialise. It takes
        /// DirtDetectSet and ImgSettings by ref, the same struct types that LoadCameraImageSettings
        /// fills, so a caller can pass the loaded values straight through.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageProcessingInitialise", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageProcessingInitialise(ref CameraSettings aCamSettings, [In, MarshalAs(UnmanagedType.LPStr)] string aReaderDir, ref DirtDetectSet aDirtDetectSettings, ref ImgSettings aImgSettings);

        /// <summary>
        /// Shutdown, the two state queries and the cancel binding below form the image-processing
        /// lifecycle. The queries return a single byte, read as described for IsCameraInitialised.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageProcessingShutdown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageProcessingShutdown();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsImageProcessingInitialised", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsImageProcessingInitialised();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsImageProcessingActive", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsImageProcessingActive();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageProcessingCancelQueue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageProcessingCancelQueue();

        /// <summary>
        /// aOutputImage is passed by reference, so the native side writes an image address into the
        /// caller's IntPtr. The binding neither copies nor frees what that address points to;
        /// releasing it is left to whatever the native library provides.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageCropToCodeline", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageCropToCodeline([In]  IntPtr aInputImage,  ref IntPtr aOutputImage);

        /// <summary>
        /// Same as ImageCropToCodeline plus aCodelineLocation, a Box reference that carries the
        /// crop region back to the caller.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageCropToCodelineEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageCropToCodelineEx([In]  IntPtr aInputImage,  ref IntPtr aOutputImage, ref Box aCodelineLocation);

        /// <summary>
        /// Adds a PhotoSettings reference to the crop. That struct type is also filled by the
        /// camera and image settings loaders.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageCropToPhoto", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageCropToPhoto([In]  IntPtr aInputImage,  ref IntPtr aOutputImage, ref PhotoSettings aSettings);

        /// <summary>
        /// The two bools aTryAllRotationsNeeded and aCropToPhoto have no MarshalAs, so each crosses
        /// as a four-byte value, unlike the one-byte flags nearby. Results return through
        /// aRotationFound and aEyeCount, both ints by reference, and through four Box references
        /// marked In and Out. Because of that marking, the caller's starting Box contents are sent
        /// as well as read back. aScaleFactor and aRotationsNeeded are plain ints sent by value.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageCropToFace", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageCropToFace([In]  IntPtr aInputImage,  ref IntPtr aOutputImage, bool aTryAllRotationsNeeded, int aRotationsNeeded, ref int aRotationFound, [In, Out] ref Box aFaceLocation, [In, Out] ref Box aCropLocation, [In, Out] ref Box aFaceLocationRotated, [In, Out] ref Box aCropLocationRotated, bool aCropToPhoto, int aScaleFactor, ref int aEyeCount);

        /// <summary>
        /// Results come back both through the callback tail (aDataCallback, aParam, aSequenceNum,
        /// aEvent) and through the references. aTooLight and aDocUpsideDown are one-byte flags,
        /// aThresholdUsed and aDirtPosn are ints, and aDocPosition is a Box, all marked In and Out.
        /// The callback sits in the middle of the list, so argument order must match the native
        /// declaration exactly.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageReadCodeline", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageReadCodeline([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aInputImage, [In, MarshalAs(UnmanagedType.I1)]  bool aVisibleLight, ref OCRSettings aOCRSettings, ref OCRUserSettings aOCRUserSettings, [In, Out]  ref Box aDocPosition, [In, Out, MarshalAs(UnmanagedType.I1)]  ref bool aTooLight, [In, Out, MarshalAs(UnmanagedType.I1)]  ref bool aDocUpsideDown, [In, Out]  ref int aThresholdUsed, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent, ref ImgSettings aImgSettings, ref DocPositionSettings aDocPosSettings, [In, Out]  ref int aDirtPosn);

        /// <summary>
        /// Identical to ImageReadCodeline with aCodelineLocation appended as the last argument.
        /// Extending either signature must keep that trailing position.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageReadCodelineEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageReadCodelineEx([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aInputImage, [In, MarshalAs(UnmanagedType.I1)]  bool aVisibleLight, ref OCRSettings aOCRSettings, ref OCRUserSettings aOCRUserSettings, [In, Out]  ref Box aDocPosition, [In, Out, MarshalAs(UnmanagedType.I1)]  ref bool aTooLight, [In, Out, MarshalAs(UnmanagedType.I1)]  ref bool aDocUpsideDown, [In, Out]  ref int aThresholdUsed, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent, ref ImgSettings aImgSettings, ref DocPositionSettings aDocPosSettings, [In, Out]  ref int aDirtPosn, [In, Out]  ref Box aCodelineLocation);

        /// <summary>
        /// Appends the rear-side image pointer and a one-byte aDocRearSide flag read back from
        /// native code. The rest of the list is the single-sided codeline read unchanged.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageReadCodelineTwoSided", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageReadCodelineTwoSided([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aInputImage, [In, MarshalAs(UnmanagedType.I1)]  bool aVisibleLight, ref OCRSettings aOCRSettings, ref OCRUserSettings aOCRUserSettings, [In, Out]  ref Box aDocPosition, [In, Out, MarshalAs(UnmanagedType.I1)]  ref bool aTooLight, [In, Out, MarshalAs(UnmanagedType.I1)]  ref bool aDocUpsideDown, [In, Out]  ref int aThresholdUsed, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent, ref ImgSettings aImgSettings, ref DocPositionSettings aDocPosSettings, [In, Out]  ref int aDirtPosn, [In]  IntPtr aInputImageRear, [In, Out, MarshalAs(UnmanagedType.I1)]  ref bool aDocRearSide);

        /// <summary>
        /// Combines the two-sided tail with the Ex tail: aInputImageRear, then aDocRearSide, then
        /// aCodelineLocation last.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageReadCodelineTwoSidedEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageReadCodelineTwoSidedEx([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aInputImage, [In, MarshalAs(UnmanagedType.I1)]  bool aVisibleLight, ref OCRSettings aOCRSettings, ref OCRUserSettings aOCRUserSettings, [In, Out]  ref Box aDocPosition, [In, Out, MarshalAs(UnmanagedType.I1)]  ref bool aTooLight, [In, Out, MarshalAs(UnmanagedType.I1)]  ref bool aDocUpsideDown, [In, Out]  ref int aThresholdUsed, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent, ref ImgSettings aImgSettings, ref DocPositionSettings aDocPosSettings, [In, Out]  ref int aDirtPosn, [In]  IntPtr aInputImageRear, [In, Out, MarshalAs(UnmanagedType.I1)]  ref bool aDocRearSide, [In, Out]  ref Box aCodelineLocation);

        /// <summary>
        /// The string has no [In] attribute, but a string parameter is marshalled inward only by
        /// default. It becomes a temporary ANSI copy, as in CameraInitialise.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LiteDataCaptureInitialise", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LiteDataCaptureInitialise([MarshalAs(UnmanagedType.LPStr)] string aReaderDir);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LiteDataCaptureShutdown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LiteDataCaptureShutdown();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsLiteDataCaptureInitialised", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsLiteDataCaptureInitialised();

        /// <summary>
        /// aLineData is marshalled as a pointer to its first element, a run of pointer-sized
        /// values, so the native side learns the count only from aLineCount. For three lines,
        /// aLineCount is 3 and the array holds three pointers. The marshaller copies only the
        /// pointers, so the caller allocates and frees the memory they point to.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageLiteDataCapture", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageLiteDataCapture([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aInputImageInfrared, [In]  IntPtr aInputImageVisible, ref DocProcessingSettings aDocProcessingSettings, ref ImgSettings aImgSettings, ref OCRSettings aOCRSettings, ref OCRUserSettings aOCRUserSettings, [In]  int aLineCount, [In]  IntPtr[] aLineData, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        /// <summary>
        /// Takes infrared and visible image pointers with DocProcessingSettings and the usual
        /// callback tail, but no ImgSettings, OCRSettings or line data, unlike
        /// ImageLiteDataCapture.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageTextDataExtract", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageTextDataExtract([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aInputImageInfrared, [In]  IntPtr aInputImageVisible, ref DocProcessingSettings aDocProcessingSettings, ref OCRUserSettings aOCRUserSettings, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        /// <summary>
        /// aResult is a ref int without attributes, which is marshalled both ways. The caller's
        /// value goes in and the native result comes back; check the ErrorCode before trusting it.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImagePerformSecurityCheck", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImagePerformSecurityCheck([In]  IntPtr aBitmap, [In]  IntPtr aCodeline,
                                                     ref int aResult);

        /// <summary>
        /// Only a codeline pointer and an In/Out int result. The codeline crosses as a raw pointer,
        /// so the caller supplies the native text buffer.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ValidateCheckDigits", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ValidateCheckDigits([In]  IntPtr aCodeline,
                                                     [In, Out]  ref int aResult
                                                     );

        /// <summary>
        /// The input buffer travels with its length by value. The output buffer pointer is also
        /// passed by value, so native code writes into memory the caller already allocated.
        /// aOutBufferLen is by reference: the caller sends the buffer's size, for example 4096 for
        /// a 4096-byte allocation, and reads back whatever the native side stores there.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImageConvertFormat", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImageConvertFormat(int aDestinationFormat, [In]  IntPtr aInBuffer, int aInBufferLen,
                                                    [In]  IntPtr aOutBuffer,
                                                    ref int aOutBufferLen
                                                    );

        /// <summary>
        /// aGammaVal crosses as a four-byte float. aOperations, aDMQuality and aCorrectionMatrix
        /// are plain ints whose meaning is defined natively. aColour is one byte. aDocPosSettings
        /// is marked In and Out, so native updates to it reach the caller.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImagePostProcessImage", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImagePostProcessImage([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aInputImage, [In]  int
                                    aLight, [In]  int aLightingBanks, [In, MarshalAs(UnmanagedType.I1)]
                        bool aColour,
                                    [In]  int aOperations, [In]  int aDMQuality, [In]  int aCorrectionMatrix, [In]  float aGammaVal,
                                    ref CameraSettings aSettings, ref DocDetectSettings aDocDetectSettings, ref Box aDocPosition, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent, [In, Out]  ref DocPositionSettings aDocPosSettings);

        /// <summary>
        /// Adds aDocPositionSide2 right after aDocPosition, and aDocPosSettingsSide2 at the very
        /// end after aDocPosSettings.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImagePostProcessImageTwoSided", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImagePostProcessImageTwoSided([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aInputImage, [In]  int
                                    aLight, [In]  int aLightingBanks, [In, MarshalAs(UnmanagedType.I1)]
                        bool aColour,
                                    [In]  int aOperations, [In]  int aDMQuality, [In]  int aCorrectionMatrix, [In]  float aGammaVal,
                                    ref CameraSettings aSettings, ref DocDetectSettings aDocDetectSettings, ref Box aDocPosition, [In, Out] ref Box aDocPositionSide2,
                                    MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent, [In, Out]  ref DocPositionSettings aDocPosSettings, [In, Out] ref DocPositionSettings aDocPosSettingsSide2);
        #endregion
        #region Sound
        /// <summary>
        /// Both locations are raw pointers, not strings, so the marshaller does no conversion. The
        /// caller must build the native text itself, for example with Marshal.StringToHGlobalAnsi,
        /// and free it afterwards.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SignalInitialise", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SignalInitialise([In]  IntPtr aFileLocations, [In]  IntPtr aWavFileLocation);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SignalShutdown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SignalShutdown();

        /// <summary>
        /// Returns one byte that maps to bool, like the other initialised queries.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsSignalInitialised", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsSignalInitialised();

        /// <summary>
        /// Drives sound and LED output together from one Signal value passed by value. LedEvent and
        /// SoundEvent below each take only their own settings struct for the same Signal.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SignalEvent", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SignalEvent(ref SoundSettings aSoundSettings, ref LedSettings aLedSettings, [In]  Signal aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LedEvent", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LedEvent(ref LedSettings aLedSettings, [In]  Signal aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SoundEvent", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SoundEvent(ref SoundSettings aSoundSettings, [In]  Signal aEvent);

        /// <summary>
        /// One one-byte flag selects the buzzer state, reported through the returned ErrorCode.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_BGR_SoundBuzzer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode BGRSoundBuzzer([MarshalAs(UnmanagedType.I1)]  bool aTurnOn);
        #endregion
        #region Miscilaneous
        /// <summary>
        /// Declared void, so registration gives no status. The delegate becomes a native function
        /// pointer that the marshaller keeps alive only for this call. If the library stores it for
        /// later use, the caller must keep the delegate referenced, for example in a static field,
        /// or a later native call may reach a collected delegate. aParam passes through as an
        /// opaque pointer-sized value.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SetErrorHandler", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetErrorHandler(MulticastDelegate aCallback, IntPtr aParam);

        /// <summary>
        /// Follows the same registration shape and delegate-lifetime rule as SetErrorHandler.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SetWarningHandler", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetWarningHandler(MulticastDelegate aCallback, IntPtr aParam);

        #endregion
        #region Logging
        /// <summary>
        /// The log file name is a raw pointer, so the caller supplies and frees the ANSI text.
        /// aLogLevel and aLogMask are plain ints whose meaning is defined natively. The enable flag
        /// crosses as one byte.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_InitialiseLogging", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode InitialiseLogging([MarshalAs(UnmanagedType.I1)]  bool aEnabled, int aLogLevel, int aLogMask, IntPtr aFileName);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ShutdownLogging", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ShutdownLogging();

        /// <summary>
        /// SetLoggingOptions sends the struct by reference. GetLoggingOptions marks it In and Out,
        /// so the caller's current contents are sent and the native values replace them after the
        /// call.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SetLoggingOptions", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SetLoggingOptions(ref LoggingSettings aOptions);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_GetLoggingOptions", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode GetLoggingOptions([In, Out]  ref LoggingSettings aOptions);
        #endregion
        #region Settings
        /// <summary>
        /// Fills the caller's ReaderSettings in place; the struct is marked In and Out, so its
        /// starting contents are also visible to native code.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_LoadSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LoadSettings([In, Out] ref ReaderSettings aSettings);

        /// <summary>
        /// The ini path is a raw pointer, so the caller marshals the text itself, while the
        /// settings struct is updated in place.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_LoadSettingsFromIniFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LoadSettingsFromIniFile([In, Out] ref ReaderSettings aSettings,
                                                        [In]  IntPtr aTORRADORReaderIniFilePath);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_ResetSettingsData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ResetSettingsData();

        /// <summary>
        /// InitialiseSettings, ResetSettingsData and SetRootIniFile each report only through
        /// ErrorCode. The root file path again crosses as a raw pointer.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_InitialiseSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode InitialiseSettings([In, Out]  ref ReaderSettings aSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_SetRootIniFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SetRootIniFile([In]  IntPtr aRootiniFilePath);

        /// <summary>
        /// Returning IntPtr rather than string stops the marshaller from freeing the native buffer,
        /// which it would do with CoTaskMemFree for a string return. The caller reads the text, for
        /// example with Marshal.PtrToStringAnsi, and frees nothing.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetReaderDir", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetReaderDir();

        /// <summary>
        /// Each of the following directory getters returns a raw pointer in the same way as
        /// GetReaderDir, with the same read-but-do-not-free handling.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetExeDir", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetExeDir();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetBinDir", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetBinDir();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetConfigDir", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetConfigDir();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetPluginDir", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetPluginDir();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetDataDir", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetDataDir();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetLogDir", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr GetLogDir();

        /// <summary>
        /// Fills eight structs in one call, each marked In and Out, so their starting contents go
        /// in and the native values come back. Because they cross by position, the eight references
        /// must keep this exact order.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_LoadCameraImageSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LoadCameraImageSettings([In, Out] ref CameraSettings aCameraSettings, [In, Out] ref DocDetectSettings aDocDetectSettings, [In, Out] ref DocPositionSettings aDocPosSettings, [In, Out] ref ImgSettings aImageSettings, [In, Out] ref PhotoSettings aPhotoSettings, [In, Out] ref OCRSettings aOcrSettings, [In, Out] ref OCRUserSettings aOcrUserSettings, [In, Out] ref DirtDetectSet aDirtDetectSettings);

        /// <summary>
        /// The two-sided loader inserts aDocPosSettingsSide2 directly after aDocPosSettings, so
        /// every later argument shifts one place compared with LoadCameraImageSettings.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_LoadCameraImageSettingsTwoSided", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LoadCameraImageSettingsTwoSided([In, Out] ref CameraSettings aCameraSettings, [In, Out] ref DocDetectSettings aDocDetectSettings, [In, Out] ref DocPositionSettings aDocPosSettings,[In, Out] ref DocPositionSettings aDocPosSettingsSide2, [In, Out] ref ImgSettings aImageSettings, [In, Out] ref PhotoSettings aPhotoSettings, [In, Out] ref OCRSettings aOcrSettings, [In, Out] ref OCRUserSettings aOcrUserSettings, [In, Out] ref DirtDetectSet aDirtDetectSettings);

        /// <summary>
        /// This and the following Load bindings each fill one struct in place, marked In and Out,
        /// and report through ErrorCode. LoadSwipeSettings names its struct with the fully
        /// qualified Swipe namespace.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_LoadSignalSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LoadSignalSettings([In, Out] ref SoundSettings aSoundSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_LoadRFSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LoadRFSettings([In, Out] ref RFIDSettings aRFSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_LoadDebugSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LoadDebugSettings([In, Out] ref ImageDebug aDebugSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_LoadDataToSendSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LoadDataToSendSettings([In, Out] ref DataSendSet aDataToSendSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_LoadSwipeSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LoadSwipeSettings([In, Out] ref TORRADOR.Readers.Modules.Swipe.SwipeSettings aSwipeSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_LoadUHFSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LoadUHFSettings([In, Out] ref UHFSettings aUHFSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_LoadDocProcessingSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LoadDocProcessingSettings([In, Out] ref DocProcessingSettings aDocProcessingSettings);

        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_LoadLoggingSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode LoadLoggingSettings([In, Out] ref LoggingSettings aLoggingSettings);

        /// <summary>
        /// Takes seven structs, without the DirtDetectSet that LoadCameraImageSettings takes as its
        /// eighth. A caller switching between the two must drop or add that last argument.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_InitialiseCameraImageSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode InitialiseCameraImageSettings([In, Out] ref CameraSettings aCameraSettings, [In, Out] ref DocDetectSettings aDocDetectSettings, [In, Out] ref DocPositionSettings aDocPosSettings, [In, Out] ref ImgSettings aImageSettings, [In, Out] ref PhotoSettings aPhotoSettings, [In, Out] ref OCRSettings aOcrSettings, [In, Out] ref OCRUserSettings aOcrUserSettings);

        /// <summary>
        /// This and the following Initialise bindings each take one settings struct in place,
        /// matching the struct types of the Load and Save bindings for the same area.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_InitialiseSignalSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode InitialiseSignalSettings([In, Out] ref SoundSettings aSoundSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_InitialiseRFSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode InitialiseRFSettings([In, Out] ref RFIDSettings aRFSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_InitialiseDebugSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode InitialiseDebugSettings([In, Out] ref ImageDebug aDebugSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_InitialiseDataToSendSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode InitialiseDataToSendSettings([In, Out] ref DataSendSet aDataToSendSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_InitialiseSwipeSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode InitialiseSwipeSettings([In, Out] ref TORRADOR.Readers.Modules.Swipe.SwipeSettings aSwipeSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_InitialiseLoggingSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode InitialiseLoggingSettings([In, Out] ref LoggingSettings aLoggingSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_InitialiseUHFSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode InitialiseUHFSettings([In, Out] ref UHFSettings aUHFSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_InitialiseDocProcessingSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode InitialiseDocProcessingSettings([In, Out] ref DocProcessingSettings aDocProcessingSettings);

        /// <summary>
        /// Takes the same seven structs, in the same order, as InitialiseCameraImageSettings. They
        /// are marked In and Out even though this saves, so native code can still modify them.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_SaveCameraImageSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SaveCameraImageSettings([In, Out]  ref CameraSettings aCameraSettings, [In, Out]  ref DocDetectSettings aDocDetectSettings, [In, Out]  ref DocPositionSettings aDocPosSettings, [In, Out]  ref ImgSettings aImageSettings, [In, Out]  ref PhotoSettings aPhotoSettings, [In, Out]  ref OCRSettings aOcrSettings, [In, Out]  ref OCRUserSettings aOcrUserSettings);

        /// <summary>
        /// This and the following Save bindings each pass one struct by reference, marked In and
        /// Out, mirroring the single-struct Load bindings.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_SaveSignalSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SaveSignalSettings([In, Out] ref SoundSettings aSoundSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_SaveRFSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SaveRFSettings([In, Out] ref RFIDSettings aRFSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_SaveDebugSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SaveDebugSettings([In, Out] ref ImageDebug aDebugSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_SaveDataToSendSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SaveDataToSendSettings([In, Out] ref DataSendSet aDataToSendSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_SaveSwipeSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SaveSwipeSettings([In, Out] ref TORRADOR.Readers.Modules.Swipe.SwipeSettings aSwipeSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_SaveLoggingSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SaveLoggingSettings([In, Out] ref LoggingSettings aLoggingSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_SaveUHFSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SaveUHFSettings([In, Out] ref UHFSettings aUHFSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_SaveDocProcessingSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SaveDocProcessingSettings([In, Out] ref DocProcessingSettings aDocProcessingSettings);
        #endregion
        #region QA

        /// <summary>
        /// The StringBuilder is marshalled as an ANSI buffer sized from its capacity. The caller
        /// must set that capacity before the call and also pass a matching length in
        /// aVersionLength, for example 128 for both. Because the length is In and Out, the native
        /// value written back is visible afterwards.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI.dll", EntryPoint = "TORRADORReader_LL_GetFileVersion", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode GetFileVersion([In]  IntPtr aModule, [MarshalAs(UnmanagedType.LPStr)] StringBuilder aVersionString, [In, Out]  ref int aVersionLength);

        /// <summary>
        /// Uses the same sized-buffer rule as GetFileVersion, without the module pointer.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetTORRADORReaderVersions", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode GetTORRADORReaderVersions([MarshalAs(UnmanagedType.LPStr)] StringBuilder aVersionString,[In, Out]  ref int aVersionLength);

        /// <summary>
        /// Here the reader directory is a raw pointer, unlike the string parameter of
        /// CameraInitialise. The serial number comes back in the StringBuilder, with its length
        /// exchanged through aSerialLen.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetSerialNumber", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode GetSerialNumber([In]  IntPtr aReaderDir,
                                                    [MarshalAs(UnmanagedType.LPStr)] StringBuilder aSerialStr,
                                                 [In, Out]  ref int aSerialLen);

        /// <summary>
        /// The camera serial number comes back as an int through the reference, not as text.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetCameraSerialNumber", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode GetCameraSerialNumber([In, Out]  ref int aSerialNumber);

        /// <summary>
        /// Returns its int directly, with no status code.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetAPIVersion", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetAPIVersion();

        /// <summary>
        /// Two separate buffers, each with its own In/Out length, so both builders need capacities
        /// set and both lengths must match them.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetLastCompile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode GetLastCompile([In]   IntPtr aModule, [MarshalAs(UnmanagedType.LPStr)] StringBuilder aDateStr, [In, Out]  ref int aDateLength, [MarshalAs(UnmanagedType.LPStr)] StringBuilder aTimeStr, [In, Out]  ref int aTimeLength);

        /// <summary>
        /// aQuery is a raw pointer the caller prepares. The answer uses the same builder-and-length
        /// exchange as the version getters.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_GetModuleInfo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode GetModuleInfo([In]  IntPtr aModule, [In]  IntPtr aQuery, [MarshalAs(UnmanagedType.LPStr)] StringBuilder aInfoStr, [In, Out] ref int aInfoLength);

        /// <summary>
        /// Uses the usual callback tail. ImgSettings is marked In and Out and is the last argument,
        /// while aDocPosition also comes back by reference.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_CollectQAMeasurements", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode CollectQAMeasurements([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking,
                                                    [In]  IntPtr aInputImage,   ref OCRSettings aOCRSettings, ref OCRUserSettings aOCRUserSettings,
                                                    [In, Out]  ref Box aDocPosition, MulticastDelegate aDataCallback, [In]  IntPtr aParam,
                                                    [In]  int aSequenceNum, [In]  IntPtr aEvent, [In, Out]  ref ImgSettings aImgSettings
                                                    );
        #endregion
        #region DataCapture

        /// <summary>
        /// The native side writes a decoder handle into aDecoderHandle. That same handle value is
        /// then the first or second argument of the decode, image-settings, required-images and
        /// unload bindings below. File name, ini directory and aMSDPath all cross as raw pointers
        /// the caller prepares.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImagePluginLoad", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImagePluginLoad([In]  IntPtr aFileName, [In]  IntPtr aIniFileDir,
                                                     ref IntPtr aDecoderHandle,
                                                    [In] IntPtr aMSDPath);

        /// <summary>
        /// The export spelling ImagePluginUnLoad differs in case from the managed name. Export
        /// lookup is case-sensitive, so EntryPoint must keep that exact spelling.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImagePluginUnLoad", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImagePluginUnload([In]  IntPtr aDecoderHandle);

        /// <summary>
        /// Takes two delegates, a data callback and a skip callback, so both follow the
        /// delegate-lifetime rule if native code calls them after return. aImageId is a plain int
        /// and aDecoderInfoName a raw pointer.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImagePluginDecode", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImagePluginDecode([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aDecoderHandle, [In]  IntPtr aInputImage, [In]  IntPtr aDocumentCodeline, [In]  int aImageId, [In]  IntPtr aDecoderInfoName, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent, MulticastDelegate aSkipCallback);

        /// <summary>
        /// Fills an ImageSettings struct, a different type from the ImgSettings used by the camera
        /// calls, for the slot chosen by aIndex.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImagePluginGetImageSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImagePluginGetImageSettings([In]  IntPtr aDecoderHandle, ref ImageSettings aImageSettings, [In]  int aIndex);

        /// <summary>
        /// Unlike the other buffer bindings, the length here is passed by value, so no size comes
        /// back. The caller sets the builder capacity and passes the same number, for example 256
        /// and 256.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ImagePluginGetRequiredImages", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode ImagePluginGetRequiredImages([In]  IntPtr aDecoderHandle, [In]  IntPtr aDecoderInfoName,
                                                 [MarshalAs(UnmanagedType.LPStr)] StringBuilder aImageNames, int aLength);
        #endregion
        #region RF

        /// <summary>
        /// Takes two delegates that follow the delegate-lifetime rule. aStartSuspended is a
        /// one-byte I1 bool here, not the raw byte used by CameraInitialise, so true arrives as 1.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFInitialise", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFInitialise(ref RFIDSettings aSettings, MulticastDelegate aBACStringCallback, MulticastDelegate aRFProgressCallback,
                                    [In, MarshalAs(UnmanagedType.I1)]  bool aMRZDataRequiredFieldsOnly, [In, MarshalAs(UnmanagedType.I1)]  bool aStartSuspended, [In]  IntPtr aParam);

        /// <summary>
        /// Shutdown, cancel, abort, the state queries and suspend/resume below make up the RF
        /// lifecycle. The cancel binding uses the export name RFIDCancelQueue and the abort binding
        /// an LL_ prefixed export, so the managed names do not match the exports one-to-one.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFShutdown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFShutdown();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFIDCancelQueue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFCancelQueue();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_RFAbort", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFAbort();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsRFInitialised", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsRFInitialised();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsRFSuspended", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsRFSuspended();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFResume", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFResume();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFSuspend", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFSuspend();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsRFActive", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsRFActive();

        /// <summary>
        /// Returns the count directly as an int, with no status code.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFGetReaderCount", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int RFGetReaderCount();

        /// <summary>
        /// The reader is chosen by the aReaderIndex int, and its information comes only through the
        /// data callback.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFGetReaderInfo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFGetReaderInfo([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  int aReaderIndex, MulticastDelegate aDataCallback, [In]  IntPtr aCallbackParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        /// <summary>
        /// Takes RFProcessSettings, a different struct type from the RFIDSettings passed to
        /// RFInitialise.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFUpdateSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFUpdateSettings(ref RFProcessSettings aRFSettings);

        /// <summary>
        /// aBACString is a raw pointer the caller fills and frees. aAntennaMode is an enum passed
        /// by value as its underlying integer. aMaxAPDUAttempts and aDefaultChipBaudRate are plain
        /// ints. aReaderIndex comes last, after the callback tail.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFOpen", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFOpen([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aBACString, [In]  TORRADOR.Readers.Modules.RF.AntennaMode aAntennaMode, [In]  int aMaxAPDUAttempts, [In]  int aDefaultChipBaudRate, [In, MarshalAs(UnmanagedType.I1)]  bool aSelectLDSApplication,
                                    MulticastDelegate aChipOpenedCallback, [In]  IntPtr aParam, [In]  IntPtr aEvent, [In]  int aReaderIndex
                                   );

        /// <summary>
        /// Extends RFOpen with an application value and two raw data pointers at the end. A second
        /// overload below binds the same export.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFOpenEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFOpenEx([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aBACString, [In]  TORRADOR.Readers.Modules.RF.AntennaMode aAntennaMode, [In]  int aMaxAPDUAttempts, [In]  int aDefaultChipBaudRate, [In, MarshalAs(UnmanagedType.I1)]  bool aSelectLDSApplication,
                                    MulticastDelegate aChipOpenedCallback, [In]  IntPtr aParam, [In]  IntPtr aEvent, [In]  int aReaderIndex,
                                    [In]  TORRADOR.Readers.Modules.RF.PASSPORT_APPLICATION aApplication, [In] IntPtr aAuxiliaryData,
                                    [In]  IntPtr aRestrictedIdentificationData
                                   );

        /// <summary>
        /// Shares the application, auxiliary-data and restricted-identification tail of RFOpenEx
        /// but has none of the opening parameters.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFSelectApplication", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFSelectApplication([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking,
                                    MulticastDelegate aApplicationSelectedCallback, [In]  IntPtr aParam, [In]  IntPtr aEvent, [In]  int aReaderIndex,
                                    [In]  TORRADOR.Readers.Modules.RF.PASSPORT_APPLICATION aApplication, [In] IntPtr aAuxiliaryData,
                                    [In]  IntPtr aRestrictedIdentificationData
                                   );

        /// <summary>
        /// Binds the same TORRADORReader_RFOpenEx export as the earlier overload and differs only
        /// in the enum type of aApplication. C# picks the overload from the argument's enum type,
        /// and the native side receives just its underlying integer.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFOpenEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFOpenEx([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aBACString, [In]  TORRADOR.Readers.Modules.RF.AntennaMode aAntennaMode, [In]  int aMaxAPDUAttempts, [In]  int aDefaultChipBaudRate, [In, MarshalAs(UnmanagedType.I1)]  bool aSelectLDSApplication,
                                    MulticastDelegate aChipOpenedCallback, [In]  IntPtr aParam, [In]  IntPtr aEvent, [In]  int aReaderIndex,
                                    [In]  TORRADOR.Readers.Modules.RF.RF_APPLICATION_MODE aApplication, [In] IntPtr aAuxiliaryData,
                                    [In]  IntPtr aRestrictedIdentificationData
                                   );

        /// <summary>
        /// Same as RFOpen with aTimeoutMillisecs inserted before the callback, so a timeout of 5000
        /// is sent as the int 5000.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFWaitForOpen", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFWaitForOpen([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aBACString, [In]  TORRADOR.Readers.Modules.RF.AntennaMode aAntennaMode, [In]  int aMaxAPDUAttempts, [In]  int aDefaultChipBaudRate, [In, MarshalAs(UnmanagedType.I1)]  bool aSelectLDSApplication, [In]  int aTimeoutMillisecs,
                                    MulticastDelegate aChipOpenedCallback, [In]  IntPtr aParam, [In]  IntPtr aEvent, [In]  int aReaderIndex
                                   );

        /// <summary>
        /// Takes the RF_APPLICATION_MODE value as its last argument, without the auxiliary or
        /// restricted-identification pointers that RFOpenEx carries.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFWaitForOpenEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFWaitForOpenEx([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aBACString, [In]  TORRADOR.Readers.Modules.RF.AntennaMode aAntennaMode, [In]  int aMaxAPDUAttempts, [In]  int aDefaultChipBaudRate, [In, MarshalAs(UnmanagedType.I1)]  bool aSelectLDSApplication, [In]  int aTimeoutMillisecs,
                                    MulticastDelegate aChipOpenedCallback, [In]  IntPtr aParam, [In]  IntPtr aEvent, [In]  int aReaderIndex,
                                    [In]  TORRADOR.Readers.Modules.RF.RF_APPLICATION_MODE aApplication
                                   );

        /// <summary>
        /// The callback parameter is named aChipOpenedCallback here too. It follows the same
        /// lifetime rule as the other delegates.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFWaitForRemoval", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFWaitForRemoval([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  int aTimeoutMillisecs,
                                    MulticastDelegate aChipOpenedCallback, [In]  IntPtr aParam, [In]  IntPtr aEvent, [In]  int aReaderIndex
                                    );

        /// <summary>
        /// aItem is passed by value, so native code receives a copy. The file data comes back only
        /// through the data callback. RFValidateDataGroup and RFDecodeDataGroup below use the same
        /// shape.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFGetFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFGetFile([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, TORRADOR.Readers.Modules.RF.RFItem aItem, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFValidateDataGroup", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFValidateDataGroup([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, TORRADOR.Readers.Modules.RF.RFItem aItem, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFDecodeDataGroup", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFDecodeDataGroup([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, TORRADOR.Readers.Modules.RF.RFItem aItem, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        /// <summary>
        /// The plain form takes no item, while the Ex form below adds an RFItem for the security
        /// object. RFValidateSignedAttributes and its Ex form are split the same way.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFValidateSignature", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFValidateSignature([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFValidateSignatureEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFValidateSignatureEx([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, TORRADOR.Readers.Modules.RF.RFItem aSecurityObjectFile, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFValidateSignedAttributes", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFValidateSignedAttributes([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFValidateSignedAttributesEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFValidateSignedAttributesEx([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, TORRADOR.Readers.Modules.RF.RFItem aSecurityObjectFile, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        /// <summary>
        /// Status getters like this one return their value only through the data callback. The
        /// ErrorCode reports whether the request itself was accepted.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFGetAirBaudRate", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFGetAirBaudRate([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFGetBACStatus", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFGetBACStatus([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFGetSACStatus", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFGetSACStatus([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFGetChipId", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFGetChipId([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        /// <summary>
        /// No arguments; reports only through ErrorCode.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFResetPassport", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFResetPassport();

        /// <summary>
        /// The APDU travels as a pointer with its length by value. The response buffer pointer is
        /// passed by value, so native code writes into caller-owned memory. aResponseBufferLength
        /// carries that buffer's size in and is read back after the call.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFSendAPDU", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFSendAPDU([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  IntPtr aAPDU, [In]  int aAPDULength,
                                   IntPtr aResponseBuffer, [In, Out]  ref int aResponseBufferLength, [In]  IntPtr aEvent);

        /// <summary>
        /// Active and passive authentication checks and the signer-certificate validation below
        /// share the callback tail. The certificate Ex form adds an RFItem for the on-chip
        /// certificate file.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFCheckActiveAuthentication", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFCheckActiveAuthentication([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFCheckPassiveAuthentication", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFCheckPassiveAuthentication([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFValidateDocSignerCert", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFValidateDocSignerCert([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFValidateDocSignerCertEx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFValidateDocSignerCertEx([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, TORRADOR.Readers.Modules.RF.RFItem aOnChipCertFile, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        /// <summary>
        /// Registers a delegate with no aParam. If native code keeps it, the caller must hold the
        /// delegate referenced as for SetErrorHandler. The password and sign-request callback
        /// setters follow the same rule.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFSetCertificateCallback", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFSetCertificateCallback(MulticastDelegate aCertCallback);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_LL_SetRFPasswordCallback", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFSetRFPasswordCallback(MulticastDelegate aPasswordCallback);

        /// <summary>
        /// Registers a notification delegate together with an opaque aParam pointer. The same
        /// lifetime rule applies to the delegate.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFSetQueueFinishedNotification", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFSetQueueFinishedNotification(MulticastDelegate aNotifyCallback, [In]  IntPtr aParam);

        /// <summary>
        /// The APDU-time, bytes-read and authentication-status getters below report only through
        /// their data callbacks.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFGetChipApduTime", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFGetChipApduTime([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFGetChipBytesRead", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFGetChipBytesRead([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFGetChipAuthenticationStatus", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFGetChipAuthenticationStatus([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFGetTerminalAuthenticationStatus", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFGetTerminalAuthenticationStatus([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  IntPtr aParam, [In]  int aSequenceNum, [In]  IntPtr aEvent);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFSetSignRequestCallback", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFSetSignRequestCallback(MulticastDelegate aSignRequestCallback);

        /// <summary>
        /// The delegate parameter is named aEvemtCallback. It has no sequence-number argument,
        /// unlike the other callback-bearing RF bindings.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_RFPowerOff", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode RFPowerOff([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aEvemtCallback, [In]  IntPtr aParam, [In]  IntPtr aEvent);
        #endregion

        #region Swipe Module

        /// <summary>
        /// Registers both a data and an event delegate at initialisation. If native code keeps
        /// them, they must stay referenced for as long as the swipe subsystem can call them.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeInitialise", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SwipeInitialise(ref TORRADOR.Readers.Modules.Swipe.SwipeSettings aSwipeSettings, MulticastDelegate aDataCallback, MulticastDelegate aEventCallback, [In]  IntPtr aParam);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeShutdown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SwipeShutdown();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsSwipeInitialised", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsSwipeInitialised();

        /// <summary>
        /// Takes the fully qualified Swipe settings struct by reference, so changes made natively
        /// are visible afterwards.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeUpdateSettings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SwipeUpdateSettings(ref TORRADOR.Readers.Modules.Swipe.SwipeSettings aNewSettings);

        /// <summary>
        /// The RTE bindings below pass enum values by value as their underlying integers.
        /// OperateBuzzer's aTime is an unsigned int.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeRTE_EnableDevice", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SwipeRTE_EnableDevice(TORRADOR.Readers.Modules.Swipe.RTEProtocolDevice aDevice);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeRTE_DisableDevice", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SwipeRTE_DisableDevice(TORRADOR.Readers.Modules.Swipe.RTEProtocolDevice aDevice);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeRTE_Inquire", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SwipeRTE_Inquire(TORRADOR.Readers.Modules.Swipe.RTEProtocolDevice aDevice, TORRADOR.Readers.Modules.Swipe.RTEProtocolTrackValue aTracks);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeRTE_OperateLED", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SwipeRTE_OperateLED(TORRADOR.Readers.Modules.Swipe.RTEProtocolDevice aDevice, TORRADOR.Readers.Modules.Swipe.RTEProtocolLEDStatus aStatus, TORRADOR.Readers.Modules.Swipe.RTEProtocolLEDOperation aOperation);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeRTE_OperateBuzzer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SwipeRTE_OperateBuzzer(TORRADOR.Readers.Modules.Swipe.RTEProtocolBuzzerTone aTone, uint aTime);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_SwipeRTE_ResetDevice", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode SwipeRTE_ResetDevice(TORRADOR.Readers.Modules.Swipe.RTEProtocolDevice aDevice);

        #endregion

        #region UHF API
        /// <summary>
        /// Takes UHFSettings marked In and Out, so initialisation may rewrite the caller's struct.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFInitialise", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode UHFInitialise([In, Out] ref UHFSettings aUHFSettings);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFShutdown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode UHFShutdown();

        /// <summary>
        /// The managed name UHFIsInitialised differs from the export IsUHFInitialised. Renaming
        /// either side breaks the binding.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsUHFInitialised", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool UHFIsInitialised();

        /// <summary>
        /// Two overloads share the managed name UHFGetEPC. The second binds
        /// TORRADORReader_UHFWaitForEPC and adds an int timeout as its second argument. Passing a
        /// timeout, as in UHFGetEPC(true, 5000, ...), therefore calls the wait export instead.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFGetEPC", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode UHFGetEPC([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  System.IntPtr aCallbackParam, [In]  int aSequenceNum, [In]  System.IntPtr aEvent, MulticastDelegate aEventCallback);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFWaitForEPC", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode UHFGetEPC([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  int aTimeoutMillisecs , MulticastDelegate aDataCallback, [In]  System.IntPtr aCallbackParam, [In]  int aSequenceNum, [In]  System.IntPtr aEvent, MulticastDelegate aEventCallback);

        /// <summary>
        /// The same overload split as UHFGetEPC: this form binds UHFGetTagID, and the next, with an
        /// Int32 timeout second, binds UHFWaitForTagID. aUID is a raw pointer whose byte length
        /// travels in the unsigned aUIDLen.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFGetTagID", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode UHFGetTagID([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  System.IntPtr aCallbackParam, [In]  int aSequenceNum, [In]  System.IntPtr aEvent, MulticastDelegate aEventCallback,
                            [In]   System.IntPtr aUID, [In] uint aUIDLen);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFWaitForTagID", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode UHFGetTagID([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In] Int32 aTimeoutMillisecs, MulticastDelegate aDataCallback, [In]  System.IntPtr aCallbackParam, [In]  int aSequenceNum, [In]  System.IntPtr aEvent, MulticastDelegate aEventCallback,
                            [In]   System.IntPtr aUID, [In] uint aUIDLen);

        /// <summary>
        /// Memory-bank reads follow the same split. The overload with aTimeoutMillisecs second
        /// binds the UHFWaitForMemoryBankData export. aOffset and aByteCount are unsigned ints.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFGetMemoryBankData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode UHFGetMemoryBankData([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  TORRADOR.Readers.Modules.UHF.MemoryBank aMemoryBank, [In]  uint aOffset, [In]  uint aByteCount, MulticastDelegate aDataCallback, [In]  System.IntPtr aCallbackParam, [In]  int aSequenceNum, [In]  System.IntPtr aEvent, MulticastDelegate aEventCallback,
                            [In]   System.IntPtr aUID, [In] uint aUIDLen);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFWaitForMemoryBankData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode UHFGetMemoryBankData([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  int aTimeoutMillisecs,
                            [In]  TORRADOR.Readers.Modules.UHF.MemoryBank aMemoryBank, [In]  uint aOffset, [In]  uint aByteCount, MulticastDelegate aDataCallback, [In]  System.IntPtr aCallbackParam, [In]  int aSequenceNum, [In]  System.IntPtr aEvent, MulticastDelegate aEventCallback,
                            [In]   System.IntPtr aUID, [In] uint aUIDLen);

        /// <summary>
        /// Here the waiting form has its own managed name, UHFWaitForTagsInField, rather than an
        /// overload.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFGetTagsInField", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode UHFGetTagsInField([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, MulticastDelegate aDataCallback, [In]  System.IntPtr aCallbackParam, [In]  int aSequenceNum, [In]  System.IntPtr aEvent, MulticastDelegate aEventCallback);

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFWaitForTagsInField", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode UHFWaitForTagsInField([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking, [In]  int aTimeoutMillisecs, MulticastDelegate aDataCallback, [In]  System.IntPtr aCallbackParam, [In]  int aSequenceNum, [In]  System.IntPtr aEvent, MulticastDelegate aEventCallback);

        /// <summary>
        /// aUID and aUIDLen come before the callback here, whereas the other UHF bindings put them
        /// last.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_UHFGetMemoryFromMap", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode UHFGetMemoryFromMap([In, MarshalAs(UnmanagedType.I1)]  bool aBlocking,[In]   System.IntPtr aUID, [In] uint aUIDLen, MulticastDelegate aDataCallback, [In]  System.IntPtr aCallbackParam, [In]  int aSequenceNum, [In]  System.IntPtr aEvent, MulticastDelegate aEventCallback);
        #endregion UHF

        #region IDVRemote

        /// <summary>
        /// Initialise, shutdown, the one-byte state queries and cancel below make up the
        /// remote-verification lifecycle.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IDVRemoteInitialise", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode IDVRemoteInitialise();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IDVRemoteShutdown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode IDVRemoteShutdown();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsIDVRemoteInitialised", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsIDVRemoteInitialised();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsIDVRemoteActive", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsIDVRemoteActive();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IDVRemoteCancelQueue", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode IDVRemoteCancelQueue();

        /// <summary>
        /// Six image pointers come first: infrared, visible and ultraviolet, each front and rear.
        /// They are followed by the line array and its count, which must agree as in
        /// ImageLiteDataCapture. aAccessToken is a raw pointer the caller prepares. aTimeout is a
        /// plain int.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IDVRemoteDocumentVerify", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode IDVRemoteDocumentVerify([In, MarshalAs(UnmanagedType.I1)] bool aBlocking,
                                                    [In]  IntPtr aInputImageInfrared, [In]  IntPtr aInputImageVisible, [In]  IntPtr aInputImageUltraviolet,
                                                    [In]  IntPtr aInputImageInfraredRear, [In]  IntPtr aInputImageVisibleRear, [In]  IntPtr aInputImageUltravioletRear,
                                                    [In]  int aLineCount, IntPtr[] aLineData,
                                                    [In]  int aTimeout, ref DocProcessingSettings aDocProcessingSettings,
                                                    [In]  IntPtr aAccessToken, MulticastDelegate aDataCallback, [In]  IntPtr aParam,
                                                    [In]  int aSequenceNum, [In]  IntPtr aEvent);

        /// <summary>
        /// Each data buffer is a raw pointer followed by its int length, for example aDG01 with
        /// aDG01Length. The native side sees only the counts it is given.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IDVRemoteChipVerify", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode IDVRemoteChipVerify([In, MarshalAs(UnmanagedType.I1)] bool aBlocking,
                                                    [In] IntPtr aDG01, [In] int aDG01Length, [In] IntPtr aDG02, [In] int aDG02Length, [In] IntPtr aDG03, [In] int aDG03Length,
                                                    [In] IntPtr aEFCOM, [In] int aEFCOMLength, [In] IntPtr aSOD, [In] int aSODLength,
                                                    [In] int aTimeout, ref DocProcessingSettings aDocProcessingSettings,
                                                    [In] IntPtr aAccessToken, MulticastDelegate aDataCallback, [In] IntPtr aParam,
                                                    [In] int aSequenceNum, [In] IntPtr aEvent);

        /// <summary>
        /// Takes two visible-light face images plus the same timeout, settings, token and callback
        /// tail as the other remote verification calls.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IDVRemoteFaceMatch", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode IDVRemoteFaceMatch([In, MarshalAs(UnmanagedType.I1)] bool aBlocking,
                                                    [In]  IntPtr aInputImageVisiblePageFace, [In]  IntPtr aInputImageVisibleChipFace, [In]  int aTimeout,
                                                    ref DocProcessingSettings aDocProcessingSettings,
                                                    [In]  IntPtr aAccessToken, MulticastDelegate aDataCallback, [In]  IntPtr aParam,
                                                    [In]  int aSequenceNum, [In]  IntPtr aEvent);

        /// <summary>
        /// Face matching has its own initialise, shutdown and state query, separate from the
        /// remote-verification lifecycle above.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_FaceMatchInitialise", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode FaceMatchInitialise();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_FaceMatchShutdown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern ErrorCode FaceMatchShutdown();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_IsFaceMatchInitialised", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool IsFaceMatchInitialised();
        #endregion

        #region Document Throughput
        /// <summary>
        /// These document-handling bindings are void or return a bare int, so none of them reports
        /// success or failure to the caller.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_InsertDocument", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void InsertDocument();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_EjectDocument", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void EjectDocument();

        /// <summary>
        /// Returns the count directly. ClearDocumentCounter below takes nothing and returns
        /// nothing.
        /// </summary>
        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_GetDocumentCount", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int GetDocumentCount();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_ClearDocumentCounter", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ClearDocumentCounter();

        [DllImport("TORRADORReaderLowLevelAPI", EntryPoint = "TORRADORReader_DocumentProcessingComplete", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DocumentProcessingComplete();
        #endregion
    }

}
