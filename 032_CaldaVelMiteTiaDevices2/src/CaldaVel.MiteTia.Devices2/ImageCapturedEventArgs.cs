using CaldaVel.Common.Devices2;
using System;
using CaldaVel.Common.Imaging;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.Devices2
{
	/// <summary>
	/// Provides information when an image has been captured.
	/// </summary>
	public class ImageCapturedEventArgs : DeviceEventArgs
	{
		#region --- Members ---

		private DocumentSide m_Side;
		private DocumentLighting m_Lighting;
		private DocumentCaptureSettings m_Settings;
		private FastBitmap m_Image;
		private string m_Source;
		private bool m_LacksFrequencyFeatures = false;
		#endregion

		#region --- Constructors ---

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ImageCapturedEventArgs"/> class.
		/// </summary>
		/// <param name="device"></param>
		/// <param name="side"></param>
		/// <param name="lighting"></param>
		/// <param name="settings"></param>
		/// <param name="image"></param>
		public ImageCapturedEventArgs(IDevice device, DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings, FastBitmap image,string source)
			: base(device)
		{
			// This overload always leaves LacksFrequencyFeatures false.
			m_Side = side;
			m_Lighting = lighting;
			m_Settings = settings;
			m_Image = image;
			m_Source = source;
			m_LacksFrequencyFeatures = false;
		}

		/// <summary>
		/// Use this overload when the capture has to report LacksFrequencyFeatures as true.
		/// </summary>
		public ImageCapturedEventArgs(IDevice device, DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings, FastBitmap image, string source, bool lacksFrequencyFeatures)
		: base(device)
		{
			m_Side = side;
			m_Lighting = lighting;
			m_Settings = settings;
			m_Image = image;
			m_Source = source;
			m_LacksFrequencyFeatures = lacksFrequencyFeatures;
		}


		#endregion

		#region --- Property Getters ---

		public DocumentSide Side
		{
			get { return m_Side; }
		}

		public DocumentLighting Lighting
		{
			get { return m_Lighting; }
		}

		public DocumentCaptureSettings Settings
		{
			get { return m_Settings; }
		}

		/// <summary>
		/// The bitmap passed to the constructor, returned as the same reference.
		/// </summary>
		public FastBitmap Image
		{
			get { return m_Image; }
		}

		public string Source
		{
			get { return m_Source; }
		}

		public bool LacksFrequencyFeatures 
		{ 
			get { return m_LacksFrequencyFeatures; }
		}
		#endregion

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
		public override string ToString()
		{
			// LacksFrequencyFeatures is left out, and any non-null bitmap prints only as "image",
			// so pixel data never reaches the string.
			return string.Format("[ImageCapturedEventArgs (Side = {0}, Lighting = {1}, Settings = {2}, Source = {3}, Image = {4})]", Side, Lighting, Settings, Source, (Image == null) ? "null" : "image");
		}
	}
}
