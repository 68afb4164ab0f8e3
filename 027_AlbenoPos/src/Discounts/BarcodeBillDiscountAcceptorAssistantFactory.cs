/*
 * Picks the acceptor from a configuration query. A result of 1 gives the acceptor that accepts
 * every discount; anything else, including a null turned into 0 by Isnull, gives the one-at-a-time
 * acceptor.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Discounts
{
    internal class BarcodeBillDiscountAcceptorAssistantFactory
    {
        private const string sql = "select Isnull(Parametar1,0) from hubie_pos.dbo.s_StaticneStavkeKonfiguracija where FK_StaticneStavke = 8887 and Neaktivnost = 0";

        internal IModifierAcceptorAssistant Create(Host host)
        {
            if(SCO.Converter.Convert2Int(host.VratiPodatakExecuteText(sql)) == 1)
                return new BarcodeBillDiscountAcceptorAssistantAll();

            return new BarcodeBillDiscountAcceptorAssistant();
        }
    }
}
