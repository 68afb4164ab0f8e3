namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Online deposit kinds: Null at 0, then DepositIn, DepositOut and DepositInCorrection.
    /// </summary>
    internal enum DepositOnLineType
    { 
        Null = 0, 
        DepositIn = 1,
        DepositOut = 2,
        DepositInCorrection = 3
    }
}
