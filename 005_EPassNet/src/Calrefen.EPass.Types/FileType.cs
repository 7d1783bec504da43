namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represent the type of file
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// Unknown file type
        /// </summary>
        Unknown,
        /// <summary>
        /// security object file (.sod)
        /// </summary>
        SOD,
        /// <summary>
        /// An alias with the same value as SOD; COM still counts on from SOD, so the numbering does
        /// not shift.
        /// </summary>
        DefSOD = SOD,
        /// <summary>
        /// common data file (.com)
        /// </summary>
        COM,
        /// <summary>
        /// An alias with the same value as COM. Values are cast to int for the native file request,
        /// so inserting a member renumbers every member after it.
        /// </summary>
        EF_01 = COM,
        /// <summary>
        /// CVCA file
        /// </summary>
        CVCA,
        /// <summary>
        /// card security file
        /// </summary>
        CardSecurity,
        /// <summary>
        /// card access file
        /// </summary>
        CardAccess,
        /// <summary>
        /// chip security file
        /// </summary>
        ChipSecurity,
        /// <summary>
        /// common data file in idl format
        /// </summary>
        ComIdl,
        /// <summary>
        /// security object file in idl format
        /// </summary>
        SodIdl
    }
}
