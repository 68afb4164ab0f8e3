/*
 * A settings bag for the loyalty card service with public setters and no defaults, so the timeout
 * starts at 0 and every string at null until a caller fills it.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    public class LoyaltyCardConfigurator : ILoyaltyCardConfiguration
    {
        public int TimeOutMillisec { get; set; }
        public string ApiUser { get; set; }
        public string ApiPassword { get; set; }
        public string ProductCode { get; set; }
        public string UnitCode { get; set; }
        public string CurrencyCode { get; set; }
        public bool Istest { get; set; }
        public string LoyaltyServicePath { get; set; }
    }
}
