using System;
using System.Runtime.InteropServices;
using TORRADOR.Readers.FullPage;
using DH = TORRADOR.Readers.Interop.Marshaller;
using LLAPI = TORRADOR.Readers.Interop.LowLevelAPI;

namespace TORRADOR.Readers.Modules
{
#if S94
	/// <summary>
	/// This module contains the full page image processing functions.
	/// </summary>
	/// <remarks>
	/// The purpose of the image processing module is to perform image treatment
	/// operations such as cropping, despeckle, sharpening, normalising etc. These
	/// functions are typically applied to a source image prior to OCR.
	/// 
	/// Image is 24 bit colour contained within a .Net Bitmap object.
	/// 
	/// This module does NOT require licensing.
	/// </remarks>
#endif
	public class Imaging
	{
#region Constants

		/// <summary>
		/// No flags.
		/// </summary>
		public const int PP_NONE = 0x0000;
		/// <summary>
		/// CFA Demosaic required.
		/// </summary>
		public const int PP_DEMOSAIC = 0x0001;
		/// <summary>
		/// Normalise image.
		/// </summary>
		public const int PP_NORMALISE = 0x0002;
		/// <summary>
		/// Currently Unused. Smaller image size processing required.
		/// </summary>
		public const int PP_SMALL = 0x0004;
		/// <summary>
		/// Crop to document boundary.
		/// </summary>
		public const int PP_CROP = 0x0008;
		/// <summary>
		/// Rotate by 90 degrees.
		/// </summary>
		public const int PP_ROTATE = 0x0010;
		/// <summary>
		/// Debarrel distortion correction.
		/// </summary>
		public const int PP_DEBARREL = 0x0020;
		/// <summary>
		/// Changes the coordinates of the Doc Detect to Left Top = 0,0.
		/// </summary>
		public const int PP_RELOCATEDOCUMENT = 0x0040;
		/// <summary>
		/// Sharpen output image.
		/// </summary>
		public const int PP_SHARPEN = 0x0080;
		/// <summary>
		/// Produce a Fullgrey grayscale output image.
		/// </summary>
		public const int PP_FULLGREY = 0x0100;
		/// <summary>
		/// Applies linear Gamma correction to output image.
		/// </summary>
		public const int PP_GAMMA = 0x0200;
		/// <summary>
		/// Apply contrast adjustment.
		/// </summary>
		public const int PP_CONTRAST = 0x0400;
		/// <summary>
		/// Apply Colour Hue adjustment.
		/// </summary>
		public const int PP_COLOURHUE = 0x0800;
		/// <summary>
		/// Enhance output image edges.
		/// </summary>
		public const int PP_EDGE_ENHANCE = 0x1000;
		/// <summary>
		/// Perform a true colour sensor capture (Currently customer specific.
		/// </summary>
		public const int PP_TRUE_COLOUR = 0x2000;
		/// <summary>
		/// This controls whether the OCR bands are split apart.
		/// </summary>
		public const int PP_SPLIT = 0x4000;

#endregion

#region Methods

#if S94
		/// <summary>
		/// This method converts the result of ImageCropToCodeLine, to a .Net Bitmap.
		/// </summary>
		/// <param name="aPtr">The pointer to result of ImageCropToCodeLine BitMap.</param>
		/// <returns>returns a bitmap object containing full page documnet</returns>
#endif
		public static System.Drawing.Bitmap PtrToBitmap(IntPtr aPtr)
		{
			BitmapUnmanaged unmanaged = (BitmapUnmanaged)Marshal.PtrToStructure(aPtr, typeof(BitmapUnmanaged));
			bool inManagedCode = true;
			Type monoRuntime = Type.GetType("Mono.Runtime");
			if (monoRuntime != null)
			{
				inManagedCode = false;
			}
			Microsoft.Interop.GdiPlus.Bitmap b = new Microsoft.Interop.GdiPlus.Bitmap();
			b.vTable = unmanaged.vTable;
			b.nativeImage = unmanaged.nativeImage;
			b.loadStatus = unmanaged.loadStatus;
			b.lastResult = unmanaged.lastResult;
			if (!inManagedCode)
			{
				b.nativeImage = aPtr;
			}
			return Microsoft.Interop.GdiPlus.API.ToManagedBitmap(b);
		}
		
#if S94
		/// <summary>
		/// Initialises this module.
		/// </summary>
		/// <param name="aCamSettings">Camera Settings.</param>
		/// <param name="aReaderDir">Path to Reader settings .INI file folder.</param>
		/// <param name="aDirtDetectSettings">Dirt detect settings.</param>
		/// <param name="aImgSettings">Image Processing Settings.</param>
		/// <returns>Error Code</returns>
#endif
		public static ErrorCode Initialise(ref CameraSettings aCamSettings, string aReaderDir, ref DirtDetectSet aDirtDetectSettings, ref ImgSettings aImgSettings)
		{
			return LLAPI.ImageProcessingInitialise(ref aCamSettings, aReaderDir, ref aDirtDetectSettings, ref aImgSettings);
		}

#if S94
		/// <summary>
		/// Shuts down this module.
		/// </summary>
		/// <returns>Error Code</returns>
#endif
		public static ErrorCode Shutdown()
		{
			return LLAPI.ImageProcessingShutdown();
		}
		
#if S94
		/// <summary>
		/// Is the Image Processing module initialised ?
		/// </summary>
		/// <returns></returns>
#endif
		public static bool IsInitialised()
		{
			return LLAPI.IsImageProcessingInitialised();
		}

#if S94
		/// <summary>
		/// Is the Image Processing module currently active ?
		/// </summary>
		/// <returns></returns>
#endif
		public static bool IsActive()
		{
			return LLAPI.IsImageProcessingActive();
		}

#if S94
		/// <summary>
		/// Cancels any currently active queue.
		/// </summary>
		/// <returns>Error Code</returns>
#endif
		public static ErrorCode CancelQueue()
		{
			return LLAPI.ImageProcessingCancelQueue();
		}

#if S94
		/// <summary>
		/// Returns a 24-bit RGB image of the data bands only, with the automatically detected codeline
		/// inset from the left side of the returned image.
		/// Blocking version.
		/// This operation may be instigated before ImageReadCodeline to improve OCR accuracy in
		/// the case where the OCR band image extends into white space where print processing heads
		/// are present and may be dirty for example, and where the background is very visible.
		/// </summary>
		/// <param name="aInputImage">Pointer to a Bitmap of full page image data. Must be non zero.</param>
		/// <param name="aOutputImage">Pointer to a pointer to the resulting image.</param>
		/// <returns>Error Code</returns>
#endif
		public static ErrorCode CropToCodeline(IntPtr aInputImage, ref IntPtr aOutputImage)
		{
			return LLAPI.ImageCropToCodeline(aInputImage, ref aOutputImage);
		}
		
#if S94
		/// <summary>
		/// Blocking version only.
		/// Returns a single 24-bit RGB image of the data bands only, with the automatically detected codeline
		/// inset from the left side of the returned image. Also returns the location of the codeline. This operation may be instigated before
		/// to improve OCR accuracy in the case where the
		/// OCR band image extends into white space where
		/// print processing heads are present and may be dirty for example, and where the background is very visible.
		/// This operation also marks the return data with the data that is actually present in the output image.</summary>
		/// <param name="aInputImage">Pointer to input image (bitmap).</param>
		/// <param name="aOutputImage">Pointer to output image (bitmap).</param>
		/// <param name="aCodelineLocation">the detected codeline location in aInputImage.</param>
		/// <returns>Error Code.</returns>
#endif
		public static ErrorCode CropToCodelineEx(IntPtr aInputImage,
			ref IntPtr aOutputImage,
			ref Box aCodelineLocation
		)
		{
			return LLAPI.ImageCropToCodelineEx(aInputImage,
				ref aOutputImage,
				ref aCodelineLocation
			);
		}

#if S94
		/// <summary>Extracts Passport Photo from full page image.</summary>
		/// <param name="aInputImage">Pointer to input image (bitmap).</param>
		/// <param name="aOutputImage">Pointer to output image (bitmap).</param>
		/// <param name="aSettings">PhotoSettings</param>
		/// <returns>Error Code.</returns>
#endif
		public static ErrorCode CropToPhoto(IntPtr aInputImage,
			ref IntPtr aOutputImage,
			ref PhotoSettings aSettings
		)
		{
			return LLAPI.ImageCropToPhoto(aInputImage, ref aOutputImage, ref aSettings);
		}

#if S94
		/// <summary>
		/// Extracts Passport Photo from full page image.
		/// </summary>
		/// <param name="aInputImage">Pointer to input image (bitmap)</param>
		/// <param name="aOutputImage">Pointer to output image (bitmap)</param>
		/// <param name="aTryAllRotationsNeeded">should it try rotating to look for faces</param>
		/// <param name="aRotationsNeeded">how many rotations on top of current orientation (in 90deg steps)</param>
		/// <param name="aRotationFound">records which rotation we found the face in.</param>
		/// <param name="aFaceLocation">returns areas of face.</param>
		/// <param name="aCropLocation">crop area used to take extraction.</param>
		/// <param name="aFaceLocationRotated"> returns areas of face.</param>
		/// <param name="aCropLocationRotated">crop area used to take extraction.</param>
		/// <param name="aCropToPhoto">crops output image to photo shape</param>
		/// <param name="aScaleFactor">Scales the output image</param>
														/// <param name="aEyeCount">how many eyes do we believe we found</param>
		/// <returns>Error Code</returns>
#endif
		public static ErrorCode CropToFace(IntPtr aInputImage,
			ref IntPtr aOutputImage,
			bool aTryAllRotationsNeeded,
			int aRotationsNeeded,
			ref int aRotationFound,
			ref Box aFaceLocation,
			ref Box aCropLocation,
			ref Box aFaceLocationRotated,
			ref Box aCropLocationRotated,
			bool aCropToPhoto, int aScaleFactor, ref int aEyeCount
		)
		{
			return LLAPI.ImageCropToFace(aInputImage,
				ref aOutputImage,
				aTryAllRotationsNeeded, aRotationsNeeded,
				ref aRotationFound,
				ref aFaceLocation,
				ref aCropLocation,
				ref aFaceLocationRotated,
				ref aCropLocationRotated,
				aCropToPhoto, aScaleFactor, ref aEyeCount
			);
		}

#if S94
		/// <summary> Perform Codeline recognition on full page image.</summary>
		/// <param name="aBlocking">
		/// True - function waits until complete before returning Error CodE,
		/// False - returns immediately.
		/// </param>
		/// <param name="aInputImage">Pointer to input image (bitmap)</param>
		/// <param name="aVisibleLight">Was the capture a visible light one.</param>
		/// <param name="aOCRSettings">Settings that drive the OCR process.</param>
		/// <param name="aOCRUserSettings">
		/// Settings to drive the traditional serif/sansserif YES OCR, or other
		/// osoftwares.
		/// </param>
		/// <param name="aDocPosition">
		/// Sizing parameters of the document, used for image pre-proc operations.
		/// </param>
		/// <param name="aTooLight">
		/// Image intensity is too light to have threshold set reliably.
		/// </param>
		/// <param name="aDocUpsideDown">Document is presented facing down/upside down.</param>
		/// <param name="aThresholdUsed">
		/// Output parameter to show which threshold was determined relevant.
		/// </param>
		/// <param name="aDataCallback">
		/// Callback function called when data available or error occurs.
		/// </param>
		/// <param name="aParam">User data, to be returned in callback function.</param>
		/// <param name="aSequenceNum">Sequence number, to be returned in callback function.</param>
		/// <param name="aEvent">Event to be set when data available..</param>
		/// <param name="aImgSettings">Reader image processing application settings.</param>
		/// <param name="aDocPosSettings">
		/// Settings to drive how the doc pos measurements are used if POSMODE_AUTO.
		/// </param>
		/// <param name="aDirtPosn">Dirt detect position for this Image.</param>
		/// <returns>Error Code</returns>
#endif
		public static ErrorCode ReadCodeline(bool aBlocking,
			IntPtr aInputImage,
			bool aVisibleLight,
			ref OCRSettings aOCRSettings,
			ref OCRUserSettings aOCRUserSettings,
			ref Box aDocPosition,
			ref bool aTooLight,
			ref bool aDocUpsideDown,
			ref int aThresholdUsed,
			LowLevel.DataDelegate aDataCallback,
			IntPtr aParam,
			int aSequenceNum,
			System.Threading.WaitHandle aEvent,
			ref ImgSettings aImgSettings,
			ref DocPositionSettings aDocPosSettings,
			ref int aDirtPosn
		)
		{
			IntPtr handle = IntPtr.Zero;
			if (aEvent != null)
			{
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();
			}

			MulticastDelegate dele = null;
			if (aDataCallback != null)
			{
				dele = aDataCallback;
			}
			return LLAPI.ImageReadCodeline(aBlocking,
				aInputImage,
				aVisibleLight,
				ref aOCRSettings,
				ref aOCRUserSettings,
				ref aDocPosition,
				ref aTooLight,
				ref aDocUpsideDown,
				ref aThresholdUsed,
				dele,
				aParam,
				aSequenceNum,
				handle,
				ref aImgSettings,
				ref aDocPosSettings,
				ref aDirtPosn
			);
		}

#if S94
		/// <summary> Perform Codeline recognition on full page image. Ex (to include codeline
		/// location)</summary>
		/// <param name="aBlocking">
		/// True - function waits until complete before returning Error Code,
		/// False - returns immediately.
		/// </param>
		/// <param name="aInputImage">Pointer to input image (bitmap)</param>
		/// <param name="aVisibleLight">Was the capture a visible light one.</param>
		/// <param name="aOCRSettings">Settings that drive the OCR process.</param>
		/// <param name="aOCRUserSettings">
		/// Settings to drive the traditional serif/sansserif YES OCR, or other
		/// osoftwares.
		/// </param>
		/// <param name="aDocPosition">
		/// Sizing parameters of the document, used for image pre-proc
		/// operations.
		/// </param>
		/// <param name="aTooLight">
		/// Image intensity is too light to have threshold set reliably.
		/// </param>
		/// <param name="aDocUpsideDown">Document is presented facing down/upside down.</param>
		/// <param name="aThresholdUsed">
		/// Output parameter to show which threshold was determined relevant.
		/// </param>
		/// <param name="aDataCallback">
		/// Callback function called when data available or error occurs.
		/// </param>
		/// <param name="aParam">User data, to be returned in callback function.</param>
		/// <param name="aSequenceNum">Sequence number, to be returned in callback function.</param>
		/// <param name="aEvent">Event to be set when data available..</param>
		/// <param name="aImgSettings">Reader image processing application settings.</param>
		/// <param name="aDocPosSettings">
		/// Settings to drive how the doc pos measurements are used if POSMODE_AUTO.
		/// </param>
		/// <param name="aDirtPosn">Dirt detect position for this Image.</param>
		/// <param name="aCodelineLocation">Detected codeline location.</param>
		/// <returns></returns>
#endif
		public static ErrorCode ReadCodelineEx(bool aBlocking,
			IntPtr aInputImage,
			bool aVisibleLight,
			ref OCRSettings aOCRSettings,
			ref OCRUserSettings aOCRUserSettings,
			ref Box aDocPosition,
			ref bool aTooLight,
			ref bool aDocUpsideDown,
			ref int aThresholdUsed,
			LowLevel.DataDelegate aDataCallback,
			IntPtr aParam,
			int aSequenceNum,
			System.Threading.WaitHandle aEvent,
			ref ImgSettings aImgSettings,
			ref DocPositionSettings aDocPosSettings,
			ref int aDirtPosn,
			ref Box aCodelineLocation
		)
		{
			IntPtr handle = IntPtr.Zero;
			if (aEvent != null)
			{
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();
			}

			MulticastDelegate dele = null;
			if (aDataCallback != null)
			{
				dele = aDataCallback;
			}
			return LLAPI.ImageReadCodelineEx(aBlocking,
				aInputImage,
				aVisibleLight,
				ref aOCRSettings,
				ref aOCRUserSettings,
				ref aDocPosition,
				ref aTooLight,
				ref aDocUpsideDown,
				ref aThresholdUsed,
				dele,
				aParam,
				aSequenceNum,
				handle,
				ref aImgSettings,
				ref aDocPosSettings,
				ref aDirtPosn,
				ref aCodelineLocation
			);
		}

#if S94
		/// <summary> Perform Codeline recognition on both full page images.</summary>
		/// <param name="aBlocking">
		/// True - function waits until complete before returning Error Code,
		/// False - returns immediately.
		/// </param>
		/// <param name="aInputImage">Pointer to input image (bitmap).</param>
		/// <param name="aVisibleLight">Was the capture a visible light one.</param>
		/// <param name="aOCRSettings">Settings that drive the OCR process.</param>
		/// <param name="aOCRUserSettings">
		/// Settings to drive the traditional serif/sansserif YES OCR, or other
		/// osoftwares.
		/// </param>
		/// <param name="aDocPosition">
		/// Sizing parameters of the document, used for image pre-proc operations.
		/// </param>
		/// <param name="aTooLight">
		/// Image intensity is too light to have threshold set reliably.
		/// </param>
		/// <param name="aDocUpsideDown">Is the document upside down.</param>
		/// <param name="aThresholdUsed">
		/// Output parameter to show which threshold was determined relevant.
		/// </param>
		/// <param name="aDataCallback">
		/// Callback function called when data available or error occurs.
		/// </param>
		/// <param name="aParam">User data, to be returned in callback function.</param>
		/// <param name="aSequenceNum">Sequence number, to be returned in callback function.</param>
		/// <param name="aEvent">Event to be set when data available..</param>
		/// <param name="aImgSettings">Reader image processing application settings.</param>
		/// <param name="aDocPosSettings">
		/// Settings to drive how the doc pos measurements are used if POSMODE_AUTO.
		/// </param>
		/// <param name="aDirtPosn">Dirt detect position for this Image.</param>
		/// <param name="aInputImageRear">
		/// Pointer to input image of other side (bitmap)
		/// </param>
		/// <param name="aDocRearSide">Is it the front or back that was found to contain Codeline.</param>
		/// <returns>Error Code</returns>
#endif
		public static ErrorCode ReadCodelineTwoSided(bool aBlocking,
			IntPtr aInputImage,
			bool aVisibleLight,
			ref OCRSettings aOCRSettings,
			ref OCRUserSettings aOCRUserSettings,
			ref Box aDocPosition,
			ref bool aTooLight,
			ref bool aDocUpsideDown,
			ref int aThresholdUsed,
			LowLevel.DataDelegate aDataCallback,
			IntPtr aParam,
			int aSequenceNum,
			System.Threading.WaitHandle aEvent,
			ref ImgSettings aImgSettings,
			ref DocPositionSettings aDocPosSettings,
			ref int aDirtPosn,
			IntPtr aInputImageRear,
			ref bool aDocRearSide
		)
		{
			IntPtr handle = IntPtr.Zero;
			if (aEvent != null)
			{
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();
			}

			MulticastDelegate dele = null;
			if (aDataCallback != null)
			{
				dele = aDataCallback;
			}
			return LLAPI.ImageReadCodelineTwoSided(aBlocking,
				aInputImage,
				aVisibleLight,
				ref aOCRSettings,
				ref aOCRUserSettings,
				ref aDocPosition,
				ref aTooLight,
				ref aDocUpsideDown,
				ref aThresholdUsed,
				dele,
				aParam,
				aSequenceNum,
				handle,
				ref aImgSettings,
				ref aDocPosSettings,
				ref aDirtPosn,
				aInputImageRear,
				ref aDocRearSide
			);
		}

#if S94
		/// <summary> Perform Codeline recognition on both full page images. EX (Inlcude codeline locations).</summary>
		/// <param name="aBlocking">
		/// True - function waits until complete before returning Error Code,
		/// False - returns immediately
		/// </param>
		/// <param name="aInputImage">Pointer to input image (bitmap)</param>
		/// <param name="aVisibleLight">Was the capture a visible light one.</param>
		/// <param name="aOCRSettings">Settings that drive the OCR process.</param>
		/// <param name="aOCRUserSettings">
		/// Settings to drive the traditional serif/sansserif YES OCR, or other
		/// osoftwares.
		/// </param>
		/// <param name="aDocPosition">
		/// Sizing parameters of the document, used for image pre-proc
		/// operations.
		/// </param>
		/// <param name="aTooLight">
		/// Image intensity is too light to have threshold set reliably.
		/// </param>
		/// <param name="aDocUpsideDown">Is the document upside down.</param>
		/// <param name="aThresholdUsed">
		/// Output parameter to show which threshold was determined relevant.
		/// </param>
		/// <param name="aDataCallback">
		/// Callback function called when data available or error occurs.
		/// </param>
		/// <param name="aParam">User data, to be returned in callback function.</param>
		/// <param name="aSequenceNum">Sequence number, to be returned in callback function.</param>
		/// <param name="aEvent">Event to be set when data available..</param>
		/// <param name="aImgSettings">Reader image processing application settings.</param>
		/// <param name="aDocPosSettings">
		/// Settings to drive how the doc pos measurements are used if POSMODE_AUTO.
		/// </param>
		/// <param name="aDirtPosn">Dirt detect position for this Image.</param>
		/// <param name="aInputImageRear">Pointer to input image of other side (bitmap)</param>
		/// <param name="aDocRearSide">Is it the front or back that was found to contain Codeline.</param>
		/// <param name="aCodelineLocation">The position of "best found" codeline.</param>
		/// <returns></returns>
#endif
		public static ErrorCode ReadCodelineTwoSidedEx(bool aBlocking,
			IntPtr aInputImage,
			bool aVisibleLight,
			ref OCRSettings aOCRSettings,
			ref OCRUserSettings aOCRUserSettings,
			ref Box aDocPosition,
			ref bool aTooLight,
			ref bool aDocUpsideDown,
			ref int aThresholdUsed,
			LowLevel.DataDelegate aDataCallback,
			IntPtr aParam,
			int aSequenceNum,
			System.Threading.WaitHandle aEvent,
			ref ImgSettings aImgSettings,
			ref DocPositionSettings aDocPosSettings,
			ref int aDirtPosn,
			IntPtr aInputImageRear,
			ref bool aDocRearSide,
			ref Box aCodelineLocation
		)
		{
			IntPtr handle = IntPtr.Zero;
			if (aEvent != null)
			{
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();
			}

			MulticastDelegate dele = null;
			if (aDataCallback != null)
			{
				dele = aDataCallback;
			}
			return LLAPI.ImageReadCodelineTwoSidedEx(aBlocking,
				aInputImage,
				aVisibleLight,
				ref aOCRSettings,
				ref aOCRUserSettings,
				ref aDocPosition,
				ref aTooLight,
				ref aDocUpsideDown,
				ref aThresholdUsed,
				dele,
				aParam,
				aSequenceNum,
				handle,
				ref aImgSettings,
				ref aDocPosSettings,
				ref aDirtPosn,
				aInputImageRear,
				ref aDocRearSide,
				ref aCodelineLocation
			);
		}

#if S94
		/// <summary> Perform Data Extraction on Visible, or Infrared images.</summary>
		/// <param name="aBlocking">
		///  True - function waits until complete before returning Error Code,
		///  False - returns immediately.
		/// </param>
		/// <param name="aInputImageInfrared">Pointer to input infrared image (bitmap)</param>
		/// <param name="aInputImageVisible">Pointer to input image visible light image (bitmap)</param>
		/// <param name="aDocProcessingSettings">Settings used to drive the Data Extraction.</param>
		/// <param name="aOCRUserSettings">
		/// Settings to drive the traditional serif/sansserif YES OCR, or other
		/// osoftwares.
		/// </param>
		/// <param name="aDataCallback">
		/// Callback function called when data available or error occurs
		/// </param>
		/// <param name="aParam">User data, to be returned in callback function</param>
		/// <param name="aSequenceNum">Sequence number, to be returned in callback function</param>
		/// <param name="aEvent">Event to be set when data available.</param>
		/// <returns>Error Codes</returns>
#endif
		public static ErrorCode TextDataExtract(bool aBlocking,
			IntPtr aInputImageInfrared,
			IntPtr aInputImageVisible,
			ref DocProcessingSettings aDocProcessingSettings,
			ref OCRUserSettings aOCRUserSettings,
			LowLevel.DataDelegate aDataCallback,
			IntPtr aParam,
			int aSequenceNum,
			System.Threading.WaitHandle aEvent)
		{
			IntPtr handle = IntPtr.Zero;
			if (aEvent != null)
			{
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();
			}

			MulticastDelegate dele = null;
			if (aDataCallback != null)
			{
				dele = aDataCallback;
			}

			return LLAPI.ImageTextDataExtract(aBlocking,
				aInputImageInfrared,
				aInputImageVisible,
				ref aDocProcessingSettings,
				ref aOCRUserSettings,
				dele,
				aParam,
				aSequenceNum,
				handle
			);
		}

#if S94
		/// <summary>
		/// Currently unsupported.
		/// </summary>
		/// <param name="aBitmap">pointer to bitmap</param>
		/// <param name="aCodeline">codeline</param>
		/// <param name="aResult">result of check</param>
		/// <returns>ErrorCode</returns>
#endif
		public static ErrorCode PerformSecurityCheck(IntPtr aBitmap, string aCodeline, ref int aResult)
		{
			ErrorCode retCode = ErrorCode.NO_ERROR_OCCURRED;

			// create marshalling helpers
			GCHandle handleCodeline = DH.CreatePinnedAnsiString(aCodeline);

			try
			{
				retCode = LLAPI.ImagePerformSecurityCheck(aBitmap, handleCodeline.AddrOfPinnedObject(), ref aResult);
			}
			finally
			{
				// ensure we always free any allocated GCHandles
				DH.FreeGCHandles(handleCodeline);
			}

			return retCode;
		}

#if S94
		/// <summary>
		/// Validates the Codeline check digits.
		/// </summary>
		/// <param name="aCodeline">The codeline.</param>
		/// <param name="aResult">The result of the validation(Boolean).</param>
		/// <returns>Error Code.</returns>
#endif
		public static ErrorCode ValidateCheckDigits(string aCodeline, ref int aResult)
		{
			ErrorCode retCode = ErrorCode.NO_ERROR_OCCURRED;

			// create marshalling helpers
			GCHandle handleCodeline = DH.CreatePinnedAnsiString(aCodeline);

			try
			{
				retCode = LLAPI.ValidateCheckDigits(handleCodeline.AddrOfPinnedObject(), ref aResult);
			}
			finally
			{
				// ensure we always free any allocated GCHandles
				DH.FreeGCHandles(handleCodeline);
			}

			return retCode;
		}

#if S94
		/// <summary>
		/// Converts an image buffer to the destination format
		/// </summary>
		/// <param name="aDestinationFormat">format to convert to</param>
		/// <param name="aInBuffer">In Buffer</param>
		/// <param name="aOutBuffer">OutBuffer</param>
		/// <returns>ErrorCode</returns>
#endif
		public static ErrorCode ConvertFormat(ImageFormats aDestinationFormat, byte[] aInBuffer, out byte[] aOutBuffer)
		{
			ErrorCode retCode = ErrorCode.NO_ERROR_OCCURRED;
			int outSize = 0;
			GCHandle pinnedIn = GCHandle.Alloc(aInBuffer, GCHandleType.Pinned);
			try
			{
				retCode = LLAPI.ImageConvertFormat((int)aDestinationFormat, pinnedIn.AddrOfPinnedObject(), aInBuffer.Length, IntPtr.Zero, ref outSize);
			}
			finally
			{
				DH.FreeGCHandles(pinnedIn);
			}

			if (retCode == ErrorCode.NO_ERROR_OCCURRED)
			{
				aOutBuffer = new byte[outSize];
				pinnedIn = GCHandle.Alloc(aInBuffer, GCHandleType.Pinned);
				GCHandle pinnedOut = GCHandle.Alloc(aOutBuffer, GCHandleType.Pinned);
				try
				{
					retCode = LLAPI.ImageConvertFormat((int)aDestinationFormat, pinnedIn.AddrOfPinnedObject(), aInBuffer.Length, pinnedOut.AddrOfPinnedObject(), ref outSize);
				}
				finally
				{
					DH.FreeGCHandles(pinnedIn);
					DH.FreeGCHandles(pinnedOut);
				}
			}
			else
			{
				aOutBuffer = null;
			}

			return retCode;
		}

#if S94
		/// <summary>
		/// Post Processes full page data into Passport Crop, dirt, face etc.
		/// </summary>
		/// <param name="aBlocking">
		/// True - function waits until complete before returning Error Code,
		/// False - returns immediately
		/// </param>
		/// <param name="aInputImage">Pointer to input image (bitmap)</param>
		/// <param name="aLight">Specifies Ir, Uv or White Light.</param>
		/// <param name="aLightingBanks">Specifies which banks of lighting to use where available.</param>
		/// <param name="aColour">Specifies Visible Light colour capture.</param>
		/// <param name="aOperations">Operations bitmask not passed.</param>
		/// <param name="aDMQuality">Demosaic quality where appropriate.</param>
		/// <param name="aCorrectionMatrix">Colour Correction matrix to use where appropriate.</param>
		/// <param name="aGammaValue">Gamma value to use if Gamma corrected output.</param>
		/// <param name="aCamSettings">Camera system default settings.</param>
		/// <param name="aDocDetectSettings">Set-up data for document distortion processing.</param>
		/// <param name="aDocPosition">Values for each side of the document.</param>
		/// <param name="aDataCallback">
		/// Callback function called when data available or error occurs.
		/// </param>
		/// <param name="aParam">User data, to be returned in callback function.</param>
		/// <param name="aSequenceNum">Sequence number, to be returned in callback function.</param>
		/// <param name="aEvent">Event to be set when data available.</param>
		/// <param name="aDocPosSettings">
		/// Settings to drive how the doc pos measurements are used if POSMODE_AUTO.
		/// </param>
		/// <returns></returns>
#endif
		public static ErrorCode PostProcessImage(bool aBlocking,
			IntPtr aInputImage,
			int aLight,
			int aLightingBanks,
			bool aColour,
			int aOperations,
			int aDMQuality,
			int aCorrectionMatrix,
			float aGammaValue,
			ref CameraSettings aCamSettings,
			ref DocDetectSettings aDocDetectSettings,
			ref Box aDocPosition,
			LowLevel.DataDelegate aDataCallback,
			IntPtr aParam,
			int aSequenceNum,
			System.Threading.WaitHandle aEvent,
			ref DocPositionSettings aDocPosSettings
		)
		{
			IntPtr handle = IntPtr.Zero;
			if (aEvent != null)
			{
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();
			}

			MulticastDelegate dele = null;
			if (aDataCallback != null)
			{
				dele = aDataCallback;
			}
			return LLAPI.ImagePostProcessImage(aBlocking,
				aInputImage,
				aLight,
				aLightingBanks,
				aColour,
				aOperations,
				aDMQuality,
				aCorrectionMatrix,
				aGammaValue,
				ref aCamSettings,
				ref aDocDetectSettings,
				ref aDocPosition,
				dele,
				aParam,
				aSequenceNum,
				handle,
				ref aDocPosSettings);
		}

#if S94
		/// <summary>
		/// Post Processes full page data into Passport Crop, dirt, face etc.
		/// </summary>
		/// <param name="aBlocking">
		/// True - function waits until complete before returning Error Code,
		/// False - returns immediately
		/// </param>
		/// <param name="aInputImage">Pointer to input image (bitmap)</param>
		/// <param name="aLight">Specifies Ir, Uv or White Light.</param>
		/// <param name="aLightingBanks">Specifies which banks of lighting to use where available.</param>
		/// <param name="aColour">Specifies Visible Light colour capture.</param>
		/// <param name="aOperations">Operations bitmask not passed.</param>
		/// <param name="aDMQuality">Demosaic quality where appropriate.</param>
		/// <param name="aCorrectionMatrix">Colour Correction matrix to use where appropriate.</param>
		/// <param name="aGammaValue">Gamma value to use if Gamma corrected output.</param>
		/// <param name="aCamSettings">Camera system default settings.</param>
		/// <param name="aDocDetectSettings">Set-up data for document distortion processing.</param>
		/// <param name="aDocPosition">Values for each side of the document.</param>
		/// <param name="aDocPositionSide2">Values for each side of the document.</param>
		/// <param name="aDataCallback">
		/// Callback function called when data available or error occurs.
		/// </param>
		/// <param name="aParam">User data, to be returned in callback function.</param>
		/// <param name="aSequenceNum">Sequence number, to be returned in callback function.</param>
		/// <param name="aEvent">Event to be set when data available.</param>
		/// <param name="aDocPosSettings">
		/// Settings to drive how the doc pos measurements are used if POSMODE_AUTO.
		/// </param>
		/// <param name="aDocPosSettingsSide2">
		/// Settings to drive how the doc pos measurements are used if POSMODE_AUTO.
		/// </param>
		/// <returns></returns>
#endif
		public static ErrorCode PostProcessImageTwoSided(bool aBlocking,
			IntPtr aInputImage,
			int aLight,
			int aLightingBanks,
			bool aColour,
			int aOperations,
			int aDMQuality,
			int aCorrectionMatrix,
			float aGammaValue,
			ref CameraSettings aCamSettings,
			ref DocDetectSettings aDocDetectSettings,
			ref Box aDocPosition,
			ref Box aDocPositionSide2,
			LowLevel.DataDelegate aDataCallback,
			IntPtr aParam,
			int aSequenceNum,
			System.Threading.WaitHandle aEvent,
			ref DocPositionSettings aDocPosSettings,
			ref DocPositionSettings aDocPosSettingsSide2
		)
		{
			IntPtr handle = IntPtr.Zero;
			if (aEvent != null)
			{
				handle = aEvent.SafeWaitHandle.DangerousGetHandle();
			}

			MulticastDelegate dele = null;
			if (aDataCallback != null)
			{
				dele = aDataCallback;
			}
			return LLAPI.ImagePostProcessImageTwoSided(aBlocking,
				aInputImage,
				aLight,
				aLightingBanks,
				aColour,
				aOperations,
				aDMQuality,
				aCorrectionMatrix,
				aGammaValue,
				ref aCamSettings,
				ref aDocDetectSettings,
				ref aDocPosition,
				ref aDocPositionSide2,
				dele,
				aParam,
				aSequenceNum,
				handle,
				ref aDocPosSettings,
				ref aDocPosSettingsSide2);
		}

#if S94
		/// <summary>
		/// Converts pointer to QaCodelineMeasurements.
		/// </summary>
		/// <param name="aDataHandle">Data Handle.</param>
		/// <param name="aDataLength">Data length.</param>
		/// <returns></returns>
#endif
		public static QaCodelineMeasurements PtrToQaCodelineMeasurements(IntPtr aDataHandle, int aDataLength)
		{
			return DH.PtrToQaCodelineMeasurements(aDataHandle, aDataLength);
		}
#endregion

	}
}
