/*
 * A sealed subclass of ConsularID that declares no members of its own.
 */
namespace MelmeVel.DLIDLib.Consular
{
    public sealed class ConsularID_MX : ConsularID
    {
    }
}
