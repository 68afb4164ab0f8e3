/*
 * Exposes the implemented Payment through one read-only property.
 */
namespace Albeno.Pos.UI.Forms
{
    internal interface IPaymentImplemeter
    { 
        Payment ImplementPayment { get; }
    }
}
