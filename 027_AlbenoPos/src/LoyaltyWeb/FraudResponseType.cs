/*
 * Fraud response codes, with NONE at 0 as the default value.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    enum FraudResponseType
    {
        NONE = 0,
        OK = 1,
        NOK = 2,
        ERROR = 3,
    }
}
