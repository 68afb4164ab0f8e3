/*
 * Status codes from the reply's JSON that the client compares exactly.
 */
namespace Albeno.SeniorCardAPI.Configurations
{
    internal class SeniorCardCode
    {
        internal const string BeneficiaryCardMissing = "BENEFICIARY_CARD_MISSING";
        internal const string Success = "SUCCESS";
    }
}
