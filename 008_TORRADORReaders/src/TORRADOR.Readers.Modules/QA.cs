using System;
using TORRADOR.Readers.FullPage;
using LLAPI = TORRADOR.Readers.Interop.LowLevelAPI;

namespace TORRADOR.Readers.Modules
{
#if S94
	/// <summary>
	/// This Module is designed to cater for the testing on customer site requirement, detailed
	/// measurements of the full page data and codeline are required.
	/// Results return data will be in a struct mirroring codelineMeasurements.h:QaCodelineMeasurements.
	/// </summary>
	/// <remarks>
	/// The purpose of Collect Measurements is to retrieve detailed codeline image analysis of letters contained within
	/// the data. Tests include important luminance, acutance and noise tests for QA site inspection purposes.
	///
	/// Images are 24 bit colour contained within a .Net Bitmap object.
	///
	/// This module does NOT require licensing.
	/// </remarks>
#endif
	public class QA
	{
#region Methods
#if S94
		/// <summary>
		/// Performs the measurements of document and converts result to into aResult record.
		/// </summary>
		/// <param name="aBlocking">
		/// True - waits until process has completed.<br />
		/// False - function returns error code immediately.
		/// </param>
		/// <param name="aInputImage">Pointer to Input image.</param>
		/// <param name="aOCRSettings">Settings to drive which codeline format used, and other checks</param>
		/// <param name="aOCRUserSettings">User supplied settings to drive which reading engine is used.</param>
		/// <param name="aDocPosition">Clockwise Box positions of the document.</param>
		/// <param name="aDataCallback">Callback function for Blocking=false operation.</param>
		/// <param name="aParam">User object.</param>
		/// <param name="aSequenceNum">user allocated sequence number.</param>
		/// <param name="aEvent">Event to be set when data available.</param>
		/// <param name="aImgSettings">Document processing settings.</param>
		/// <returns>ErrorCode</returns>
#endif
		public static ErrorCode CollectMeasurements(bool aBlocking,
			IntPtr aInputImage,
			ref OCRSettings aOCRSettings,
			ref OCRUserSettings aOCRUserSettings,
			ref Box aDocPosition,
			FullPage.LowLevel.DataDelegate aDataCallback,
			IntPtr aParam,
			int aSequenceNum,
			System.Threading.WaitHandle aEvent,
			ref ImgSettings aImgSettings
		)
		{
			IntPtr eventPtr = IntPtr.Zero;
			if (aEvent != null)
			{
				eventPtr = aEvent.SafeWaitHandle.DangerousGetHandle();
			}

			MulticastDelegate del = null;
			if (aDataCallback != null)
			{
				del = aDataCallback;
			}

			return LLAPI.CollectQAMeasurements(aBlocking,
				aInputImage,
				ref aOCRSettings,
				ref aOCRUserSettings,
				ref aDocPosition,
				del,
				aParam,
				aSequenceNum,
				eventPtr,
				ref aImgSettings
			);
		}
#endregion
	}
}
