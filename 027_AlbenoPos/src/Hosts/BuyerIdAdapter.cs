/*
 * Picks and runs a step that may rewrite the buyer id on a PartnersProxy. BuyerIdAdapter.Create
 * returns EmbassiesBuyerIdAdapter only for the Embassy model when the cost center id starts with
 * "20:". Every other case gets NullBuyerIdAdapter. The caller then calls Modify on whichever
 * adapter it got, and a null result means it may go on.
 */
namespace Albeno.Pos.Hosts
{
    using System;
    using System.Globalization;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI.Forms;

    class EmbassiesBuyerIdAdapter : IPartnersProxyBuyerIdAdapter
    {
        private readonly PartnersProxy _partnerProxy;

        internal EmbassiesBuyerIdAdapter(PartnersProxy partnerProxy)
        {
            _partnerProxy = partnerProxy;
        }

        /// <summary>
        /// Example: a PIB of 123456789 gives BuyerId "10:123456789", which replaces any buyer id
        /// already on the proxy. A PIB of 0 covers both a stored zero and any exception thrown
        /// while reading it.
        /// </summary>
        public Errors Modify()
        {
            long pib = PartnerPib();
            string partnerName = PartnerName();            

            if (pib == 0)
            {
                Logger.Log.Warn("Nedostaje podatak PIB u šifarniku za izabranog kupca. Opcija nije dostupna." + partnerName);

                return new Errors("Nedostaje podatak PIB u šifarniku za izabranog kupca. Opcija nije dostupna." + Environment.NewLine + Environment.NewLine + partnerName);
            }

            _partnerProxy.BuyerId = "10" + ":" + pib;

            return null;
        }

        /// <summary>
        /// Any exception on the way to Result.Name gives an empty name, so Modify can still build
        /// its message.
        /// </summary>
        private string PartnerName()
        {                       
            string nazivPartnera;

            try
            {
                nazivPartnera = _partnerProxy.PartnersResultProxy.Result.Name;

                Logger.Log.Warn("EmbassiesBuyerIdAdapter.Modify(...) ==> _partnerProxy.PartnersResultProxy.Result.Name: " + nazivPartnera);
            }
            catch (Exception ex)
            {
                Logger.Log.Warn("EmbassiesBuyerIdAdapter.Modify(...) ==> _partnerProxy.PartnersResultProxy.Result.Name Exception: " + ex.Message);
                nazivPartnera = string.Empty;
            }

            return nazivPartnera;
        }

        private long PartnerPib()
        {
            long pibPartnera = 0;

            try
            {
                // Any exception along this chain is caught below and turns into 0, which Modify
                // reports as missing.
                pibPartnera = _partnerProxy.PartnersResultProxy.Result.PartnerInfo.TAX_ID;

                Logger.Log.Warn("EmbassiesBuyerIdAdapter.Modify(...) ==> partnerProxy.PartnersResultProxy.Result.PartnerInfo.TAX_ID: " + pibPartnera);
            }
            catch (Exception ex)
            {
                pibPartnera = 0;
                Logger.Log.Warn("EmbassiesBuyerIdAdapter.Modify(...) ==> partnerProxy.PartnersResultProxy.Result.PartnerInfo.TAX_ID Exception: " + ex.Message);
            }
            return pibPartnera;
        }
    }

    class NullBuyerIdAdapter : IPartnersProxyBuyerIdAdapter
    {
        public Errors Modify()
        {
            return null;
        }
    }

    class BuyerIdAdapter
    {
        internal IPartnersProxyBuyerIdAdapter Create(EmbassiesNonFiscalModelConfiguration embassiesNonFiscalModel, PartnersProxy partnerProxy)
        {     
            // Example: model Embassy with BuyerCostCenterId "20:ABC" matches. "21:ABC", an empty
            // id or any other model gets the null adapter. The prefix is built with the invariant
            // culture, so it is always "20:".
            if (embassiesNonFiscalModel == EmbassiesNonFiscalModelConfiguration.Embassy && !string.IsNullOrEmpty(partnerProxy.BuyerCostCenterId) && partnerProxy.BuyerCostCenterId.StartsWith(string.Format(CultureInfo.InvariantCulture, "{0}:", 20)))
            {
                Logger.Log.Info("BuyerIdAdapter on Create IPartnersProxyBuyerIdAdapter.EmbassiesBuyerIdAdapter()");
                
                return new EmbassiesBuyerIdAdapter(partnerProxy);
            }
                
            return new NullBuyerIdAdapter();
        }
    }
}
