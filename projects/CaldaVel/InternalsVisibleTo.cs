using System.Runtime.CompilerServices;

// The platform service program reads the platform settings (SystemSettings, internal to this library).
[assembly: InternalsVisibleTo("CaldaVel.MiteTia.Platform.Service")]
