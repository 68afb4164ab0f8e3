namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The payments a returned-goods receipt is paid back with, for the new receipt's total.
    /// </summary>
    internal interface IOnBacksPaymentCollection
    {
        PaymentCollection GetPaymentCollection(decimal backsTotal);
    }
}
