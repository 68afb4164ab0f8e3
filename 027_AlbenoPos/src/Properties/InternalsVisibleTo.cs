// The device tests (tests/Albeno.Tests/PosDevices) drive the till's internal drivers as the till does.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Albeno.Tests")]
