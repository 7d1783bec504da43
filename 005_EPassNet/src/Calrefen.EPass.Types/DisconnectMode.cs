namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Represents the disconnect mode
    /// </summary>
    public enum DisconnectMode
    {
        /// <summary>
        /// Leave Card
        /// </summary>
        LeaveCard,
        /// <summary>
        /// Reset Card
        /// </summary>
        ResetCard,
        /// <summary>
        /// An alias with the same value as ResetCard; UnpowerCard still counts on from ResetCard,
        /// so its value is unchanged.
        /// </summary>
        Reset = ResetCard,
        /// <summary>
        /// Power Off Card
        /// </summary>
        UnpowerCard,
        /// <summary>
        /// Eject Card
        /// </summary>
        EjectCard
    }
}
