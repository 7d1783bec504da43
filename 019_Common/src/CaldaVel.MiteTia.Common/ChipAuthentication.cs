namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the authentication mechanisms of a document chip.
    /// </summary>
    public enum ChipAuthentication
    {
        // Alias members are placed so that ToString() keeps printing the original member names.
        /// <summary>
        /// Same as <see cref="ActiveAuthentication"/>.
        /// </summary>
        AA = ActiveAuthentication,

        /// <summary>
        /// Active authentication.
        /// </summary>
        ActiveAuthentication = 0,

        /// <summary>
        /// Same as <see cref="ActiveAuthentication"/>.
        /// </summary>
        DosAa = ActiveAuthentication,

        /// <summary>
        /// Same as <see cref="ActiveAuthentication"/>.
        /// </summary>
        Data_DG15 = ActiveAuthentication,

        /// <summary>
        /// Basic access control.
        /// </summary>
        BasicAccessControl,

        /// <summary>
        /// Same as <see cref="BasicAccessControl"/>.
        /// </summary>
        BAC = BasicAccessControl,

        /// <summary>
        /// Same as <see cref="BasicAccessControl"/>.
        /// </summary>
        DosBac = BasicAccessControl,

        /// <summary>
        /// Same as <see cref="ChipAuthentication"/>.
        /// </summary>
        CA = ChipAuthentication,

        /// <summary>
        /// Same as <see cref="ChipAuthentication"/>.
        /// </summary>
        EAC = ChipAuthentication,

        /// <summary>
        /// Same as <see cref="ChipAuthentication"/>.
        /// </summary>
        DosEac = ChipAuthentication,

        /// <summary>
        /// Chip authentication.
        /// </summary>
        ChipAuthentication = 2,

        /// <summary>
        /// Same as <see cref="ChipAuthentication"/>.
        /// </summary>
        ChipAccessControl = ChipAuthentication,

        /// <summary>
        /// Passive authentication.
        /// </summary>
        PassiveAuthentication,

        /// <summary>
        /// Same as <see cref="PassiveAuthentication"/>.
        /// </summary>
        PA = PassiveAuthentication,

        /// <summary>
        /// Same as <see cref="PassiveAuthentication"/>.
        /// </summary>
        DosPassive = PassiveAuthentication,

        /// <summary>
        /// Supplemental access control.
        /// </summary>
        SupplementalAccessControl,

        /// <summary>
        /// Same as <see cref="SupplementalAccessControl"/>.
        /// </summary>
        SAC = SupplementalAccessControl,

        /// <summary>
        /// Same as <see cref="SupplementalAccessControl"/>.
        /// </summary>
        PACE = SupplementalAccessControl,

        /// <summary>
        /// Same as <see cref="SupplementalAccessControl"/>.
        /// </summary>
        DosPace = SupplementalAccessControl,

        /// <summary>
        /// Terminal authentication.
        /// </summary>
        TerminalAuthentication,

        /// <summary>
        /// Same as <see cref="TerminalAuthentication"/>.
        /// </summary>
        TA = TerminalAuthentication
    }
}
