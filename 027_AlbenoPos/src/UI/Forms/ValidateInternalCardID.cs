/*
 * Builds an InternalCard from a scanned card tag. CARDTAG_ID is set to the input and
 * host.GetSetRadnikPodatak fills the rest, with 0 passed where the SAP validator passes a chosen
 * employee Ptr.
 */
using Albeno.Pos.Hosts;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    ////Radnici sa karticama

    internal class ValidateInternalCardID : IValidateInternalCard
    {
        private Host host;

        internal ValidateInternalCardID (Host host)
        {
            this.host = host;
        }
        public InternalCard GetInternalCard (string input)
        {
            InternalCard RapInternalCard = new InternalCard();
            RapInternalCard.CARDTAG_ID = input;
            host.GetSetRadnikPodatak(input, 0, RapInternalCard);
            return RapInternalCard;
        }
    }
}
