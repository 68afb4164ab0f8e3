/*
 * Settable loyalty service settings: a millisecond timeout, API user and password, product, unit
 * and currency codes, a test flag and the service path.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    public interface ILoyaltyCardConfiguration
    {
        int TimeOutMillisec { get; set; }
        string ApiUser { get; set; }
        string ApiPassword { get; set; }
        string ProductCode { get; set; }
        string UnitCode { get; set; }
        string CurrencyCode { get; set; }
        bool Istest { get; set; }
        string LoyaltyServicePath { get; set; }
    }
}
