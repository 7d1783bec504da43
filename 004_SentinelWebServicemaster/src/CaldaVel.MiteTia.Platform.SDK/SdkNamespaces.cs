// Namespaces of the platform SDK that the controller imports; the SDK version built here keeps their types
// in CaldaVel.MiteTia.SDK.
namespace CaldaVel.MiteTia.Platform.SDK { }
namespace CaldaVel.MiteTia.SDK.DeviceScanUtilities { }
