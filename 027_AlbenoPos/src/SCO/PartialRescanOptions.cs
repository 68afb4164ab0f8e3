namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Partial rescan choices: Cancel, RescanTrue or RescanFalse, numbered 0 to 2.
    /// </summary>
    public enum PartialRescanOptions
    {
        Cancel = 0,
        RescanTrue = 1,
        RescanFalse = 2
    }
}
