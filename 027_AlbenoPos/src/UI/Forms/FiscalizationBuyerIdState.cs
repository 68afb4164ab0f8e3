namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Buyer id fiscalization states numbered 0 to 3: Null, Init, Validated, Executed.
    /// </summary>
    internal enum FiscalizationBuyerIdState
    { 
        Null = 0,
        Init = 1,
        Validated = 2,
        Executed = 3
    }
}
