/*
 * Holds a payment method's Id, fiscal type and display name, settable only from inside. The
 * parameterless form gives Id 0, Card and an empty name, which callers treat as "not found".
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos.Devices;

    internal class EftPaymentMethod
    {
        internal EftPaymentMethod()
        {
            this.Id = 0;
            this.Type = PaymentType.Card;
            this.Name = string.Empty;
        }

        internal EftPaymentMethod(int idPayment, PaymentType paymentType, string paymentName)
        {
            this.Id = idPayment;
            this.Type = paymentType;
            this.Name = paymentName;
        }

        internal int Id { get; private set; }

        internal PaymentType Type { get; private set; }

        internal string Name { get; private set; }
    }
}
