using System.Runtime.CompilerServices;

// The tests drive the program's internal managers (settings, history database) as the program does.
[assembly: InternalsVisibleTo("MiteTia.Tests")]
[assembly: InternalsVisibleTo("Palidin.Tests")]
