/*
 * Holds the id, fiscal payment type and display name chosen for a card payment. The default
 * instance has Id 0, type Card and an empty name. GetEftPayment treats an Id of 0 as no match.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos.Devices;
    using System;

    internal class EftPaymentMethod
    {
        internal EftPaymentMethod()
        {
            this.Id = 0;
            this.Type = Albeno.Pos.Devices.PaymentType.Card;
            this.Name = string.Empty;
        }

        internal EftPaymentMethod(int idPayment, Albeno.Pos.Devices.PaymentType paymentType, string paymentName)
        {
            this.Id = idPayment;
            this.Type = paymentType;
            this.Name = paymentName;
        }

        internal int Id { get; private set; }
        internal Albeno.Pos.Devices.PaymentType Type { get; private set; }
        internal string Name { get; private set; }
    }
}
