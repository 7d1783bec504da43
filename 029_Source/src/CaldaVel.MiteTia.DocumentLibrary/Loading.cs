using System;
namespace CaldaVel.MiteTia.DocumentLibrary
{
    /// <summary>
    /// Event data that carries a single flag.
    /// </summary>
    public sealed class LoadingEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="installRequired">Value indicates if IDV Document Library is installed before running this application</param>
        public LoadingEventArgs(bool installRequired)
        {
            // The flag is fixed at construction and there is no setter, so it stays the same for
            // the life of the event.
            _installRequired = installRequired;
        }
        /// <summary>
        /// Value indicates if idv document library is installed before running this application
        /// </summary>
        public bool InstallRequired
        {
            get
            {
                return _installRequired;
            }
        }
        #region instance field declarations
        private bool _installRequired;
        #endregion
    }
}
