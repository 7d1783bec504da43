/*
 * Delegate type for callbacks given a document side, lighting and capture settings.
 */
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    internal delegate void ImagePreProcHandler(DocumentSide side, DocumentLighting lighting, DocumentCaptureSettings settings);
}
