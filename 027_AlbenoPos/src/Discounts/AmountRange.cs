/*
 * Mutable minimum and maximum amount pair that starts at 0 to 1,000,000; the setters accept any
 * values.
 */
namespace Albeno.Pos.Discounts
{
    internal class AmountRange
    {
        private decimal minimum;
        private decimal maximum;

        public AmountRange()
        {
            minimum = 0.0m;
            maximum = 1000000.0m;
        }

        public decimal Minimum { get { return minimum; } set { minimum = value; } }
        public decimal Maximum { get { return maximum; } set { maximum = value; } }
    }
}
