/*
 * Settable UserName, PassWord, integer PartnerId and integer LocationCode.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    interface IFraudMConfiguration
    {
        string UserName { get; set; }
        string PassWord { get; set; }
        int PartnerId { get; set; }
        int LocationCode { get; set; }
    }
}
