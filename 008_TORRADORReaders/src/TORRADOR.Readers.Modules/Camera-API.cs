/*
 * Static front for the camera functions of LowLevelAPI. Each method converts managed arguments
 * into the forms the native side takes: a bool becomes a byte, a WaitHandle becomes a raw handle
 * or IntPtr.Zero, and typed delegates become MulticastDelegate. Settings and position structs go
 * through by ref, so whatever the native call writes into them is visible to the caller
 * afterwards. The detect, locate and snapshot calls take an aBlocking flag, and most of them also
 * take an optional wait handle and callbacks. Null callbacks and events are always forwarded as
 * null or zero rather than rejected.
 */
namespace TORRADOR.Readers.Modules
{
    using System;
    using System.Threading;
    using TORRADOR.Readers;
    using TORRADOR.Readers.FullPage;
    using TORRADOR.Readers.FullPage.LowLevel;
    using TORRADOR.Readers.Interop;

    /// <summary>
    /// Holds only static methods, constants and an enum, and keeps no state of its own between
    /// calls.
    /// </summary>
    public class Camera
    {
        public enum AmbientRemovalMethod : int
        {
            MRAS_NO_AMBIENT_REMOVAL                 = 0,       // Do not remove ambient light
            MRAS_BASIC_AMBIENT_REMOVAL              = 1,       // Remove ambient light based on median pixel values (old method)
            MRAS_POSTGAIN_AMBIENT_REMOVAL           = 2,       // Remove post-gain ambient light based on median pixel values for the PL and painted document
            MRAS_HARDWARE_AMBIENT_REMOVAL           = 3,       // Remove ~13Klx of ambient light using the hardware cage
            MRAS_HARDWARE_AMBIENT_REMOVAL_MEDIUM    = 4,       // Remove ~21Klx of ambient light using the hardware cage
            MRAS_HARDWARE_AMBIENT_REMOVAL_EXTREME   = 5        // Remove ~29Klx of ambient light using the hardware cage
        }

        /// <summary>
        /// Light flags are bits in one int, so sources combine with |; for example, LIGHT_RED |
        /// LIGHT_UV gives 0x21.
        /// </summary>
        public const int LIGHT_RED   = 0x1;
        public const int LIGHT_GREEN = 0x2;
        public const int LIGHT_BLUE  = 0x4;
        public const int LIGHT_IRFULL  = 0x8;
        public const int LIGHT_IRPART = 0x10;
        public const int LIGHT_UV    = 0x20;

        /// <summary>
        /// LIGHT_WHITE is 0x7 (the red, green and blue bits together) and LIGHT_IR is 0x18 (both IR
        /// bits).
        /// </summary>
        public const int LIGHT_WHITE = LIGHT_RED | LIGHT_GREEN | LIGHT_BLUE;
        public const int LIGHT_IR = LIGHT_IRFULL | LIGHT_IRPART;

        /// <summary>
        /// The coaxial flags sit at 0x40 and 0x80, above LIGHT_UV, so they can be OR-ed with the
        /// other light flags without overlapping any of them.
        /// </summary>
        public const int LIGHT_COAX_VIS = 0x80;
        public const int LIGHT_COAX_IR = 0x40;

        /// <summary>
        /// Bank flags form a separate bit set for the aLightingBanks argument of TakeSnapshot;
        /// their values overlap the light flags, so each set belongs only in its own argument.
        /// </summary>
        public const int LIGHT_BANK_LEFT  = 0x1;
        public const int LIGHT_BANK_FRONT = 0x2;
        public const int LIGHT_BANK_ROGJT = 0x4;
        public const int LIGHT_BANK_BACK  = 0x8;
        /// <summary>
        /// 0xf is all four bank bits OR-ed together.
        /// </summary>
        public const int LIGHT_BANK_ALL   = 0xf;

	    /// <summary>
	    /// aSettings goes by ref, so the native initialise can both read it and write values back
	    /// into it.
	    /// </summary>
	    public static ErrorCode Initialise(
            ref CameraSettings aSettings, 
            string             aReaderDir,
            bool               aStartSuspended)
	    {
            // The native call takes the flag as a byte: 1 to start suspended, 0 otherwise.
            byte lStartSuspended = 0;
            if (aStartSuspended)
                lStartSuspended = 1;

		    return LowLevelAPI.CameraInitialise(ref aSettings,
                aReaderDir, 
                lStartSuspended);
	    }

