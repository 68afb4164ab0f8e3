/*
 * Runs the tax-exemption setup before a bill. It validates the sale, asks a three-way question,
 * may let the user select a VAT-filtered partner, then prompts for a buyer id and a cost center
 * id. The answer sets the mode: Ok takes the embassies path, Special aborts, and any other answer
 * goes on without a partner. Once both ids are on the proxy, a BuyerIdAdapter may rewrite BuyerId,
 * and any error it returns fails the whole setup.
 */
namespace Albeno.Pos.Hosts
{
    using System;
    using System.Windows.Forms;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.SCO;
    using Albeno.Pos.UI;
    using Albeno.Pos.UI.Forms;
    using ESIR_API.Fiscals;

    class EmbassySetupSrb : IEmbassySetup
    {
        private EmbassySetupType setupType;
        private bool paidsEvent;
        private Albeno.Pos.EmbassiesNonFiscalModelConfiguration embassiesNonFiscalModel;
        private Host host;
        private decimal total;
        private PartnersProxy partnerProxy = new PartnersProxy();

        internal EmbassySetupSrb(Host host, decimal total)
        {
            this.host = host;
            this.total = total;
        }

        public bool Execute(Master owner)
        {
            IEmbassySetupValidate validator = new EmbassySetupValidate(this.host, this.total);
            Errors message = validator.Validate();

            if (message != null)
            {
                MessageAlert.Show(owner, message.Message);

                return false;
            }

            ThreeStateResultType showResult;
            // Stays Default unless the Ok branch sets Embassies; both list prompts and the final
            // model depend on it.
            InvoiceRequestValidatorType code = InvoiceRequestValidatorType.Default;
            string identificationNumber = string.Empty;
            string identificationNumber2 = string.Empty;

            Permit permit = new Permit("Oslodođenje od poreza", "", true);
            permit.CustomButtonText(908, 733);
            permit.EnableSpecial(632);
            permit.StartPosition = FormStartPosition.CenterScreen;
            permit.ShowDialog(owner);
            showResult = permit.Result;

            // Special returns false at once, before any partner or id is asked for.
            if (showResult == ThreeStateResultType.Special)
            {
                return false;
            }

            // Only the Ok answer goes through partner selection. Any other result keeps code at
            // Default and goes straight to the id prompts with no partner chosen.
            if (showResult == ThreeStateResultType.Ok)
            {
                code = InvoiceRequestValidatorType.Embassies;
                this.partnerProxy.DoSet(host, owner, false, PartnersProxyFilter.FilterVat);

                if (this.partnerProxy.PartnersResultProxy.ResultStatus == Partners.ResultStatusType.Cancel)
                {
                    this.partnerProxy.DoReset();

                    return false;
                }
            }

            using (PredefinedListTextBoxInput input = new PredefinedListTextBoxInput(new SubListInputBuyerId(code)))
            {
                DialogResult dialogResult = input.ShowDialog(owner);
                // identificationNumber2 holds the buyer id, while identificationNumber below holds
                // the cost center id.
                identificationNumber2 = input.Buffer;

                // Cancel or an empty buffer ends the setup with false after showing a message.
                if (dialogResult == DialogResult.Cancel || string.IsNullOrEmpty(identificationNumber2))
                {
                    MessageAlert.Show(owner, "niste izabrali podatak /identifikacioni broj kupca/");

                    return false;
                }
            } 

            using (PredefinedListTextBoxInput input = new PredefinedListTextBoxInput(new SubListListInputBuyerCostCenterId(code)))
            {
                DialogResult dialogResult = input.ShowDialog(owner);
                identificationNumber = input.Buffer;

                if (dialogResult == DialogResult.Cancel || string.IsNullOrEmpty(identificationNumber))
                {
                    MessageAlert.Show(owner, "niste izabrali podatak /opciono polje kupca/");

                    return false;
                }
            }

            // Only the Embassies path gives the Embassy model. Default gives Refaction, which
            // always leads BuyerIdAdapter to return the null adapter.
            this.embassiesNonFiscalModel = (code == InvoiceRequestValidatorType.Embassies) ? EmbassiesNonFiscalModelConfiguration.Embassy : EmbassiesNonFiscalModelConfiguration.Refaction;
            // Both ids must be on the proxy before Create, since Create reads BuyerCostCenterId
            // and the embassies adapter overwrites BuyerId. Example: Embassies, cost center "20:X"
            // and PIB 123 end with BuyerId "10:123" in place of the typed id.
            this.partnerProxy.BuyerId = identificationNumber2;
            this.partnerProxy.BuyerCostCenterId = identificationNumber;

            IPartnersProxyBuyerIdAdapter buyerIdAdapter = new BuyerIdAdapter().Create(this.embassiesNonFiscalModel, this.partnerProxy);

            message = buyerIdAdapter.Modify();

            if (message != null)
            {
                MessageAlert.Show(owner, message.Message);

                return false;
            }

            // PaidsEvent becomes true only on the Embassies path; on the Default path it keeps its
            // earlier value.
            if (code == InvoiceRequestValidatorType.Embassies)
            {
                this.paidsEvent = true;
            }

            return true;
        }

        public EmbassySetupType SetupType
        {
            get { return this.setupType; }
        }

        public bool PaidsEvent
        {
            get { return this.paidsEvent; }
        }

        public Albeno.Pos.EmbassiesNonFiscalModelConfiguration EmbassiesNonFiscalModel
        {
            get { return this.embassiesNonFiscalModel; }
        }

        public PartnersProxy PartnersProxyGet
        {
            get { return this.partnerProxy; }
        }
    }
}
