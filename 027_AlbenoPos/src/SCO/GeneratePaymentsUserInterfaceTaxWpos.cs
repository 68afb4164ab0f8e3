/*
 * Sums TagInsert2 over every item of a BasketWpos at construction. It exposes that sum, boxed as a
 * decimal, as the result, together with the configuration type it was built with.
 */
namespace Albeno.Pos.SCO
{
    internal class GeneratePaymentsUserInterfaceTaxWpos : IGenerateUserInterface
    {
        private readonly GenerateUserInterfaceType generatedPaymentsUserInterfaceType;
        private readonly decimal totalTax;
        internal GeneratePaymentsUserInterfaceTaxWpos(GenerateUserInterfaceType generatedPaymentsUserInterfaceType, BasketWpos basketWpos)
        {
            this.generatedPaymentsUserInterfaceType = generatedPaymentsUserInterfaceType;

            try
            {
                this.totalTax = 0;
                // If the enumeration or an item throws, the exception is swallowed and the total
                // keeps whatever was summed before the throw.
                foreach (var item in basketWpos.Items)
                {
                    this.totalTax += item.TagInsert2;
                }
            }
            catch { }
        }

        public GenerateUserInterfaceType GeneratePaymentsUserInterfaceType
        { get { return this.generatedPaymentsUserInterfaceType; } }

        public object ObjectResult
        { get { return this.totalTax; } }

    }
}
