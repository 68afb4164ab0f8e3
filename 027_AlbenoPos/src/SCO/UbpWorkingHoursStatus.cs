namespace Albeno.Pos.SCO
{ 
    /// <summary>
    /// Working-hours state with Open at 0, so an unset value reads as Open.
    /// </summary>
    internal enum UbpWorkingHoursStatus
    { 
        Open = 0,
        Closed = 1
    }
}
