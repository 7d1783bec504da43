namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents the type of secret
    /// </summary>
    public enum SecretType
    {
        /// <summary>
        /// MRZ
        /// </summary>
        MRZ,
        /// <summary>
        /// An alias with the same value as MRZ, which is zero because MRZ comes first.
        /// </summary>
        BcIdentifier = MRZ,

        /// <summary>
        /// CAN
        /// </summary>
        CAN
    }
}
