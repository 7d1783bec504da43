namespace CustomerExperience
{
	/// <summary>
	/// Customer-experience values of the collector: the working directory from which the upload service
	/// sends the document samples that DocumentSampleClient hands it.
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// The working directory of the document-sample uploads (an AbsolutePath expression).
		/// </summary>
		internal const string WorkingDirectory = "[CommonApplicationData]\\CaldaVel\\Enterprise Services\\Customer Experience\\Document Samples";
	}
}
