namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the color spaces of images stored on a document chip.
    /// </summary>
    public enum ChipImageColorSpace
    {
        /// <summary>
        /// Unspecified color space.
        /// </summary>
        Unspecified,

        /// <summary>
        /// 24 bit RGB.
        /// </summary>
        RGB24,

        /// <summary>
        /// YUV 4:2:2.
        /// </summary>
        YUV422,

        /// <summary>
        /// 8 bit greyscale.
        /// </summary>
        Greyscale8,

        /// <summary>
        /// Other color space.
        /// </summary>
        Other
    }
}
