// The device and data-layer tests (tests/Albeno.Tests/PosDevices, PosData) drive the till's internal classes as the till does.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Albeno.Tests")]
