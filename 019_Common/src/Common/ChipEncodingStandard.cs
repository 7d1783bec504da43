namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the encoding standards of a document chip.
    /// </summary>
    public enum ChipEncodingStandard
    {
        /// <summary>
        /// The standard is not defined.
        /// </summary>
        UnDefined,

        /// <summary>
        /// ICAO standard.
        /// </summary>
        ICAO,

        /// <summary>
        /// European driving licence standard.
        /// </summary>
        EUDL
    }
}
