namespace ZentaTia
{
    /// <summary>
    /// GR_NONE is 0, GR_ALWAYS 1 and GR_OPTIONAL 2, so reordering changes their meaning.
    /// </summary>
    public enum tGlareReductionMode
    {
        GR_NONE,
        GR_ALWAYS,
        GR_OPTIONAL
    }
}
