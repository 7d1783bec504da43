using MelmeVel.DLIDLib.TravelDocuments;

namespace MelmeVel.DLIDLib
{
    /// <summary>
    /// Countries from which foreign nationals can obtain such things as drivers licenses,
    /// travel documents, etc.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum Country
    {
        /// <summary>
        /// Unspecified is 0, so a Country field that was never assigned reads as Unspecified.
        /// </summary>
        Unspecified = 0,
        USA = 1,
        Canada = 2,
        Mexico = 3,
        Invalid = int.MinValue
    }
}
