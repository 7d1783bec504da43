/*
 * Event arguments carrying a single string value, set once in the constructor; the private setter
 * keeps it read-only for handlers.
 */
#region Usings

using System;

#endregion

namespace CaldaVel.MiteTia.Platform.Engine
{
    public sealed class DataAccessKeyEventArgs : EventArgs
    {
        #region Constructors

        public DataAccessKeyEventArgs(string value)
        {
            this.Value = value;
        }

        #endregion

        #region Properties

        public string Value { get; private set; }

        #endregion

    }
}
