using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Performs a fiscal deposit for a payment collection on the given fiscal device and host.
    /// </summary>
    internal interface IFiscalDepositCashBack
    {
        Errors DoDeposit(IFiscal fiscal, PaymentCollection paymentCollection, Host host);
    }
}
