/*
 * Checks whether a cashback amount is acceptable for the given payment method.
 */
using System;
using System.Windows.Forms;

using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    internal interface IPaymentValidator
    {
        Boolean ValidateCashback(PaymentMethod paymentType, Decimal amount);
    }
}
