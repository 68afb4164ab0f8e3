using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// <para></para>Giring.
    /// </summary>
    internal class MessageAlertDisplay
    {

        /// <summary>
        /// Korigovano 07.09.2017 ... Skinuti vaga u razlog je na pop up displayu
        /// Korigovano 07.09.2017 ... skinut dbtag jer se labelovi naslove (slave bitno je dodati applicaiton "Owner")
        /// Namerno nije iskoriscen delegat zato sto stoji testimput message zato je uradjen modifikovan return delegat
        /// Korigovano 06.07.2017 .... Odrediti patern jel se vaga skida sa Pop up ako ce svi definitivno da dobiju pop up
        /// Distrakcija na vagi poziva poruke od racunara i upuceni kasir pobrise pogresnu poruku kad novi proizvod skenira ...
        /// Datum 20.12.2016 Poruka o proizvodima koji krive magnetni nalep na asortimanima koji se pakuju u korpu (osim vinskih apotekarskih kozmetickih)
        /// </summary>
        /// <param name="owner">typeof(this)</param>
        /// <param name="cardsServer">E-Novac Card server list</param>
        /// <param name="unitName">Naziv prodajnog objekta</param>
        public static void MessageAlertDisplayCarderInfo(IWin32Window owner, Albeno.Pos.CardsServer.Card cardsServer, string unitName)
        {
            
            string actionEvents = String.Empty;

            // The header is always built, but nothing is shown unless a birthday or patron-saint
            // flag adds text below.
            string draftText = Strings.List[633].ToUpper() + "  " + cardsServer.User.Name.ToUpper() + "\n\n";

            /// Rodjendan
            try
            {
                // A failure reading either flag counts as false, so one failed lookup does not
                // block the other greeting.
                if (cardsServer.User.IsBirthday)
                {
                    actionEvents += Strings.List[634].ToUpper() + " !!!\n\n";
                }
            }
            catch
            {
                actionEvents += String.Empty;
            }
            
            try
            {
                if (cardsServer.User.IsSlava)
            {
                    actionEvents += Strings.List[635].ToUpper() + " !!!\n\n";
                }
            }
            catch
            {
                actionEvents += String.Empty;
            }

            // With both flags false the method returns without showing anything.
            if (actionEvents.Length > 0)
            {
                draftText += (actionEvents + Strings.List[636].ToUpper() + " " + unitName.ToUpper());
                // DisplayedMessage is appended only under a greeting, in lower case, after a blank
                // line.
                if (!String.IsNullOrEmpty(cardsServer.User.DisplayedMessage) && cardsServer.User.DisplayedMessage.Length > 0)
                {
                    draftText += "\n\n" + cardsServer.User.DisplayedMessage.ToLower();
                }

                // The greeting appears only when the card lookup reports a birthday or
                // patron-saint day.
                MessageAlert.Show(owner, draftText, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28));
            }
        }
    }
}
