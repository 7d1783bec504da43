namespace CaldaVel.MiteTia.Platform.Engine
{
    using System.Reflection;
    using CaldaVel.Common;

    /// <summary>
    /// This class determines whether the Chip contents were "passively" authenticated and
    /// sets the Result accordingly.
    /// </summary>
    [Obfuscation(Exclude = true)]
    sealed class ChipPassiveAuthenticator : Authenticator
    {
        /// <summary>
        /// Creates a new authenticator using the specified settings.
        /// </summary>
        public ChipPassiveAuthenticator(ISettingCollection settings)
            : base(settings)
        { }
    }
}
