namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Receipt handler kinds; None is 0, followed by SelfCheckOut, SelfScan and Mscan.
    /// </summary>
    internal enum ReceiptHandlerType
    {
        None = 0,
        SelfCheckOut = 1, 
        SelfScan = 2, 
        Mscan = 3
    }
}
