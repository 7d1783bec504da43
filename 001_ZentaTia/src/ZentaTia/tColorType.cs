namespace ZentaTia
{
    /// <summary>
    /// The implicit values 0, 1 and 2 must match the native constants.
    /// </summary>
    public enum tColorType
    {
        CT_Grayscale_08,
        CT_BGR_24,
        CT_BGRX_32
    }
}
