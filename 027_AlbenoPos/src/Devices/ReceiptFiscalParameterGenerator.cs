/*
 * Chooses the fiscal parameter for a receipt, in priority order. Any embassy model other than zero
 * wins and builds a parameter from the partners proxy, including its VAT-exemption flag.
 * Otherwise, online fiscalization reuses the parameter already carried by the receipt copy output.
 * Otherwise, when buyer ID on company cards is enabled, a card sale whose partner has a positive
 * tax ID gets a parameter built from that ID. Every other case returns null.
 */
using System;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Devices
{
    class ReceiptFiscalParameterGenerator
    {
        internal ReceiptFiscalParameter SetParameter(
                            bool carder,
                            PartnerInfo partnerInfoOnDocument,
                            Master owner,
                            IFiscal fiscal,
                            EmbassiesNonFiscalModelConfiguration _embassiesNonFiscalModel,
                            PartnersProxy partnerProxy,
                            ReceiptCopyOutput flagCashAccount,
                            bool enableBuyerIdOnCompanyCards)
        {
            // The enum is compared with zero, so any nonzero configured value takes this branch
            // before the other checks are made.
            if(_embassiesNonFiscalModel != 0)
            {
                Logger.Log.Debug("ReceiptFiscalParameterGenerator ... _embassiesNonFiscalModel != EmbassiesNonFiscalModelConfiguration.None ==> new ReceiptFiscalParameter(partnerProxy, new ReceiptFiscalParameterReduceTaxPartnersProxy(partnerProxy)");
                return new ReceiptFiscalParameter(partnerProxy, new ReceiptFiscalParameterReduceTaxPartnersProxy(partnerProxy));
            }
            if (flagCashAccount.FlagCashAccount == FlagCashAccountType.OnLineFiscalization)
            {
                Logger.Log.Debug("ReceiptFiscalParameterGenerator ... flagCashAccount.FlagCashAccount == FlagCashAccountType.OnLineFiscalization ==> flagCashAccount.FiscalParameter");
                return flagCashAccount.FiscalParameter;
            }
            if (enableBuyerIdOnCompanyCards) // nova opcija za fiskalizaciju na POS-u u kompanijskim karticama
            {
                // Inputs are logged only when the company-card option is on, and before the tax ID
                // test.
                LogParameters(carder, partnerInfoOnDocument);

                // The tax ID must convert to a number above zero; a TAX_ID that converts to 0, for
                // example, skips the card path and the method returns null.
                if (carder && partnerInfoOnDocument != null && Converter.Convert2Long(partnerInfoOnDocument.TAX_ID) > 0)
                {
                    // Building the wrapper also brings the owner form to the front and activates
                    // it.
                    ReceiptFiscalParameterLoyaltyCardWrapper receiptFiscalParameterWrapper = new ReceiptFiscalParameterLoyaltyCardWrapper(partnerInfoOnDocument.TAX_ID.ToString(), owner, fiscal);
                    IReceiptFiscalStringHelper helper = receiptFiscalParameterWrapper.ReceiptFiscalStringHelper;
                    // The helper can be null if the device is not TmSrb, and then the result is
                    // null.
                    if (helper == null)
                    {
                        return null;
                    }
                    Logger.Log.Debug("return new ReceiptFiscalParameter(parameterHelper) OK");
                    return new ReceiptFiscalParameter(helper);
                }
            }
            return null;
        }

        private void LogParameters(bool carder, PartnerInfo partnerInfoOnDocument)
        {
            Logger.Log.Debug("ReceiptFiscalParameterGenerator .... parameter check");
            // Any exception while logging is caught and logged, so parameter selection goes on.
            try
            {
                Logger.Log.Debug("ParameterCheck ... carder = " + carder.ToString());
                if (partnerInfoOnDocument != null)
                {
                    Logger.Log.Debug("ParameterCheck ... partnerInfoOnDocument != null");
                    Logger.Log.Debug("ParameterCheck ... TAX_ID = " + Converter.Convert2Long(partnerInfoOnDocument.TAX_ID) + "===>" + partnerInfoOnDocument.TAX_ID);
                }
                else
                {
                    Logger.Log.Debug("ParameterCheck ... partnerInfoOnDocument == null");
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug("Exception ParameterCheck ... ReceiptFiscalParameterGenerator>>", ex);
            }

        }
    }
}
