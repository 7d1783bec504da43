using System.Runtime.CompilerServices;

// The platform service, its system tray and the licence activator read the platform settings (SystemSettings,
// internal to this library).
[assembly: InternalsVisibleTo("CaldaVel.MiteTia.Platform.Service")]
[assembly: InternalsVisibleTo("CaldaVel.MiteTia.Platform.SystemTray")]
[assembly: InternalsVisibleTo("CaldaVel.MiteTia.LicenseActivator")]
