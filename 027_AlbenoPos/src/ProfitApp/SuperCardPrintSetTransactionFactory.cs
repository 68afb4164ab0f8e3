/*
 * Picks the print layout for a loyalty card set-transaction receipt from two switches and passes
 * every argument through unchanged. When the host has the new card model active, ismers chooses
 * between the Rs and Mne annual layouts; otherwise it chooses between the plain Rs and Mne
 * layouts. The factory keeps no state, so each call depends only on its arguments.
 */
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.ProfitApp
{
    internal class SuperCardPrintSetTransactionFactory
    {
        internal IStringCollectionFormatPrint Create(int papertWidth, ILoyaltyCardInfoResponse cardResponce, Host host, string cardNumber, DraftLoyaltyPayment draftLoyaltyPayment, bool ismers, LoyaltyCardSetTransactionResponse cardSetTransactionResponce, bool offLineResponse, IFormatLiner formatLiner)
        {
            if (LoyaltySuperCardConfiguration.LoyaltyCardActivateNewModel(host))
            {
                if (ismers)
                {
                    return new SuperCardPrintSetTransactionRsAnnual(papertWidth, cardResponce, host, cardNumber, draftLoyaltyPayment, cardSetTransactionResponce, offLineResponse, formatLiner);
                }
                return new SuperCardPrintSetTransactionMneAnnual(papertWidth, cardResponce, host, cardNumber, draftLoyaltyPayment, cardSetTransactionResponce, offLineResponse, formatLiner);
            }
            if (ismers)
            {
                return new SuperCardPrintSetTransactionRs(papertWidth, cardResponce, host, cardNumber, draftLoyaltyPayment, cardSetTransactionResponce, offLineResponse, formatLiner);
            }
            return new SuperCardPrintSetTransactionMne(papertWidth, cardResponce, host, cardNumber, draftLoyaltyPayment, cardSetTransactionResponce, offLineResponse, formatLiner);
        }
    }
}
