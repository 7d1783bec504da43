namespace DocumentSampleCollector
{
	public enum SortBy
	{
		ByDate,
		ByDocumentType,
		ByReader
	}
}
