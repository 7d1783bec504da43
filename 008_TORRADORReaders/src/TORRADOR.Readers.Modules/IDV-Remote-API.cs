/*
 * Static front for the IDV remote calls of LowLevelAPI. The three verify methods share one
 * pattern. They convert the wait handle and data callback, then pin any managed strings or byte
 * arrays so their addresses stay fixed. The native call runs inside try, and every pin is passed
 * to Marshaller.FreeGCHandles in finally, so the release runs even if the call throws. A null
 * access token is sent as IntPtr.Zero instead of a pinned string.
 */
namespace TORRADOR.Readers.Modules
{
    using System;
    using System.Runtime.InteropServices;
    using TORRADOR.Readers;
    using TORRADOR.Readers.FullPage;
    using TORRADOR.Readers.FullPage.LowLevel;
    using TORRADOR.Readers.Interop;

    /// <summary>
    /// Keeps no state of its own. The light and bank constants carry the same values as Camera's,
    /// so a flag taken from either class sets the same bits.
    /// </summary>
    public class IDVRemote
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
        /// The light flags combine with |: LIGHT_WHITE is 0x7 and LIGHT_IR is 0x18.
        /// </summary>
        public const int LIGHT_RED   = 0x1;
        public const int LIGHT_GREEN = 0x2;
        public const int LIGHT_BLUE  = 0x4;
        public const int LIGHT_IRFULL  = 0x8;
        public const int LIGHT_IRPART = 0x10;
        public const int LIGHT_UV    = 0x20;

        public const int LIGHT_WHITE = LIGHT_RED | LIGHT_GREEN | LIGHT_BLUE;
        public const int LIGHT_IR = LIGHT_IRFULL | LIGHT_IRPART;

        public const int LIGHT_COAX_VIS = 0x80;
        public const int LIGHT_COAX_IR = 0x40;

        /// <summary>
        /// Bank flags are a separate bit set; LIGHT_BANK_ALL (0xf) is all four of them.
        /// </summary>
        public const int LIGHT_BANK_LEFT  = 0x1;
        public const int LIGHT_BANK_FRONT = 0x2;
        public const int LIGHT_BANK_ROGJT = 0x4;
        public const int LIGHT_BANK_BACK  = 0x8;
        public const int LIGHT_BANK_ALL   = 0xf;

	    /// <summary>
	    /// Takes no settings, unlike Camera.Initialise.
	    /// </summary>
	    public static ErrorCode Initialise()
	    {
		    return LowLevelAPI.IDVRemoteInitialise();
	    }

	    public static ErrorCode Shutdown()
	    {
		    return LowLevelAPI.IDVRemoteShutdown();
	    }

	    public static bool IsInitialised()
	    {
		    return LowLevelAPI.IsIDVRemoteInitialised();
	    }

	    public static bool IsActive()
	    {
		    return LowLevelAPI.IsIDVRemoteActive();
	    }

	    public static ErrorCode CancelQueue()
	    {
		    return LowLevelAPI.IDVRemoteCancelQueue();
	    }
	    
