/*
 * Takes the reduce-tax flag from the partner's IsExemptVat field in the partners proxy result,
 * read once in the constructor.
 */
using Albeno.Pos.UI.Forms;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// If info comes from partners proxy
    /// </summary>
    class ReceiptFiscalParameterReduceTaxPartnersProxy : IReceiptFiscalParameterReduceTax
    {
        bool reduceTax;
        internal ReceiptFiscalParameterReduceTaxPartnersProxy(PartnersProxy partnerProxy)
        {
            // Any exception along the property chain, such as a null proxy, result or partner
            // info, leaves the flag false instead of failing construction.
            try
            {
                reduceTax = partnerProxy.PartnersResultProxy.Result.PartnerInfo.IsExemptVat;
            }
            catch
            {
                reduceTax = false;
            }
        }
        #region IReceiptFiscalParameterReduceTax Members

        public bool ReduceTax
        {
            get
            {
                return reduceTax;
            }
        }

        #endregion
    }
}