	    public static ErrorCode Shutdown()
	    {
		    return LowLevelAPI.CameraShutdown();
	    }

	    /// <summary>
	    /// Resume takes the settings by ref again, so they are handed to the native side once more
	    /// at this point.
	    /// </summary>
	    public static ErrorCode Resume(ref CameraSettings aSettings)
	    {
		    return LowLevelAPI.CameraResume(ref aSettings);
	    }

	    public static ErrorCode Suspend()
	    {
		    return LowLevelAPI.CameraSuspend();
	    }

	    public static void TurnOffIllum()
	    {
		    LowLevelAPI.TurnOffIllum();
	    }

	    /// <summary>
	    /// Forwards every argument to LowLevelAPI.CameraDetectDocument after converting the four
	    /// callbacks and the event; any of those may be null.
	    /// </summary>
	    public static ErrorCode DetectDocument(bool                         aBlocking,
							                   bool                         aUseUV, 
							                   bool                         aQA,
						                       ref  Box                     aDocPosition, 
							                   ref  CameraSettings          aCamSettings,
							                   ref  OCRUserSettings         aOCRUserSettings, 
							                   ref  DocDetectSettings       aDocDetectSettings,
							                   EventDelegate                aDocFoundCallback,
							                   EventDelegate                aDocRemovedCallback,
							                   ValidateDocPositionDelegate  aValidateDocPosCallback,
							                   ReaderDocumentDetectionDelegate aReaderDocumentDetectionCallback, 
							                   bool                        aDetectImage,
							                   IntPtr                      aParam,
							                   System.Threading.WaitHandle aEvent,
							                   ref  DocPositionSettings    aDocPosSettings, 
							                   ref  ImgSettings            aImgSettings,
							                   int                         aFlashIllum)
	    {
            // Setup delegates
            System.MulticastDelegate lDocFoundCallback = null;
            // Each typed delegate is widened to MulticastDelegate to fit the LowLevelAPI
            // signature; a null argument stays null.
            if (aDocFoundCallback != null)
                lDocFoundCallback = aDocFoundCallback;

            System.MulticastDelegate lDocRemovedCallback = null;
            if (aDocRemovedCallback != null)
                lDocRemovedCallback = aDocRemovedCallback;

            System.MulticastDelegate lValidateDocPosCallback = null;
            if (aValidateDocPosCallback != null)
                lValidateDocPosCallback = aValidateDocPosCallback;

            System.MulticastDelegate lReaderDocumentDetectionCallback = null;
            if (aReaderDocumentDetectionCallback != null)
                lReaderDocumentDetectionCallback = aReaderDocumentDetectionCallback;

            // Setup wait handle
            System.IntPtr h_Event  = System.IntPtr.Zero;
            // A null event becomes IntPtr.Zero. DangerousGetHandle adds no reference to the
            // handle, so aEvent must not be disposed while the native side may still signal it.
            if (aEvent != null)
                h_Event = aEvent.SafeWaitHandle.DangerousGetHandle();

            // The ref structs pass straight through, so aDocPosition and the settings hold
            // whatever the native call writes back into them.
            return LowLevelAPI.CameraDetectDocument(
                aBlocking, 
                aUseUV, 
                aQA, 
                ref aDocPosition, 
                ref aCamSettings, 
                ref aOCRUserSettings, 
                ref aDocDetectSettings, 
                lDocFoundCallback, 
                lDocRemovedCallback, 
                lValidateDocPosCallback,
                lReaderDocumentDetectionCallback, 
                aDetectImage, 
                aParam,
                h_Event,
                ref aDocPosSettings, 
                ref aImgSettings, 
                aFlashIllum);
	    }

	    /// <summary>
	    /// Unlike DetectDocument, this takes no callbacks and reports its result through aDocFound
	    /// and aDocPosition.
	    /// </summary>
	    public static ErrorCode LocateDocument(bool                          aUseUV, 
								               bool                          aQA,
					                           ref  Box                      aDocPosition, 
								               ref  bool                     aDocFound, 
								               ref  CameraSettings           aCamSettings, 
								               ref  OCRUserSettings          aOCRUserSettings, 
								               ref  DocDetectSettings        aDocDetectSettings, 
								               bool                          aBlocking, 
								               WaitHandle                    aEvent,
								               ref  DocPositionSettings      aDocPosSettings,
								               ref  ImgSettings              aImgSettings)
	    {
            // Setup wait handle
            IntPtr h_Event  = System.IntPtr.Zero;
            // Same event conversion as in DetectDocument: null maps to IntPtr.Zero.
            if (aEvent != null)
                h_Event = aEvent.SafeWaitHandle.DangerousGetHandle();

            return LowLevelAPI.LocateDocument(
                aUseUV, 
                aQA, 
                ref aDocPosition, 
                ref aDocFound, 
                ref aCamSettings,
                ref aOCRUserSettings, 
                ref aDocDetectSettings, 
                aBlocking, 
                h_Event,
                ref aDocPosSettings,
                ref aImgSettings);
	    }

