/*
 * Collects buyer data for an embassy sale and applies its tax-free payment. EmbassyPartnersManage
 * validates the embassy setup against the basket total, validates the partner info and takes the
 * wrapped buyer id from it, then asks the cashier for a buyer cost-center id. Any failure or
 * cancellation returns an error before the fields change. On success it stores both ids and sets
 * ReduceTax. When the sector has a tax-free payment, it also adds that payment to the draft and
 * lowers the basket total.
 */
using System;
using Albeno.Pos.Hosts;
using System.Windows.Forms;
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms
{
    internal class EmbassyPartners
    {
        private string buyerId;
        private string buyerCostCenterId;
        private bool reduceTax;

        internal Albeno.Pos.Errors EmbassyPartnersManage(Host host, Albeno.Pos.Basket basket, IWin32Window owner, Draft draft, EmbassyDateUserYearType embassyDateUser, IBuyersIdButtonChoiceResult buyersIdChoiceResult)
        {

            // basket is dereferenced here, so it must not be null.
            IEmbassySetupValidate validator = new EmbassySetupValidate(host, basket.Total);
            Errors pos = validator.Validate();
            if (pos != null)
            {
                return pos;
            }
            ESIR_API.Fiscals.InvoiceRequestValidatorType validatorType = ESIR_API.Fiscals.InvoiceRequestValidatorType.Srb;
            string id = string.Empty;
            string idButtonBuyers = string.Empty;
            IReceiptFiscalStringHelper validatorPartnerInfo = new ReceiptFiscalParameterPartnerInfo(draft.PartnerInfoOnDocument,  owner, string.Empty, buyersIdChoiceResult);
            Errors errValidator = validatorPartnerInfo.ValidateMethod();
            if (errValidator != null)
            {
                // Only the validator's message is carried into the returned error.
                return new Errors(errValidator.Message);
            }
            idButtonBuyers = validatorPartnerInfo.BufferWrapped();

            using (PredefinedListTextBoxInput idOpcionalField = new PredefinedListTextBoxInput(new SubListListInputBuyerCostCenterId(validatorType)))
            {
                DialogResult result = idOpcionalField.ShowDialog(owner);
                id = idOpcionalField.Buffer;
                // Choosing OK with an empty entry is treated the same as cancelling.
                if (result == DialogResult.Cancel || string.IsNullOrEmpty(id))
                {
                    return new Errors("Niste izabrali podatak /opciono polje kupca/");
                }
            }

            this.buyerId = idButtonBuyers;
            this.buyerCostCenterId = id;
            this.reduceTax = true;

            #region FreeTax

            // The null implementer is the default when the sector defines no tax-free payment; a
            // payment is added only if ImplementPayment is non-null.
            IPaymentImplemeter implementerTaxFree = new PaymentImplemeterNull();
            if (host.User.Point.Sector.PaymentTaxFree != null)
            {
                implementerTaxFree = new PaymentImplemeterTaxFree(host.User.Point.Sector.PaymentTaxFree, draft, embassyDateUser);
            }

            if (implementerTaxFree.ImplementPayment != null)
            {
                draft.Payments.Add(implementerTaxFree.ImplementPayment);
                basket.Total -= implementerTaxFree.ImplementPayment.Total;
            }

            return null;

            #endregion
        }

        /// <summary>
        /// These properties stay null and false until a call gets past the cost-center dialog.
        /// </summary>
        internal string BufferBuyerId
        {
            get { return this.buyerId; }
        }

        internal string BufferBuyerCostCenterId
        {
            get { return this.buyerCostCenterId; }
        }

        internal bool ReduceTax
        {
            get { return this.reduceTax; }
        }
    }
}
