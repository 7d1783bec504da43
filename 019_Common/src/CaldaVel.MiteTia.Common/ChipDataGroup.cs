namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Defines the data groups stored on a document chip.
    /// </summary>
    public enum ChipDataGroup
    {
        // Alias members are placed so that ToString() keeps printing the original member names.
        /// <summary>
        /// Same as <see cref="COM"/>.
        /// </summary>
        ConfigurationData = COM,

        /// <summary>
        /// Same as <see cref="COM"/>.
        /// </summary>
        EF_COM = COM,

        /// <summary>
        /// Common data.
        /// </summary>
        COM = 0,

        /// <summary>
        /// Same as <see cref="COM"/>.
        /// </summary>
        File_COM = COM,

        /// <summary>
        /// Same as <see cref="DG1"/>.
        /// </summary>
        File_DG1 = DG1,

        /// <summary>
        /// Same as <see cref="DG1"/>.
        /// </summary>
        DataGroup1 = DG1,

        /// <summary>
        /// Data group 1.
        /// </summary>
        DG1 = 1,

        /// <summary>
        /// Same as <see cref="DG2"/>.
        /// </summary>
        File_DG2 = DG2,

        /// <summary>
        /// Same as <see cref="DG2"/>.
        /// </summary>
        DataGroup2 = DG2,

        /// <summary>
        /// Data group 2.
        /// </summary>
        DG2 = 2,

        /// <summary>
        /// Same as <see cref="DG3"/>.
        /// </summary>
        File_DG3 = DG3,

        /// <summary>
        /// Data group 3.
        /// </summary>
        DG3 = 3,

        /// <summary>
        /// Same as <see cref="DG4"/>.
        /// </summary>
        File_DG4 = DG4,

        /// <summary>
        /// Data group 4.
        /// </summary>
        DG4 = 4,

        /// <summary>
        /// Data group 5.
        /// </summary>
        DG5,

        /// <summary>
        /// Same as <see cref="DG5"/>.
        /// </summary>
        File_DG5 = DG5,

        /// <summary>
        /// Data group 6.
        /// </summary>
        DG6,

        /// <summary>
        /// Same as <see cref="DG6"/>.
        /// </summary>
        File_DG6 = DG6,

        /// <summary>
        /// Same as <see cref="DG6"/>.
        /// </summary>
        DataGroup6 = DG6,

        /// <summary>
        /// Same as <see cref="DG7"/>.
        /// </summary>
        File_DG7 = DG7,

        /// <summary>
        /// Data group 7.
        /// </summary>
        DG7 = 7,

        /// <summary>
        /// Same as <see cref="DG8"/>.
        /// </summary>
        File_DG8 = DG8,

        /// <summary>
        /// Data group 8.
        /// </summary>
        DG8 = 8,

        /// <summary>
        /// Same as <see cref="DG9"/>.
        /// </summary>
        File_DG9 = DG9,

        /// <summary>
        /// Data group 9.
        /// </summary>
        DG9 = 9,

        /// <summary>
        /// Same as <see cref="DG10"/>.
        /// </summary>
        File_DG10 = DG10,

        /// <summary>
        /// Data group 10.
        /// </summary>
        DG10 = 10,

        /// <summary>
        /// Same as <see cref="DG11"/>.
        /// </summary>
        File_DG11 = DG11,

        /// <summary>
        /// Data group 11.
        /// </summary>
        DG11 = 11,

        /// <summary>
        /// Data group 12.
        /// </summary>
        DG12,

        /// <summary>
        /// Same as <see cref="DG12"/>.
        /// </summary>
        File_DG12 = DG12,

        /// <summary>
        /// Data group 13.
        /// </summary>
        DG13,

        /// <summary>
        /// Same as <see cref="DG13"/>.
        /// </summary>
        File_DG13 = DG13,

        /// <summary>
        /// Same as <see cref="DG14"/>.
        /// </summary>
        File_DG14 = DG14,

        /// <summary>
        /// Same as <see cref="DG14"/>.
        /// </summary>
        DataGroup14 = DG14,

        /// <summary>
        /// Data group 14.
        /// </summary>
        DG14 = 14,

        /// <summary>
        /// Same as <see cref="DG15"/>.
        /// </summary>
        File_DG15 = DG15,

        /// <summary>
        /// Data group 15.
        /// </summary>
        DG15 = 15,

        /// <summary>
        /// Same as <see cref="DG15"/>.
        /// </summary>
        DataGroup15 = DG15,

        /// <summary>
        /// Data group 16.
        /// </summary>
        DG16,

        /// <summary>
        /// Same as <see cref="DG16"/>.
        /// </summary>
        File_DG16 = DG16,

        /// <summary>
        /// Same as <see cref="DG16"/>.
        /// </summary>
        DataGroup16 = DG16,

        /// <summary>
        /// Same as <see cref="CardAccess"/>.
        /// </summary>
        EF_CARD_ACCESS = CardAccess,

        /// <summary>
        /// Card access file.
        /// </summary>
        CardAccess = 17,

        /// <summary>
        /// Same as <see cref="CardAccess"/>.
        /// </summary>
        File_CardAccess = CardAccess,

        /// <summary>
        /// Same as <see cref="CVCA"/>.
        /// </summary>
        EF_CVCAFile = CVCA,

        /// <summary>
        /// Country verifying certification authority file.
        /// </summary>
        CVCA = 18,

        /// <summary>
        /// Same as <see cref="SOD"/>.
        /// </summary>
        EF_SOD = SOD,

        /// <summary>
        /// Same as <see cref="SOD"/>.
        /// </summary>
        File_SOD = SOD,

        /// <summary>
        /// Same as <see cref="SOD"/>.
        /// </summary>
        Security = SOD,

        /// <summary>
        /// Document security object.
        /// </summary>
        SOD = 19,

        /// <summary>
        /// Same as <see cref="SOD"/>.
        /// </summary>
        DataGroup17 = SOD,

        /// <summary>
        /// Same as <see cref="SOD"/>.
        /// </summary>
        DataGroup19 = SOD,

        /// <summary>
        /// Card security file.
        /// </summary>
        CardSecurity = 20,

        /// <summary>
        /// Chip security file.
        /// </summary>
        ChipSecurity = 21,

        /// <summary>
        /// Same as <see cref="DG18"/>.
        /// </summary>
        File_DG18 = DG18,

        /// <summary>
        /// Data group 18.
        /// </summary>
        DG18 = 22,

        /// <summary>
        /// Same as <see cref="DG18"/>.
        /// </summary>
        DataGroup18 = DG18
    }
}
