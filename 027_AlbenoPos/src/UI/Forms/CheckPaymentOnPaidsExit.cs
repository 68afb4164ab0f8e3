/*
 * Returns the name of the first collection entry whose Id matches the given payment's Id,
 * otherwise an empty string.
 */
using Albeno.Pos;

namespace Albeno.Pos.UI.Forms
{
    class CheckPaymentOnPaidsExit
    {
        internal static string Check(PaymentCollection payments, Payment payment)
      {
          foreach(Payment _pay in payments)
          {
              if (_pay.Id == payment.Id)
                  return _pay.Name;

          }
          return string.Empty;

      }
    }
}