	    /// <summary>
	    /// The six image handles pass through untouched; only the access token and up to three text
	    /// lines need marshalling here.
	    /// </summary>
	    public static ErrorCode IDVRemoteDocumentVerify(
            bool                                aBlocking,
            System.IntPtr                       aInputImageInfrared,
            System.IntPtr                       aInputImageVisible,
            System.IntPtr                       aInputImageUltraviolet,
            System.IntPtr                       aInputImageInfraredRear,
            System.IntPtr                       aInputImageVisibleRear,
            System.IntPtr                       aInputImageUltravioletRear,
            Int32                               aLineCount,
            String[]                            aLineData,
            Int32                               aTimeout,
		    ref DocProcessingSettings           aDocProcessingSettings,
            String                              aAccessToken,
            DataDelegate                        aDataCallback,
            System.IntPtr                       aParam,
            int                                 aSequenceNum,
            System.Threading.WaitHandle         aEvent)
	    {
            // This start value is overwritten by the native call's result. If that call throws,
            // finally still runs and the exception propagates, so this value is never returned in
            // that case.
            ErrorCode ErrCode = ErrorCode.NO_ERROR_OCCURRED;

            // Setup wait handle
            System.IntPtr h_Event = IntPtr.Zero;
            // A null event becomes IntPtr.Zero; DangerousGetHandle adds no reference, so aEvent
            // must stay undisposed while it may still be signalled.
            if (aEvent != null)
                h_Event = aEvent.SafeWaitHandle.DangerousGetHandle();

            // Setup delegates
            System.MulticastDelegate lDataCallback = null;
            if (aDataCallback != null)
                lDataCallback = aDataCallback;

            // A default GCHandle has IsAllocated false, which later selects IntPtr.Zero and skips
            // freeing when no token was given.
            GCHandle pinnedAccessToken = new GCHandle();

            // CodesExample : declare an array of pinned handles
            GCHandle[] pinnedArrayLineData = new GCHandle[3];

            // CodesExample : declare an array to store in managed data
            System.IntPtr[] lpData = new System.IntPtr[3];

            // prepare AccessToken string
            if (null != aAccessToken) pinnedAccessToken = Marshaller.CreatePinnedAnsiString(aAccessToken);

            // prepare string array 
            if (aLineCount >= 1)
            {
                // Each line is pinned as an ANSI string and its address is stored in lpData. The
                // pin keeps that address valid for the duration of the native call.
                pinnedArrayLineData[0] = Marshaller.CreatePinnedAnsiString(aLineData[0]);
                lpData[0] = ((GCHandle)pinnedArrayLineData[0]).AddrOfPinnedObject();
            }

            if (aLineCount >= 2)
            {
                pinnedArrayLineData[1] = Marshaller.CreatePinnedAnsiString(aLineData[1]);
                lpData[1] = ((GCHandle)pinnedArrayLineData[1]).AddrOfPinnedObject();
            }

            if (aLineCount >= 3)
            {
                pinnedArrayLineData[2] = Marshaller.CreatePinnedAnsiString(aLineData[2]);
                lpData[2] = ((GCHandle)pinnedArrayLineData[2]).AddrOfPinnedObject();
            }

            // The pins are taken before try, so the finally block below covers every one of them,
            // including when the native call throws.
            try
            {
                // lpData always has three slots; aLineCount tells the native side how many of them
                // are filled.
                ErrCode = LowLevelAPI.IDVRemoteDocumentVerify(
                    aBlocking,
                    aInputImageInfrared,
                    aInputImageVisible,
                    aInputImageUltraviolet,
                    aInputImageInfraredRear,
                    aInputImageVisibleRear,
                    aInputImageUltravioletRear,
                    aLineCount,
                    lpData,
                    aTimeout,
                    ref aDocProcessingSettings,
                    pinnedAccessToken.IsAllocated ? pinnedAccessToken.AddrOfPinnedObject() : IntPtr.Zero,
                    lDataCallback,
                    aParam,
                    aSequenceNum, 
                    h_Event);
            }
            finally
            {
                // Each handle is freed under the same test used when it was pinned, so a default,
                // unallocated handle is never passed for freeing.
                if (pinnedAccessToken.IsAllocated)
                   Marshaller.FreeGCHandles(pinnedAccessToken);

                // The line handles are released under the same aLineCount thresholds that pinned
                // them.
                if (aLineCount >= 1)
                    Marshaller.FreeGCHandles(pinnedArrayLineData[0]);

                if (aLineCount >= 2)
                    Marshaller.FreeGCHandles(pinnedArrayLineData[1]);

                if (aLineCount >= 3)
                   Marshaller.FreeGCHandles(pinnedArrayLineData[2]);
            }

            // Returns the native call's code.
            return ErrCode;
	    }
	    
