namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the encodings of images stored on a document chip.
    /// </summary>
    public enum ChipImageEncoding
    {
        /// <summary>
        /// Unspecified encoding.
        /// </summary>
        Unspecified,

        /// <summary>
        /// Bitmap encoding.
        /// </summary>
        Bmp,

        /// <summary>
        /// JPEG encoding.
        /// </summary>
        Jpeg,

        /// <summary>
        /// JPEG 2000 encoding.
        /// </summary>
        Jpeg2000,

        /// <summary>
        /// WSQ encoding.
        /// </summary>
        Wsq,

        /// <summary>
        /// PNG encoding.
        /// </summary>
        Png,

        /// <summary>
        /// Same value as Jpeg2000, so parsing either name gives the same member and the two compare
        /// equal.
        /// </summary>
        JPEG2000 = Jpeg2000
    }
}
