/*
 * Declares an internal delegate that turns an identification record, an element identifier and
 * element data into a string, and two internal enums in which later names reuse earlier numeric
 * values.
 */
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
        Fifth = 5,
        FirstLast = First,
        FirstLastWithAffixes = Second,
        LastFirst = Third,
        LastFirstWithAffixes = Fourth,
        LastMiddle = Fifth
    }

    internal enum Mode
    {
        Off = 0,
        On = 1,
        Auto = 2,
        Manual = 3,
        Unspecified = Off,
        kg = On,
        lb = Auto,
        NorthCarolina = On,
        Colorado = Auto,
        Michigan = Manual,
        NewYork = 4
    }
}
