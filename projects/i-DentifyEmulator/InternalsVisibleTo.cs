using System.Runtime.CompilerServices;

// The tests reach the program's internal helpers, view models and settings.
[assembly: InternalsVisibleTo("MiteTia.Tests")]
