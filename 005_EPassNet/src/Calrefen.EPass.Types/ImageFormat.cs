namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents the biometric image format
    /// </summary>
    public enum ImageFormat
    {
        /// <summary>
        /// Unknown format
        /// </summary>
        Unknown,

        /// <summary>
        /// Bit mapped image
        /// </summary>
        Bmp,

        /// <summary>
        /// Portable Network Graphics image format
        /// </summary>
        Png,

        /// <summary>
        /// Jpeg image format
        /// </summary>
        Jpeg,

        /// <summary>
        /// Jpeg 2000 image format
        /// </summary>
        Jpeg2K,

        /// <summary>
        /// FBI WSQ image format
        /// </summary>
        Wsq,

        /// <summary>
        /// Lossless Jpeg image format
        /// </summary>
        LosslessJpeg,

        /// <summary>
        /// ISO/IEC 19794-5:2005(E)
        /// </summary>
        Wavelets
    }
}
