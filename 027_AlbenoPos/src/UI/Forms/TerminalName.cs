namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The action type Master logs for the cashier terminal's whole-receipt void (the 23 the same
    /// log call in the other copy, Master.SessionButtonsAndCashEntry.Repeat.cs, passes).
    /// </summary>
    internal enum TerminalName
    {
        CashierTerminal = 23
    }
}
