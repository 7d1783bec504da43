namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents the certification holder role
    /// </summary>
    public enum CertificateHolderRole
    {
        /// <summary>
        /// Terminal
        /// </summary>
        Terminal,

        /// <summary>
        /// Foreign document verifier
        /// </summary>
        ForeignDV,

        /// <summary>
        /// Domestic document verifier
        /// </summary>
        DomesticDV,

        /// <summary>
        /// Country verifying certificate authority
        /// </summary>
        CVCA,

        /// <summary>
        /// An unknown cert holder role
        /// </summary>
        Unknown
    }
}
