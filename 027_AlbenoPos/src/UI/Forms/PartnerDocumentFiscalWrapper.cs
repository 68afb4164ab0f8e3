/*
 * Decides which fiscal handling applies when a partner is put on a document, and bundles the
 * outcome into a PartnerDocumentFiscals result. Both wrappers follow the same path. No basket
 * gives an empty result, and a refused document type returns its errors. A VAT-exempt partner on a
 * TmSrb device with a server goes through the embassy flow, and every other case goes to an
 * advance fiscal manager from the factory. PartnerDocumentFiscalWrapper uses the DocumentImport
 * year type and a basket-based tax calculator. PartnerFiscalWrapper uses ManualInput and a
 * draft-based calculator.
 */
using System;
using System.Windows.Forms;
using ESIR_API.Hosts;
using Host = Albeno.Pos.Hosts.Host;
using IServer = ESIR_API.Hosts.IServer;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    internal class PartnerDocumentFiscalWrapper : IPartnerDocumentFiscalsWrapper
    {
        private Albeno.Pos.Devices.IFiscal fiscal;
        private Albeno.Pos.Hosts.Host host;
        private IWin32Window owner;
        private readonly IPartnerDocumentEmbassiesCheck fiscalAllowEmbassies;

        private IServer server;

        private readonly IBuyersIdButtonChoiceResult buyersIdChoiceResult;

        /// <summary>
        /// The document-type check and the buyer-ID choice helper are created once here and reused
        /// by every ManageFiscals call. A null documentTypeCode becomes an empty string before the
        /// factory sees it.
        /// </summary>
        internal PartnerDocumentFiscalWrapper(Albeno.Pos.Devices.IFiscal fiscal, Host host, IWin32Window owner, string documentTypeCode, IServer server)
        {
            this.fiscal = fiscal;
            this.host = host;
            this.owner = owner;
            this.server = server;

            fiscalAllowEmbassies = new PartnerDocumentEmbassiesFactory().Create(String.IsNullOrEmpty(documentTypeCode) ? string.Empty : documentTypeCode, host, fiscal);
            this.buyersIdChoiceResult = new BuyersIdButtonChoiceResulter().Create(host, owner, this.fiscal);
        }
        public IPartnerDocumentFiscals ManageFiscals(PartnerInfo partnerInfo, Albeno.Pos.Basket basket, Draft draft)
        {
            // With no basket nothing is checked. The result holds a None manager, no fiscal
            // parameter, no errors and the null embassy slip handler.
            if (basket == null)
            {
                return new PartnerDocumentFiscals(new AdvanceFiscalManagerNone(), null, null, new EmbassiesNonFiscalNull());
            }
            // For a TmSrb device this check may clear partnerInfo.IsExemptVat, which decides
            // whether the embassy branch below is taken.
            Errors errors = fiscalAllowEmbassies.AllowDocumentType(partnerInfo);
            // A non-null Errors means the document type is refused, so no fiscal manager is built.
            if (errors != null)
            {
                return new PartnerDocumentFiscals(new AdvanceFiscalManagerNone(), null, errors, new EmbassiesNonFiscalNull());
            }
            // All four conditions must hold. In this branch the errors from EmbassyPartnersManage
            // are returned as they are, even when non-null, together with a built fiscal
            // parameter.
            if (fiscal is TmSrb && host.Server != null && partnerInfo != null && partnerInfo.IsExemptVat)
            {

                EmbassyPartners embassPartners = new EmbassyPartners();
                // DocumentImport selects the date-year type for the embassy flow;
                // PartnerFiscalWrapper passes ManualInput here.
                errors = embassPartners.EmbassyPartnersManage(host, basket, owner, draft, EmbassyDateUserYearType.DocumentImport, this.buyersIdChoiceResult);

                // A fresh proxy starts reset with no search result, so it carries only the buyer
                // ID and cost-center ID collected by the embassy flow.
                PartnersProxy partner = new PartnersProxy();
                partner.BuyerId = embassPartners.BufferBuyerId;
                partner.BuyerCostCenterId = embassPartners.BufferBuyerCostCenterId;


                // The reduce-tax value from the embassy flow travels with the partner inside the
                // fiscal parameter.
                ReceiptFiscalParameter fiscalParameter = new ReceiptFiscalParameter(partner, new ReceiptFiscalParameterReduceTaxBase(embassPartners.ReduceTax));
                // The Srb slip handler gets the same proxy and year type as used above.
                return new PartnerDocumentFiscals(new AdvanceFiscalManagerNone(), fiscalParameter, errors, new EmbassiesNonFiscalSrb(this.host.GetCompany, fiscal, host, partner, EmbassyDateUserYearType.DocumentImport));
            }
            // The factory chooses the advance fiscal manager from the device, the partner info,
            // the owner window, the basket's partner and the server.
            IAdvanceFiscalManager advancedFiscalManager = new AdvanceFiscalManagerFactory().Create(this.fiscal, host, partnerInfo, owner, basket.Partner, server);
            // basket.Total is passed by ref, so Manage can change the basket total in place. draft
            // must be non-null here because its Items feed the basket-based tax calculator.
            errors = advancedFiscalManager.Manage(basket, draft, ref basket.Total, new DraftTaxCalculatorOnBasket(draft.Items));
            // The fiscal parameter is built from the partner info stored on the draft, an empty
            // string and the shared buyer-ID choice helper.
            return new PartnerDocumentFiscals(advancedFiscalManager, new ReceiptFiscalParameter(new ReceiptFiscalParameterPartnerInfo(draft.PartnerInfoOnDocument, this.owner, string.Empty, this.buyersIdChoiceResult)), errors, new EmbassiesNonFiscalNull());
        }
    }
    /// <summary>
    /// Same flow as PartnerDocumentFiscalWrapper. It differs only in the ManualInput year type for
    /// the embassy flow and in the draft-based tax calculator on the general path.
    /// </summary>
    internal class PartnerFiscalWrapper : IPartnerDocumentFiscalsWrapper
    {
        private Albeno.Pos.Devices.IFiscal fiscal;
        private Albeno.Pos.Hosts.Host host;
        private IWin32Window owner;
        private readonly IPartnerDocumentEmbassiesCheck fiscalAllowEmbassies;

        private IServer server;

        private readonly IBuyersIdButtonChoiceResult buyersIdChoiceResult;

        internal PartnerFiscalWrapper(Albeno.Pos.Devices.IFiscal fiscal, Host host, IWin32Window owner, string documentTypeCode, IServer server)
        {
            this.fiscal = fiscal;
            this.host = host;
            this.owner = owner;
            this.server = server;

            fiscalAllowEmbassies = new PartnerDocumentEmbassiesFactory().Create(String.IsNullOrEmpty(documentTypeCode) ? string.Empty : documentTypeCode, host, fiscal);
            this.buyersIdChoiceResult = new BuyersIdButtonChoiceResulter().Create(host, owner, this.fiscal);
        }
        public IPartnerDocumentFiscals ManageFiscals(PartnerInfo partnerInfo, Albeno.Pos.Basket basket, Draft draft)
        {
            if (basket == null)
            {
                return new PartnerDocumentFiscals(new AdvanceFiscalManagerNone(), null, null, new EmbassiesNonFiscalNull());
            }
            Errors errors = fiscalAllowEmbassies.AllowDocumentType(partnerInfo);
            if (errors != null)
            {
                return new PartnerDocumentFiscals(new AdvanceFiscalManagerNone(), null, errors, new EmbassiesNonFiscalNull());
            }
            if (fiscal is TmSrb && host.Server != null && partnerInfo != null && partnerInfo.IsExemptVat)
            {

                EmbassyPartners embassPartners = new EmbassyPartners();
                // ManualInput is the year type here, where the document wrapper passes
                // DocumentImport.
                errors = embassPartners.EmbassyPartnersManage(host, basket, owner, draft, EmbassyDateUserYearType.ManualInput, this.buyersIdChoiceResult);

                PartnersProxy partner = new PartnersProxy();
                partner.BuyerId = embassPartners.BufferBuyerId;
                partner.BuyerCostCenterId = embassPartners.BufferBuyerCostCenterId;


                ReceiptFiscalParameter fiscalParameter = new ReceiptFiscalParameter(partner, new ReceiptFiscalParameterReduceTaxBase(embassPartners.ReduceTax));
                return new PartnerDocumentFiscals(new AdvanceFiscalManagerNone(), fiscalParameter, errors, new EmbassiesNonFiscalSrb(this.host.GetCompany, fiscal, host, partner, EmbassyDateUserYearType.ManualInput));
            }
            IAdvanceFiscalManager advancedFiscalManager = new AdvanceFiscalManagerFactory().Create(this.fiscal, host, partnerInfo, owner, basket.Partner, server);
            // Uses DraftTaxCalculatorOnDraft where the document wrapper uses
            // DraftTaxCalculatorOnBasket. basket.Total can still be changed in place through the
            // ref argument.
            errors = advancedFiscalManager.Manage(basket, draft, ref basket.Total, new DraftTaxCalculatorOnDraft(draft.Items));
            return new PartnerDocumentFiscals(advancedFiscalManager, new ReceiptFiscalParameter(new ReceiptFiscalParameterPartnerInfo(draft.PartnerInfoOnDocument, this.owner, string.Empty, this.buyersIdChoiceResult)), errors, new EmbassiesNonFiscalNull());
        }
    }
}
