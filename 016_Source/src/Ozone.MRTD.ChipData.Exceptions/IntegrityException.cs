using System;

namespace Ozone.MRTD.ChipData.Exceptions
{
    /// <summary>
    /// Thrown when chip data (EF.SOD, LDS security object) is not fit for the integrity checks.
    /// </summary>
    [Serializable]
    public class IntegrityException : Exception
    {
        /// <summary>
        /// Thrown by SignedData when the bytes cannot be parsed as CMS signed data.
        /// </summary>
        public IntegrityException(string message) : base(message)
        {
        }

        public IntegrityException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
