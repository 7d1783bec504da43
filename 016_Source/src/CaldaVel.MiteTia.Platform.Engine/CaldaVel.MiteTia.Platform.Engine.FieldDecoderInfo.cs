using CaldaVel.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
	/// <summary>
	/// The FieldDecoder is a field formatter that is used to decode the value in the field 
	/// with one of the custom decoding methods
	/// </summary>
	internal sealed class FieldDecoderInfo
	{
		// data	
		private string m_DecodingMethod = string.Empty;

		/// <summary>
		/// Create an instance and populate from the settings
		/// </summary>
		public FieldDecoderInfo(ISettingCollection settings)
		{
			if (settings != null)
			{
				// The empty string is passed as the fallback. An empty method falls to
				// FieldDecoder's default branch, which clears the field.
				m_DecodingMethod = settings.Get<string>("decodingMethod", string.Empty);
			}
		}

		public string DecodingMethod
		{
			get
			{
				return m_DecodingMethod;
			}
		}
	}
}
