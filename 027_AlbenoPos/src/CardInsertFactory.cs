/*
 * Picks the ICardInsert strategy for a card insertion, sometimes after asking the operator. When
 * the point has loyalty register prompt patterns and a non-empty EnableSeniorCardOnPrompt item, a
 * Permit dialog is shown first and can return the cancel or senior strategy. Otherwise the choice
 * is CardInsertAlter when host.Carder.Alter is set and CardInsert when it is not. Because the
 * dialog opens inside Create, a call can block on user input.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Albeno.Pos.CardsServer;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    internal class CardInsertFactory
    {
        internal ICardInsert Create(Host host, Master owner)
        {
            if (host.User.Point.RegexLoyaltyRegisterPrompt != null && host.User.Point.RegexLoyaltyRegisterPrompt.Count > 0)
            {
                string enableSeniorCardOnPrompt = host.User.Point.StaticItems.GetString(StaticItemType.EnableSeniorCardOnPrompt);

                // Only emptiness is checked; any non-empty value turns the prompt on.
                if (!string.IsNullOrEmpty(enableSeniorCardOnPrompt))
                {
                    Permit permit = new Permit(Strings.List[953], string.Empty, true);

                    permit.EnableSpecial(947);
                    permit.CustomButtonText(130, 954);
                    permit.StartPosition = FormStartPosition.CenterScreen;

                    permit.ShowDialog(owner);

                    ThreeStateResultType permitResult = permit.Result;

                    // Cancel cancels and Special picks the senior flow. Any other result falls
                    // through to the Alter or regular choice below.
                    if (permitResult == ThreeStateResultType.Cancel)
                    {
                        return new CardInsertCancel();
                    }
                    else if (permitResult == ThreeStateResultType.Special)
                    {
                        return new CardInsertSenior(host, owner);
                    }
                }
            }

            // Base.Touch is read at this moment and fixed into the Alter instance.
            if (host.Carder.Alter)
            {
                return new CardInsertAlter(host, owner, Base.Touch);
            }
            else
            {
                return new CardInsert(host, owner);
            }
        }
    }
}
