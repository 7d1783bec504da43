namespace ZentaTia
{
    /// <summary>
    /// DOR_ERROR is explicitly -1, and the others are implicitly 0 and 1.
    /// </summary>
    public enum tDocumentOnReaderState
    {
        DOR_NODOCUMENT,
        DOR_DETECTED,
        DOR_ERROR = -1
    }
}