	    /// <summary>
	    /// Two-sided form of DetectDocument: a second Box and a second DocPositionSettings carry
	    /// side 2, and the delegate and handle conversions are the same.
	    /// </summary>
	    public static ErrorCode DetectDocumentTwoSided(bool                        aBlocking,
							                           bool                        aUseUV, 
							                           bool                        aQA,
						                               ref  Box                    aDocPosition,
						                               ref  Box                    aDocPositionSide2, 
							                           ref  CameraSettings         aCamSettings,
							                           ref  OCRUserSettings        aOCRUserSettings, 
							                           ref  DocDetectSettings      aDocDetectSettings,
							                           EventDelegate               aDocFoundCallback,
							                           EventDelegate               aDocRemovedCallback, 
							                           ValidateDocPositionDelegate aValidateDocPosCallback,
							                           ReaderDocumentDetectionDelegate  aReaderDocumentDetectionCallback, 
							                           bool                        aDetectImage, 
							                           System.IntPtr               aParam,
							                           System.Threading.WaitHandle aEvent,
							                           ref  DocPositionSettings    aDocPosSettings,
							                           ref  DocPositionSettings    aDocPosSettingsSide2, 
							                           ref  ImgSettings            aImgSettings,
							                           int                         aFlashIllum)
	    {
            // Setup delegates
            System.MulticastDelegate lDocFoundCallback = null;
            if (aDocFoundCallback != null)
                lDocFoundCallback = aDocFoundCallback;

            System.MulticastDelegate lDocRemovedCallback = null;
            if (aDocRemovedCallback != null)
                lDocRemovedCallback = aDocRemovedCallback;

            System.MulticastDelegate lValidateDocPosCallback = null;
            if (aValidateDocPosCallback != null)
                lValidateDocPosCallback = aValidateDocPosCallback;

            System.MulticastDelegate lReaderDocumentDetectionCallback = null;
            if (aReaderDocumentDetectionCallback != null)
                lReaderDocumentDetectionCallback = aReaderDocumentDetectionCallback;

            // Setup wait handle
            System.IntPtr h_Event  = System.IntPtr.Zero;
            if (aEvent != null)
                h_Event = aEvent.SafeWaitHandle.DangerousGetHandle();

            // The argument order must match the LowLevelAPI declaration exactly, with each side-2
            // value placed right after its side-1 partner.
            return LowLevelAPI.CameraDetectDocumentTwoSided(
                aBlocking, 
                aUseUV, 
                aQA, 
                ref aDocPosition,  
                ref aDocPositionSide2, 
                ref aCamSettings,
                ref aOCRUserSettings, 
                ref aDocDetectSettings, 
                lDocFoundCallback, 
                lDocRemovedCallback, 
                lValidateDocPosCallback,
                lReaderDocumentDetectionCallback, 
                aDetectImage, 
                aParam,
                h_Event,
                ref aDocPosSettings, 
                ref aDocPosSettingsSide2,
                ref aImgSettings, 
                aFlashIllum);
	    }

	    /// <summary>
	    /// Two-sided form of LocateDocument; it has a second Box and settings for side 2, but only
	    /// one aDocFound flag for both sides.
	    /// </summary>
	    public static ErrorCode LocateDocumentTwoSided(bool                        aUseUV, 
								         bool                        aQA,
					                     ref  Box                    aDocPosition, 
					                     ref  Box                    aDocPositionSide2, 
								         ref  bool                   aDocFound, 
								         ref  CameraSettings         aCamSettings, 
								         ref  OCRUserSettings        aOCRUserSettings, 
								         ref  DocDetectSettings      aDocDetectSettings, 
								         bool                        aBlocking, 
								         WaitHandle                  aEvent,
								         ref  DocPositionSettings    aDocPosSettings,
								         ref  DocPositionSettings    aDocPosSettingsSide2,
								         ref  ImgSettings            aImgSettings)
	    {
            // Setup wait handle
            IntPtr h_Event  = System.IntPtr.Zero;
            // A null event again becomes IntPtr.Zero.
            if (aEvent != null)
                h_Event = aEvent.SafeWaitHandle.DangerousGetHandle();

            return LowLevelAPI.LocateDocumentTwoSided(
                aUseUV, 
                aQA, 
                ref aDocPosition, 
                ref aDocPositionSide2, 
                ref aDocFound, 
                ref aCamSettings,
                ref aOCRUserSettings, 
                ref aDocDetectSettings, 
                aBlocking, 
                h_Event,
                ref aDocPosSettings,
                ref aDocPosSettingsSide2,
                ref aImgSettings);
        }

