/*
 * Delegate type for callbacks given a new document reader state.
 */
namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    internal delegate void UpdateDocumentStateHandler(DocumentReaderState eState);
}
