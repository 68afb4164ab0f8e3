// The data layer's tests (tests/Albeno.Tests/PosData) drive the till's internal classes.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Albeno.Tests")]
