using System;
using System.Text;
using System.Runtime.InteropServices;
using TORRADOR.Readers.FullPage;
using LLAPI = TORRADOR.Readers.Interop.LowLevelAPI;
using DH = TORRADOR.Readers.Interop.Marshaller;

namespace TORRADOR.Readers.Modules
{
#if S94
	/// <summary>
	/// This plug-in enables additional checks to be performed on captured
	/// images.
	/// </summary>
	/// <remarks>
	/// Plug-ins allow additional modules to be dynamically loaded into the
	/// reader software without necessitating a rebuild
	/// of system binaries. For example a plug-in could be quickly developed and
	/// deployed to perform a check on the paper quality in a specific region of
	/// a type of document.
	/// NOTE: document.ihf formatted files <b><i><u>MUST</u></i></b> be defined
	/// for each plugin in order that the data is appropriately captured.
	///
	/// tn2116_2 documents ImagePluginLoad()
	/// tn2116_3 documents ImagePluginGetImageSetting()
	/// tn2116_4 documents ImagePluginGetRequiredImages()
	/// tn2116_5 documents ImagePluginDecode()
	/// tn2116_6 documents ImagePluginUnload()
	///
	/// </remarks>
#endif
	public class Plugins
	{
#region Methods

#if S94
		/// <summary>
		/// This function loads the named plugin.
		/// </summary>
		/// <param name="aFileName">
		/// The name of the dynamic link library containing the named plugin.
		/// </param>
		/// <param name="aIniFileDir">The directory of the reader.ini file</param>
		/// <param name="aDecoderHandle">Returns the reference to the decoder.</param>
		/// <param name="aMSDPath">The full path of the msd directory for the current reader</param>
		/// <returns></returns>
#endif
		public static ErrorCode Load(string aFileName, string aIniFileDir, out IntPtr aDecoderHandle, string aMSDPath)
		{
			aDecoderHandle = IntPtr.Zero;
			ErrorCode retCode = ErrorCode.NO_ERROR_OCCURRED;

			// create marshalling helpers
			GCHandle handleFileName = DH.CreatePinnedAnsiString(aFileName);
			GCHandle handlePluginIniFileDir = DH.CreatePinnedAnsiString(aIniFileDir);
			GCHandle handlePluginMSDPath = DH.CreatePinnedAnsiString(aMSDPath);

			try
			{
				retCode = LLAPI.ImagePluginLoad(handleFileName.AddrOfPinnedObject(), handlePluginIniFileDir.AddrOfPinnedObject(), ref aDecoderHandle, handlePluginMSDPath.AddrOfPinnedObject());
			}
			finally
			{
				// ensure we always free any allocated GCHandles
				DH.FreeGCHandles(handleFileName, handlePluginIniFileDir, handlePluginMSDPath);
			}

			return retCode;
		}

#if S94
		/// <summary>
		/// This function unloads the named plugin.
		/// </summary>
		/// <param name="aDecoderHandle">Reference to the decoder as returned by the ImagePluginLoad function.</param>
		/// <returns>Error Code</returns>
#endif
		public static ErrorCode Unload(IntPtr aDecoderHandle)
		{
			return LLAPI.ImagePluginUnload(aDecoderHandle);
		}

#if S94
		/// <summary>
		/// The plugin decode function.
		///
		/// The plugins decode function determines whether a full-page image passes
		/// a given test or not.
		/// </summary>
		/// <param name="aBlocking">
		/// True - function waits until complete before returning Error Code.
		/// False - returns immediately.
		/// </param>
		/// <param name="aDecoderHandle">Reference to the decoder.</param>
		/// <param name="aInputImage">Pointer to input image (bitmap)</param>
		/// <param name="aDocumentCodeline">
		/// A string containing the documents codeline obtained by recent calibration.
		/// </param>
		/// <param name="aImageId">An identifier given to the current image.</param>
		/// <param name="aDecoderInfoName">
		/// The name of an ini file section corresponding to the plugin decoder
		/// setting, for the documents reader.ini file.
		/// </param>
		/// <param name="aDataCallback">
		/// Callback function called when data available or error occurs.
		/// </param>
		/// <param name="aParam">User data, to be returned in callback function.</param>
		/// <param name="aSequenceNum">Sequence number, to be returned in callback function.</param>
		/// <param name="aEvent">Event to be set when data available.</param>
		/// <param name="aSkipCallback">
		/// Callback function called when image processing pipeline
		/// needs to be informed that the data required to enable this plugin
		/// was not received.
		/// </param>
		/// <returns>Error Code</returns>
#endif
		public static ErrorCode Decode(bool aBlocking,
			IntPtr aDecoderHandle,
			IntPtr aInputImage,
			string aDocumentCodeline,
			int aImageId,
			string aDecoderInfoName,
			LowLevel.DataDelegate aDataCallback,
			IntPtr aParam,
			int aSequenceNum,
			System.Threading.WaitHandle aEvent,
			LowLevel.SkipPluginDelegate aSkipCallback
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
			
			// get the skip callback as a Delegate
			MulticastDelegate skipDel = null;
			if (aSkipCallback != null)
			{
				skipDel = aSkipCallback;
			}
			
			// create marshalling helpers
			GCHandle handleDecoderInfoName = DH.CreatePinnedAnsiString(aDecoderInfoName);
			GCHandle handleDocumentCodeline = DH.CreatePinnedAnsiString(aDocumentCodeline);

			try
			{
				retCode = LLAPI.ImagePluginDecode(aBlocking,
					aDecoderHandle,
					aInputImage,
					handleDocumentCodeline.AddrOfPinnedObject(),
					aImageId,
					handleDecoderInfoName.AddrOfPinnedObject(),
					del,
					aParam,
					aSequenceNum,
					eventPtr,
					skipDel
				);
			}
			finally
			{
				// ensure we always free any allocated GCHandles
				DH.FreeGCHandles(handleDecoderInfoName);
				DH.FreeGCHandles(handleDocumentCodeline);
			}

			return retCode;
		}

#if S94
		/// <summary>
		/// The plugin decoder function, to request required image information.
		///
		/// The plugins getImageSetting function returns the identifier and pp_operations (see image processing pipeline documentation)
		/// required for a given image.
		/// Note that this function is called by the plugin looper class on module initialisation.
		/// </summary>
		/// <param name="aDecoderHandle">Reference to the decoder.</param>
		/// <param name="aImageSettings">The image settings (loop index dependent).</param>
		/// <param name="aIndex">Internal looper index.</param>
		/// <returns></returns>
#endif
		public static ErrorCode GetImageSettings(IntPtr aDecoderHandle, out ImageSettings aImageSettings, int aIndex)
		{
			aImageSettings = new ImageSettings();
			return LLAPI.ImagePluginGetImageSettings(aDecoderHandle, ref aImageSettings, aIndex);
		}

#if S94
		/// <summary>
		/// The plugins GetRequiredImages function returns a string containing
		/// the required image identifiers drawn from those operations listed by the
		/// Get Image Settings function.
		///
		/// Note that this function is called by the plugin looper class on module initialisation.
		/// </summary>
		/// <param name="aDecoderHandle">Reference to the decoder.</param>
		/// <param name="aDecoderInfoName">Name of the section in the readers.ini file.</param>
		/// <param name="aImageNames">the list of required images.</param>
		/// <returns></returns>
#endif
		public static ErrorCode GetRequiredImages(IntPtr aDecoderHandle, string aDecoderInfoName, out string aImageNames)
		{
			ErrorCode retCode = ErrorCode.NO_ERROR_OCCURRED;

			// create marshalling helpers
			StringBuilder imageNames = new StringBuilder(512);
			GCHandle handleInfoName = DH.CreatePinnedAnsiString(aDecoderInfoName);

			try
			{
				retCode = LLAPI.ImagePluginGetRequiredImages(aDecoderHandle, handleInfoName.AddrOfPinnedObject(), imageNames, imageNames.Capacity);
			}
			finally
			{
				// ensure we always free any allocated GCHandles
				DH.FreeGCHandles(handleInfoName);
			}

			if (retCode == ErrorCode.NO_ERROR_OCCURRED)
			{
				aImageNames = imageNames.ToString();
			}
			else
			{
				aImageNames = string.Empty;
			}

			return retCode;
		}

#if S94
		/// <summary>
		/// Converts a returned data pointer object to a pluginData struct.
		/// </summary>
		/// <param name="aDataHandle">pointer to a data returned into Data Callback</param>
		/// <param name="aDataLength">the length of the data array</param>
		/// <returns></returns>
#endif
		public static PluginData PtrToPluginData(IntPtr aDataHandle, int aDataLength)
		{
			return DH.PtrToPluginData(aDataHandle, aDataLength);
		}
#endregion
	}
}
