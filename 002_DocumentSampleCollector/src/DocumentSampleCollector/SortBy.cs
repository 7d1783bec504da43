namespace DocumentSampleCollector
{
	public enum SortBy
	{
		ByDate,
		ByDocumentType,
		/// <summary>
		/// ByCaptureLocation has this same value, so the two are interchangeable.
		/// </summary>
		ByReader,
		/// <summary>The reader that captured the sample (SampleGroup's name for ByReader).</summary>
		ByCaptureLocation = ByReader
	}
}
