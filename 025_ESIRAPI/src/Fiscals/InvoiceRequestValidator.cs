/*
 * Holds one IInvoiceRequestValidate chosen by the caller and forwards Validate to its Validated,
 * returning null on success or that validator's error.
 */
namespace ESIR_API.Fiscals
{
    public class InvoiceRequestValidator
    {
        private IInvoiceRequestValidate validator;

        public InvoiceRequestValidator(IInvoiceRequestValidate validator)
        {
            this.validator = validator;
        }

        public Errors Validate()
        {
            return validator.Validated();
        }
    }
}
