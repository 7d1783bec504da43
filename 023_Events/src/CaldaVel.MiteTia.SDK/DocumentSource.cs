using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace CaldaVel.MiteTia.SDK
{
	/// <summary>
	/// Where a document came from, as readers that replay document samples report it in
	/// <c>DocumentInfo.Source</c> (a JSON object with Id, Source and DeviceName).
	/// </summary>
	[DataContract(Name = "DocumentSource", Namespace = "")]
	public class DocumentSource
	{
		[DataMember(Name = "Id")]
		private Guid m_Id;
		[DataMember(Name = "Source")]
		private string m_Source;
		[DataMember(Name = "DeviceName")]
		private string m_DeviceName;

		/// <summary>
		/// Gets the id of the document sample.
		/// </summary>
		public Guid Id
		{
			get { return m_Id; }
		}

		/// <summary>
		/// Gets the source the sample was recorded from.
		/// </summary>
		public string Source
		{
			get { return m_Source; }
		}

		/// <summary>
		/// Gets the name of the device the sample was recorded with.
		/// </summary>
		public string DeviceName
		{
			get { return m_DeviceName; }
		}

		/// <summary>
		/// Reads a document source from the text of <c>DocumentInfo.Source</c>.
		/// </summary>
		/// <param name="text">The source text.</param>
		/// <param name="source">The source read, or null.</param>
		/// <returns>True when the text is a document source.</returns>
		public static bool TryParse(string text, out DocumentSource source)
		{
			source = null;
			// Text that does not begin with a brace, after leading whitespace, is taken as a plain
			// source and not a JSON object, so the serializer never runs on it. Null and empty
			// text give false.
			if (string.IsNullOrEmpty(text) || !text.TrimStart().StartsWith("{"))
			{
				return false;
			}
			try
			{
				DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(DocumentSource));
				using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
				{
					source = (DocumentSource)serializer.ReadObject(stream);
				}
				return source != null;
			}
			catch (Exception ex) when (ex is SerializationException || ex is System.Xml.XmlException)
			{
				// Only malformed or mismatching JSON is turned into false; other exceptions reach
				// the caller. The reset keeps a partly read object from being returned.
				source = null;
				return false;
			}
		}
	}
}
