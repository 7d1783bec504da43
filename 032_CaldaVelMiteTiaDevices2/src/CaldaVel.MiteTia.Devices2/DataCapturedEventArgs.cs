using CaldaVel.Common.Devices2;
using System;

namespace CaldaVel.MiteTia.Devices2
{
	/// <summary>
	/// Provides information when data is captured.
	/// </summary>
	public class DataCapturedEventArgs : DeviceEventArgs
	{
		#region --- Members ---

		/// <summary>
		/// Stored exactly as passed to the constructor; nothing here checks for null or empty
		/// values.
		/// </summary>
		private ReaderDataType m_DataType;
		private string m_DataIdentifier;
		private Object m_Data;
		private string m_Source;

		#endregion

		#region --- Constructors ---

		/// <summary>
		/// Initializes a new instance of the <see cref="T:DataCapturedEventArgs"/> class.
		/// </summary>
		/// <param name="device"></param>
		/// <param name="dataType"></param>
		/// <param name="dataIdentifier"></param>
		/// <param name="data"></param>
		/// <param name="source"></param>
		public DataCapturedEventArgs(IDevice device, ReaderDataType dataType, string dataIdentifier, Object data, string source)
			: base(device)
		{
			m_DataType = dataType;
			m_DataIdentifier = dataIdentifier;
			m_Data = data;
			m_Source = source;
		}

		#endregion

		#region --- Property Getters ---

		/// <summary>
		/// Gets the data type.
		/// </summary>
		/// <remarks>
		/// <para>
		/// <strong>Remarks</strong>
		/// </para>
		/// <para>
		/// The data type may be 'None' if the driver has not yet determined the type of source for the given data.
		/// In this case data access should be performed by the driver and the type should be updated appropriately.
		/// </para>
		/// </remarks>
		/// <value>The data type, or 'None'.</value>
		public ReaderDataType DataType
		{
			get { return m_DataType; }
		}

		/// <summary>
		/// Gets the data identifier.
		/// </summary>
		/// <value>The data identifier, or an empty string.</value>
		public string DataIdentifier
		{
			get { return m_DataIdentifier; }
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <value>The data.</value>
		public Object Data
		{
			get { return m_Data; }
		}

		/// <summary>
		/// The string passed as source to the constructor, returned unchanged.
		/// </summary>
		public string Source
		{
			get { return m_Source; }
		}
		#endregion

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
		public override string ToString()
		{
			// Any non-null Data prints as "bytes", whatever its runtime type, so the payload's
			// contents never appear in this string or in logs built from it.
			return string.Format("[DataCapturedEventArgs (DataType = {0}, DataIdentifier = {1}, Source = {2}, Data = {3})]", DataType, DataIdentifier, Source, (Data == null) ? "null" : "bytes");
		}
	}
}
