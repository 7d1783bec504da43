namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the sources of images stored on a document chip.
    /// </summary>
    public enum ChipImageSource
    {
        /// <summary>
        /// Unspecified source.
        /// </summary>
        Unspecified,

        /// <summary>
        /// Static photograph from an unknown source.
        /// </summary>
        StaticPhotographFromUnknownSource,

        /// <summary>
        /// Static photograph from a digital still camera.
        /// </summary>
        StaticPhotographFromDigitalStillCamera,

        /// <summary>
        /// Static photograph from a scanner.
        /// </summary>
        StaticPhotographFromScanner,

        /// <summary>
        /// Single video frame from an unknown source.
        /// </summary>
        SingleVideoFrameFromUnknownSource,

        /// <summary>
        /// Single video frame from an analog video camera.
        /// </summary>
        SingleVideoFrameFromAnalogVideoCamera,

        /// <summary>
        /// Single video frame from a digital video camera.
        /// </summary>
        SingleVideoFrameFromDigitalVideoCamera,

        /// <summary>
        /// Unknown source.
        /// </summary>
        Unknown
    }
}
