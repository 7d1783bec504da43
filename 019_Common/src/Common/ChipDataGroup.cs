namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the data groups stored on a document chip.
    /// </summary>
    public enum ChipDataGroup
    {
        /// <summary>
        /// Common data.
        /// </summary>
        COM,

        /// <summary>
        /// Data group 1.
        /// </summary>
        DG1,

        /// <summary>
        /// Data group 2.
        /// </summary>
        DG2,

        /// <summary>
        /// Data group 3.
        /// </summary>
        DG3,

        /// <summary>
        /// Data group 4.
        /// </summary>
        DG4,

        /// <summary>
        /// Data group 5.
        /// </summary>
        DG5,

        /// <summary>
        /// Data group 6.
        /// </summary>
        DG6,

        /// <summary>
        /// Data group 7.
        /// </summary>
        DG7,

        /// <summary>
        /// Data group 8.
        /// </summary>
        DG8,

        /// <summary>
        /// Data group 9.
        /// </summary>
        DG9,

        /// <summary>
        /// Data group 10.
        /// </summary>
        DG10,

        /// <summary>
        /// Data group 11.
        /// </summary>
        DG11,

        /// <summary>
        /// Data group 12.
        /// </summary>
        DG12,

        /// <summary>
        /// Data group 13.
        /// </summary>
        DG13,

        /// <summary>
        /// Data group 14.
        /// </summary>
        DG14,

        /// <summary>
        /// Data group 15.
        /// </summary>
        DG15,

        /// <summary>
        /// Data group 16.
        /// </summary>
        DG16,

        /// <summary>
        /// Card access file.
        /// </summary>
        CardAccess,

        /// <summary>
        /// Country verifying certification authority file.
        /// </summary>
        CVCA,

        /// <summary>
        /// Document security object.
        /// </summary>
        SOD
    }
}
