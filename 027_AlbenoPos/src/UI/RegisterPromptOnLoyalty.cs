/*
 * Chooses the handler for a scanned input based on the loyalty card type of the host point's
 * sector. For SuperCard, an input containing a semicolon under the new model gets the QR handler;
 * otherwise the pattern-list handler is used if patterns are configured. For Internal, the first
 * configured pattern and the EnableSeniorCardOnPrompt setting are passed to the internal handler.
 * All remaining cases get the null handler, which declines. CreateSeniorCards separately sends
 * five-character inputs that match that setting to the senior card handler.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.ApiComponent;

namespace Albeno.Pos.UI
{
    internal class RegisterPromptOnLoyalty
    {
        internal IScanInputOnPromptSpecial Create(Host host, string input, ICardsServerResult cardsServerCurrent)
        {
            if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard)
            {
                if (LoyaltySuperCardConfiguration.LoyaltyCardActivateNewModel(host) && input.Contains(";"))
                {
                    //New model
                    return new RegexSuperCardOnPromptSpecial(input);
                }
                else
                {
                    // When SuperCard has no configured patterns, control passes the Internal test
                    // without a match and reaches the null handler at the end.
                    if (host.User.Point.RegexLoyaltyRegisterPrompt != null && host.User.Point.RegexLoyaltyRegisterPrompt.Count > 0)
                    {
                        return new RegexLoyaltyRegisterPrompt(host.User.Point.RegexLoyaltyRegisterPrompt, input);
                    }
                }
            }

            if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.Internal)
            {
                string regexSuperCardOnPromptConstructor = string.Empty;

                if (host.User.Point.RegexLoyaltyRegisterPrompt != null && host.User.Point.RegexLoyaltyRegisterPrompt.Count > 0)
                {
                    // Only the first pattern is used here, while the SuperCard path tries the
                    // whole list.
                    regexSuperCardOnPromptConstructor = host.User.Point.RegexLoyaltyRegisterPrompt[0];
                }

                if (string.IsNullOrEmpty(regexSuperCardOnPromptConstructor))
                {
                    return new LoyaltyRegisterPromptNull();
                }
                else
                {
                    // This setting becomes the internal handler's five-character pattern. An empty
                    // value turns that branch off there.
                    string regEx = host.User.Point.StaticItems.GetString(StaticItemType.EnableSeniorCardOnPrompt);

                    return new RegexLoyaltyInternalRegisterPrompt(host, input, regexSuperCardOnPromptConstructor, regEx, cardsServerCurrent);
                }
            }

            return new LoyaltyRegisterPromptNull();
        }

        internal IScanInputOnPromptSpecial CreateSeniorCards(Host host, string input, IWin32Window owner)
        {
            string regEx;

            // The setting is read only for inputs of exactly five characters. For example, "1234"
            // gets the null handler with reset false, while an empty input gets it with reset
            // true.
            regEx = input != null && input.Length == 5 ? host.User.Point.StaticItems.GetString(StaticItemType.EnableSeniorCardOnPrompt) : string.Empty;

            if (string.IsNullOrEmpty(regEx) || string.IsNullOrEmpty(input))
            {
                return new LoyaltyRegisterPromptNull(string.IsNullOrEmpty(input));
            }

            // A five-character input that fails the pattern falls through to the null handler with
            // reset false.
            if (Regex.IsMatch(input, regEx))
            {
                var seniorCard = new SeniorCardFactory().Create(host);
                return new SeniorCardPromptSpecial(input, seniorCard, owner);
            }

            return new LoyaltyRegisterPromptNull();
        }
    }
}
