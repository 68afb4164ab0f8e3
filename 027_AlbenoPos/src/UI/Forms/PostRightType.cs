namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// User rights Master checks by name: r121 lets the cashier take another partner's pro-forma
    /// invoices (right 25, as the same check in Master.ProFormaInvoice.Repeat.cs reads it).
    /// </summary>
    internal static class PostRightType
    {
        public const int r121 = 25;
    }
}
