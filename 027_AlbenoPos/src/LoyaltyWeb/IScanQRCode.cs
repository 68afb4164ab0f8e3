/*
 * Read-only long BasketID and string CardCRD.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    interface IScanQRCode
    {
        long BasketID { get; }
        string CardCRD { get; }
    }
}