	    /// <summary>
	    /// aLight is meant for LIGHT_ flags and aLightingBanks for LIGHT_BANK_ flags. For example,
	    /// LIGHT_WHITE with LIGHT_BANK_LEFT | LIGHT_BANK_BACK passes 0x7 and 0x9. aParam and
	    /// aSequenceNum go through to the native call untouched.
	    /// </summary>
	    public static ErrorCode TakeSnapshot( bool                          aBlocking, 
					                          int                           aLight, 
					                          int                           aLightingBanks,
					                          ref  BrightnessSettings       aBrightnessSettings, 
					                          ref  CameraSettings           aCamSettings, 
					                          DataDelegate                  aDataCallback, 
					                          System.IntPtr                 aParam,
					                          int                           aSequenceNum,
					                          System.Threading.WaitHandle   aEvent)
	    {
            // Setup wait handle
            System.IntPtr h_Event  = System.IntPtr.Zero;
            if (aEvent != null)
                h_Event = aEvent.SafeWaitHandle.DangerousGetHandle();

            // Setup delegate
            System.MulticastDelegate lDataCallback = null;
            // A null aDataCallback stays null; otherwise it is widened to MulticastDelegate for
            // the native signature.
            if (aDataCallback != null)
                lDataCallback = aDataCallback;

            return LowLevelAPI.CameraTakeSnapshot( 
                aBlocking, 
                aLight,
                aLightingBanks, 
                ref aBrightnessSettings, 
                ref aCamSettings, 
                lDataCallback, 
                aParam,
                aSequenceNum,  
                h_Event );
	    }

	    /// <summary>
	    /// IsInitialised, IsSuspended and IsActive each return what LowLevelAPI reports at the
	    /// moment of the call; nothing is cached here.
	    /// </summary>
	    public static bool IsInitialised()
	    {
		    return LowLevelAPI.IsCameraInitialised();
	    }

	    public static bool IsSuspended()
	    {
		    return LowLevelAPI.IsCameraSuspended();
	    }

	    public static bool IsActive()
	    {
		    return LowLevelAPI.IsCameraActive();
	    }

	    /// <summary>
	    /// Returns the native ErrorCode unchanged.
	    /// </summary>
	    public static ErrorCode CancelQueue()
	    {
		    return LowLevelAPI.CameraCancelQueue();
	    }

	    /// <summary>
	    /// aEnabled selects on or off; the event may be null and is converted the same way as in
	    /// the other methods.
	    /// </summary>
	    public static ErrorCode EnableUV(bool aBlocking, bool aEnabled, System.Threading.WaitHandle aEvent)
	    {
		    System.IntPtr h_Event  = System.IntPtr.Zero; 
		    if (aEvent!=null)
			    h_Event = aEvent.SafeWaitHandle.DangerousGetHandle();

		    return LowLevelAPI.EnableUV(aBlocking, aEnabled, h_Event);
	    }

	    /// <summary>
	    /// Both arguments go by ref; the warm-up time comes back through aWarmupTime, alongside the
	    /// returned ErrorCode.
	    /// </summary>
	    public static ErrorCode GetUVWarmupTime(ref CameraSettings aSettings, ref int aWarmupTime)
	    {
		    return LowLevelAPI.GetUVWarmupTime(ref aSettings, ref aWarmupTime);
	    }

	    public static int GetUVEnabledTime()
	    {
		    return LowLevelAPI.GetUVEnabledTime();
	    }

	    /// <summary>
	    /// aEnabled is passed straight to LowLevelAPI with no conversion.
	    /// </summary>
	    public static ErrorCode EnableTwainScanners(bool aEnabled)
	    {
		    return LowLevelAPI.EnableTwainScanners(aEnabled);
	    }
    }
}
