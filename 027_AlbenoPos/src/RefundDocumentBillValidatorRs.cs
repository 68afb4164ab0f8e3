/*
 * Checks that an embassy refund carries a buyer id, a buyer cost-center id and a tax exemption
 * type, read from AmbasadePodatak1 to 3 at construction. Each null or empty field appends its
 * label to one message. ValidateEmbassyData returns null only when none of the three is missing.
 */
using ESIR_API.Fiscals;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    internal class RefundDocumentBillValidatorRs : IRefundDocumentBillValidator
    {
        private readonly string buyerId;

        private readonly string buyerCostCenterId;

        private readonly string vatExclude;

        internal RefundDocumentBillValidatorRs(BackCollection backs)
        {
            buyerId = backs.AmbasadePodatak1;
            buyerCostCenterId = backs.AmbasadePodatak2;
            vatExclude = backs.AmbasadePodatak3;
        }

        public Errors ValidateEmbassyData()
        {
            string error = string.Empty;

            if (string.IsNullOrEmpty(buyerId))
            {
                error = error + "ID kupca";
            }

            if (string.IsNullOrEmpty(buyerCostCenterId))
            {
                // A comma separator is added only after an earlier label. Example: with buyer id
                // and exemption type missing and cost center present, the message is "ID kupca,
                // Tip oslobođenja poreza".
                error = error + string.Format("{0}{1}", error.Length > 0 ? ", " : string.Empty, "Opciono polje kupca");
            }

            if (string.IsNullOrEmpty(vatExclude))
            {
                error = error + string.Format("{0}{1}", error.Length > 0 ? ", " : string.Empty, "Tip oslobođenja poreza");
            }

            if (string.IsNullOrEmpty(error))
            {
                return null;
            }

            return new Errors(error);
        }
    }
}
