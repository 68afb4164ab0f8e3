/*
 * Settable customer Name and PhoneNumber strings.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    public interface ILoyaltyCardInfoResponceCustomer
    {
        string Name { get; set; }
        string PhoneNumber { get; set; }
    }
}
