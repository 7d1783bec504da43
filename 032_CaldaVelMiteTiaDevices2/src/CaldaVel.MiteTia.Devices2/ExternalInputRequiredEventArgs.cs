using CaldaVel.Common.Devices2;

namespace CaldaVel.MiteTia.Devices2
{
	/// <summary>
	/// Provides information when some external input has been requested.
	/// </summary>
	public class ExternalInputRequiredEventArgs : DeviceEventArgs
	{
		#region --- Members ---

		/// <summary>
		/// Set once in the constructor and read-only afterwards.
		/// </summary>
		private ExternalInputType m_ExternalInputType;

		#endregion

		#region --- Constructors ---

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ExternalInputRequiredEventArgs"/> class.
		/// </summary>
		/// <param name="device"></param>
		/// <param name="externalInputType"></param>
		public ExternalInputRequiredEventArgs(IDevice device, ExternalInputType externalInputType)
			: base(device)
		{
			m_ExternalInputType = externalInputType;
		}

		#endregion

		#region --- Property Getters ---

		/// <summary>
		/// Tells handlers which kind of external input the device is waiting for.
		/// </summary>
		public ExternalInputType ExternalInputType
		{
			get { return m_ExternalInputType; }
		}

		#endregion
	}
}
