using System;
using System.Runtime.InteropServices;
using TORRADOR.Readers.FullPage;
using LLAPI = TORRADOR.Readers.Interop.LowLevelAPI;
using DH = TORRADOR.Readers.Interop.Marshaller;

namespace TORRADOR.Readers.Modules
{
#if S94
	/// <summary>
	/// This Module is designed to cater for debit->credit card conversions where additional
	/// Codeline measurements are required to be copied from one site to other.
	/// </summary>
	/// <remarks>
	/// The purpose of the lite data capture is to perform both image and codeline data extraction on
	/// full page images, with then extracted image compared against supplied codeline values for QA purposes.
	///
	/// Images are 24 bit colour contained within a .Net Bitmap object.
	/// 
	/// This module does NOT require licensing.
	/// </remarks>
#endif
	public class LiteDataCapture
	{
#region Methods

#if S94
		/// <summary>
		/// Initialises the Lite Data Capture
		/// </summary>
		/// <param name="aReaderDir">Folder location of reader.ini file used to configure system defaults.</param>
		/// <returns>ErrorCode</returns>
#endif
		public static ErrorCode Initialise(string aReaderDir)
		{
			return LLAPI.LiteDataCaptureInitialise(aReaderDir);
		}

#if S94
		/// <summary>
		/// Shuts down the Lite Data Capture
		/// </summary>
		/// <returns>ErrorCode</returns>
#endif
		public static ErrorCode Shutdown()
		{
			return LLAPI.LiteDataCaptureShutdown();
		}

#if S94
		/// <summary>
		/// Returns true if LiteDataCapture module has been initialised.
		/// </summary>
		/// <returns>Is initialised?</returns>
#endif
		public static bool IsInitialised()
		{
			return LLAPI.IsLiteDataCaptureInitialised();
		}

#if S94
		/// <summary>
		/// Performs Data Capture and compares the original codeline data against new.
		/// </summary>
		/// <param name="aBlocking">
		/// True - waits until process has completed.<br />
		/// False - function returns error code immediately.
		/// </param>
		/// <param name="aInputImageInfrared">Pointer to Infrared Image Bitmap.</param>
		/// <param name="aInputImageVisible">Pointer to Visible Image Bitmap.</param>
		/// <param name="aDocProcessingSettings">Document processing Settings.</param>
		/// <param name="aImgSettings">Image processing Settings.</param>
		/// <param name="aOCRSettings">OCR processing Settings.</param>
		/// <param name="aOCRUserSettings">Additional OCR Settings.</param>
		/// <param name="aLineCount">Count of codeLines in aLineData.</param>
		/// <param name="aLineData">Codelines to be compared against the extracted data.</param>
		/// <param name="aDataCallback">Callback function for Blocking=false operation.</param>
		/// <param name="aParam">User data, which will also be passed in data callback.</param>
		/// <param name="aSequenceNum">Sequence number, which will also be passed in data callback.</param>
		/// <param name="aEvent">system.threading.WaitHandle event which is set when data callback is complete.</param>
		/// <returns>ErrorCode</returns>
#endif
		public static ErrorCode LiteDataCaptureProcess(bool aBlocking,
			IntPtr aInputImageInfrared,
			IntPtr aInputImageVisible,
			ref DocProcessingSettings aDocProcessingSettings,
			ref ImgSettings aImgSettings,
			ref OCRSettings aOCRSettings,
			ref OCRUserSettings aOCRUserSettings,
			int aLineCount,
			string[] aLineData,
			LowLevel.DataDelegate aDataCallback,
			IntPtr aParam,
			int aSequenceNum,
			System.Threading.WaitHandle aEvent
		)
		{
			ErrorCode retCode = ErrorCode.NO_ERROR_OCCURRED;

			// get the users event as a pointer
			IntPtr eventPtr = IntPtr.Zero;
			if (aEvent != null)
			{
				eventPtr = aEvent.SafeWaitHandle.DangerousGetHandle();
			}

			// get the callback as a Delegate
			MulticastDelegate del = null;
			if (aDataCallback != null)
			{
				del = aDataCallback;
			}

			// create marshalling helpers
			GCHandle[] handleLines = new GCHandle[3];

			// setup array of pointers to codeline - useful for external debug
			IntPtr[] significantLines = new IntPtr[3];
			if (aLineCount >= 1)
			{
				handleLines[0] = DH.CreatePinnedAnsiString(aLineData[0]);
				significantLines[0] = handleLines[0].AddrOfPinnedObject();
			}
			if (aLineCount >= 2)
			{
				handleLines[1] = DH.CreatePinnedAnsiString(aLineData[1]);
				significantLines[1] = handleLines[1].AddrOfPinnedObject();
			}
			if (aLineCount >= 3)
			{
				handleLines[2] = DH.CreatePinnedAnsiString(aLineData[2]);
				significantLines[2] = handleLines[2].AddrOfPinnedObject();
			}

			try
			{
				retCode = LLAPI.ImageLiteDataCapture(aBlocking,
					aInputImageInfrared,
					aInputImageVisible,
					ref aDocProcessingSettings,
					ref aImgSettings,
					ref aOCRSettings,
					ref aOCRUserSettings,
					aLineCount,
					significantLines,
					del,
					aParam,
					aSequenceNum,
					eventPtr
				);
			}
			finally
			{
				// ensure we always free any allocated GCHandles
				if (aLineCount >= 1)
				{
					DH.FreeGCHandles(handleLines[0]);
				}
				if (aLineCount >= 2)
				{
					DH.FreeGCHandles(handleLines[1]);
				}
				if (aLineCount >= 3)
				{
					DH.FreeGCHandles(handleLines[2]);
				}
			}

			return retCode;
		}
#endregion
	}
}
