namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Voucher data: settable errors, amount, id, month and year, plus a read-only number and an
    /// offline-parsed flag.
    /// </summary>
    internal interface IVoucherSeven
    {
        Errors Error { get; set; }

        string Number { get; }
        decimal Amount { get; set; }
        int Id { get; set; }
        int Month { get; set; }
        int Year { get; set; }
        bool OffLineStringParsed { get; }
    }
}
