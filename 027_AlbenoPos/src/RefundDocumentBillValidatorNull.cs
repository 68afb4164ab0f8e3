/*
 * Validator that accepts every refund: ValidateEmbassyData returns null, meaning no errors.
 */
namespace Albeno.Pos
{
    internal class RefundDocumentBillValidatorNull : IRefundDocumentBillValidator
    {
        public Errors ValidateEmbassyData()
        {
            return null;
        }
    }
}
