/*
 * Returns RegexSuperCardOnPromptSpecial when the sector uses SuperCard, the new model is active
 * and the input contains a semicolon; otherwise it returns LoyaltyRegisterPromptBasic.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos.UI.Paths
{
    internal class ScoPromptOnTextFactory
    {
        internal IScanInputOnPromptSpecial Create(string input, Host host)
        {
            if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard
                && LoyaltySuperCardConfiguration.LoyaltyCardActivateNewModel(host)
                && input.Contains(";"))
                return  new RegexSuperCardOnPromptSpecial(input);
            return new LoyaltyRegisterPromptBasic(input);
        }
    }
}
