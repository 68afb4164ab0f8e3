using System.Windows.Forms;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Validates a payment collection and reports problems as an Errors value.
    /// </summary>
    internal interface IPaymentListValidator
    {
        Errors Validate(PaymentCollection payments);
    }
}
