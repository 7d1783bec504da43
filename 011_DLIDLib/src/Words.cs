using MelmeVel.DLIDLib;

namespace App.DriverLicensing
{
    internal delegate string ElementTransform(IIdentification DLID, string ElementId, string ElementData);

    internal enum Stage
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Fifth = 5
    }

    internal enum Mode
    {
        Off = 0,
        On = 1,
        Auto = 2,
        Manual = 3
    }
}
