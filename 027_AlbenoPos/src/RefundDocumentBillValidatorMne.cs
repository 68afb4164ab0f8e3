/*
 * Checks that an embassy refund carries the tax exemption type, which the constructor reads from
 * AmbasadePodatak3. ValidateEmbassyData returns null when that value is present and an Errors
 * naming the missing field when it is null or empty.
 */
namespace Albeno.Pos
{
    internal class RefundDocumentBillValidatorMne : IRefundDocumentBillValidator
    {
        private readonly string vatExclude;

        internal RefundDocumentBillValidatorMne(BackCollection backs)
        {
            vatExclude = backs.AmbasadePodatak3;
        }

        public Errors ValidateEmbassyData()
        {
            string error = string.Empty;

            if (string.IsNullOrEmpty(vatExclude))
            {
                // error is still empty at this point, so the separator branch adds nothing.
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
