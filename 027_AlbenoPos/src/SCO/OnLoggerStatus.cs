namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Logger states: None is 0, then On is 1 and Off is 2.
    /// </summary>
    internal enum OnLoggerStatus
    {
        None = 0,
        On = 1,
        Off = 2
    }
}
