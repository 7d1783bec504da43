namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the encoding standards of a document chip.
    /// </summary>
    public enum ChipEncodingStandard
    {
        // Alias members are placed so that ToString() keeps printing the original member names.
        /// <summary>
        /// Same as <see cref="UnDefined"/>.
        /// </summary>
        None = UnDefined,

        /// <summary>
        /// Same as <see cref="UnDefined"/>.
        /// </summary>
        Undefined = UnDefined,

        /// <summary>
        /// The standard is not defined.
        /// </summary>
        UnDefined = 0,

        /// <summary>
        /// Same as <see cref="UnDefined"/>.
        /// </summary>
        Unknown = UnDefined,

        /// <summary>
        /// Same as <see cref="ICAO"/>.
        /// </summary>
        ePassport = ICAO,

        /// <summary>
        /// Same as <see cref="ICAO"/>.
        /// </summary>
        ISO_IEC_14443 = ICAO,

        /// <summary>
        /// ICAO standard.
        /// </summary>
        ICAO = 1,

        /// <summary>
        /// Same as <see cref="EUDL"/>.
        /// </summary>
        EU = EUDL,

        /// <summary>
        /// Same as <see cref="EUDL"/>.
        /// </summary>
        eDL = EUDL,

        /// <summary>
        /// European driving licence standard.
        /// </summary>
        EUDL = 2,

        /// <summary>
        /// Same as <see cref="EUDL"/>.
        /// </summary>
        ICAO_9303_EUID = EUDL,

        /// <summary>
        /// US Department of Defense standard.
        /// </summary>
        DoD = 3,

        /// <summary>
        /// ISO/IEC 18013 driving licence standard.
        /// </summary>
        ISO = 4
    }
}
