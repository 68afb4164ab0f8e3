/*
 * Captures a draft's total tax at construction and exposes it, boxed as a decimal, as the result,
 * alongside the configuration type it was built with.
 */
namespace Albeno.Pos.SCO
{
    internal class GeneratePaymentsUserInterfaceTax : IGenerateUserInterface
    {
        private readonly GenerateUserInterfaceType generatedPaymentsUserInterfaceType;
        private readonly decimal totalTax;
        internal GeneratePaymentsUserInterfaceTax(GenerateUserInterfaceType generatedPaymentsUserInterfaceType, Draft draft)
        {
            this.generatedPaymentsUserInterfaceType = generatedPaymentsUserInterfaceType;

            try
            {
                // Any exception while reading the total is swallowed, which leaves the total at
                // zero.
                this.totalTax = draft.TaxRateDraftItems.TotalTaxer;
            }
            catch { }
        }

        public GenerateUserInterfaceType GeneratePaymentsUserInterfaceType
        { get { return this.generatedPaymentsUserInterfaceType; } }

        public object ObjectResult
        { get { return this.totalTax; } }

    }
}