	    /// <summary>
	    /// Each of the five byte arrays is pinned and sent to the native side as an address plus a
	    /// length.
	    /// </summary>
	    public static ErrorCode IDVRemoteChipVerify(
            bool                                aBlocking,
            byte[]                              aDG01,
            byte[]                              aDG02,
            byte[]                              aDG03,
            byte[]                              aEFCOM,
            byte[]                              aSOD,    
            Int32                               aTimeout,
		    ref DocProcessingSettings           aDocProcessingSettings,
            String                              aAccessToken,
            DataDelegate                        aDataCallback,
            System.IntPtr                       aParam,
            int                                 aSequenceNum,
            System.Threading.WaitHandle         aEvent)
	    {
            ErrorCode ErrCode = ErrorCode.NO_ERROR_OCCURRED;

            // Setup wait handle
            System.IntPtr h_Event = IntPtr.Zero;
            if (aEvent != null)
                h_Event = aEvent.SafeWaitHandle.DangerousGetHandle();

            // Setup delegates
            System.MulticastDelegate lDataCallback = null;
            if (aDataCallback != null)
                lDataCallback = aDataCallback;

            // Stays unallocated unless a token is given; that state decides both the pointer sent
            // and whether it is freed.
            GCHandle pinnedAccessToken = new GCHandle();

            // array of byte marshalling based on https://www.codeproject.com/articles/8902/marshalling-structures-to-unmanaged-code

            // prepare byte arrays
            GCHandle h1 = GCHandle.Alloc(aDG01, GCHandleType.Pinned);
            // All five arrays are pinned before the try, and their handles are released together
            // in a single call in finally.
            GCHandle h2 = GCHandle.Alloc(aDG02, GCHandleType.Pinned);
            GCHandle h3 = GCHandle.Alloc(aDG03, GCHandleType.Pinned);
            GCHandle h4 = GCHandle.Alloc(aEFCOM, GCHandleType.Pinned);
            GCHandle h5 = GCHandle.Alloc(aSOD, GCHandleType.Pinned);

            // prepare AccessToken string
            if (null != aAccessToken) pinnedAccessToken = Marshaller.CreatePinnedAnsiString(aAccessToken);

            try
            {
                // A null array is sent with length 0. For example, a 1024-byte aSOD goes as the
                // address of its first byte together with 1024.
                ErrCode = LowLevelAPI.IDVRemoteChipVerify(aBlocking, 
                    h1.AddrOfPinnedObject(), aDG01 == null ? 0 : aDG01.Length,
                    h2.AddrOfPinnedObject(), aDG02 == null ? 0 : aDG02.Length,
                    h3.AddrOfPinnedObject(), aDG03 == null ? 0 : aDG03.Length,
                    h4.AddrOfPinnedObject(), aEFCOM == null ? 0 : aEFCOM.Length,
                    h5.AddrOfPinnedObject(), aSOD == null ? 0 : aSOD.Length,
                    aTimeout,
                    ref aDocProcessingSettings,
                    pinnedAccessToken.IsAllocated ? pinnedAccessToken.AddrOfPinnedObject() : IntPtr.Zero,
                    lDataCallback,
                    aParam,
                    aSequenceNum, 
                    h_Event);
            }
            finally
            {
                // Freed only if allocated, matching the null check when it was pinned.
                if (pinnedAccessToken.IsAllocated)
                    Marshaller.FreeGCHandles(pinnedAccessToken);

                Marshaller.FreeGCHandles(h1, h2, h3, h4, h5);
            }

            return ErrCode;
	    }
	    
	    /// <summary>
	    /// Both face images are already native handles and pass through untouched, so only the
	    /// access token needs pinning here.
	    /// </summary>
	    public static ErrorCode IDVRemoteFaceMatch(
            bool                                aBlocking,
            System.IntPtr                       aInputImageVisiblePageFace,
            System.IntPtr                       aInputImageVisibleChipFace,
            Int32                               aTimeout,
		    ref DocProcessingSettings           aDocProcessingSettings,
            String                              aAccessToken,
            DataDelegate                        aDataCallback,
            System.IntPtr                       aParam,
            int                                 aSequenceNum,
            System.Threading.WaitHandle         aEvent)
	    {
            ErrorCode ErrCode = ErrorCode.NO_ERROR_OCCURRED;

            // Setup wait handle
            System.IntPtr h_Event = IntPtr.Zero;
            // Same event conversion as in the other verify methods: null maps to IntPtr.Zero.
            if (aEvent != null)
                h_Event = aEvent.SafeWaitHandle.DangerousGetHandle();

            // Setup delegates
            System.MulticastDelegate lDataCallback = null;
            if (aDataCallback != null)
                lDataCallback = aDataCallback;

            // Default, unallocated handle; it is pinned only when aAccessToken is not null.
            GCHandle pinnedAccessToken = new GCHandle();

            // prepare AccessToken string
            if (null != aAccessToken) pinnedAccessToken = Marshaller.CreatePinnedAnsiString(aAccessToken);

            try
            {
                ErrCode = LowLevelAPI.IDVRemoteFaceMatch(
                    aBlocking,
                    aInputImageVisiblePageFace,
                    aInputImageVisibleChipFace,
                    aTimeout,
                    ref aDocProcessingSettings,
                    pinnedAccessToken.IsAllocated ? pinnedAccessToken.AddrOfPinnedObject() : IntPtr.Zero,
                    lDataCallback,
                    aParam,
                    aSequenceNum, 
                    h_Event);
            }
            finally
            {
                // Releases the token pin even when the native call throws.
                if (pinnedAccessToken.IsAllocated)
                    Marshaller.FreeGCHandles(pinnedAccessToken);
            }

            // Returns the native call's code.
            return ErrCode;
	    }
    }
}
