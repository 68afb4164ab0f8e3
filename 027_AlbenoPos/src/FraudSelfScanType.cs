namespace Albeno.Pos
{
    /// <summary>
    /// Values of the till's EnableSelfScan setting for which the fraud service is set up:
    /// SelfScan alone (1) and SelfScan together with MScan (3); 2 is MScan alone.
    /// </summary>
    internal enum FraudSelfScanType
    {
        SelfScan = 1,
        Mixed = 3
    }
}
