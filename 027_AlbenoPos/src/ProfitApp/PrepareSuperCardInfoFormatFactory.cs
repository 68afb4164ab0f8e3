/*
 * Picks the printer that lays out a loyalty card info slip. With no card configuration it returns
 * the Cg layout, which takes the host and reads the currency itself. Otherwise it reads the
 * currency short name from the host's unit. If the new-model check passes it chooses between the
 * Rs and Mne annual layouts, and if not it uses the older Rs layout.
 */
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos.ProfitApp
{
    class PrepareSuperCardInfoFormatFactory
    {
        internal IStringCollectionFormatPrint Create(int papertWidth, ILoyaltyCardInfoResponse cardResponce,
            Host host, string cardNumber, ILoyaltyCardConfiguration config, IFormatLiner formatLiner)
        {
            if (config != null)
            {
                string currency = host.User.Point.Sector.Unit.CurrencyDisplayShortName;
                if (LoyaltySuperCardConfiguration.LoyaltyCardActivateNewModel(host))
                {
                    // ToLower makes the match case-insensitive, so any currency code other than
                    // eur picks the Rs annual layout.
                    if (config.CurrencyCode.ToLower() != "eur") //RS MODEL
                    {
                        return new SuperCardInfoFormatPrintRsAnnual(papertWidth, cardResponce, currency, cardNumber, formatLiner);
                    }
                    else //MNE MODEL
                    {
                        return new SuperCardInfoFormatPrintMneAnnual(papertWidth, cardResponce, currency, cardNumber, formatLiner);
                    }
                }
                else
                {
                    return new SuperCardInfoFormatPrintRs(papertWidth, cardResponce, currency, cardNumber, formatLiner);
                }
            }
            else
            {
                return new SuperCardInfoFormatPrintCg(papertWidth, cardResponce, host, cardNumber, formatLiner);
            }
        }
    }
}
