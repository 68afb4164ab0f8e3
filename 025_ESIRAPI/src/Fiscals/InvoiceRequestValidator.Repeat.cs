namespace ESIR_API.Fiscals
{
    /// <summary>
    /// The invoice request validator.
    /// </summary>
    public class InvoiceRequestValidator
    {
        /// <summary>
        /// The validator.
        /// </summary>
        private IInvoiceRequestValidate validator;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvoiceRequestValidator"/> class.
        /// </summary>
        /// <param name="validator">
        /// The validator.
        /// </param>
        public InvoiceRequestValidator(IInvoiceRequestValidate validator)
        {
            // Wraps one validation rule so callers run whichever rule was chosen through the same
            // Validate call.
            this.validator = validator;
        }

        /// <summary>
        /// The validate.
        /// </summary>
        /// <returns>
        /// The <see cref="Errors"/>.
        /// </returns>
        public Errors Validate()
        {
            return this.validator.Validated();
        }
    }
}
