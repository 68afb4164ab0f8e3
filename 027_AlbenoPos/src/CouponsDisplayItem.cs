/*
 * Immutable pair of a coupon name and its quantity, set once through the constructor;
 * CouponsDisplayItemCollection sums the quantities.
 */
namespace Albeno.Pos
{
    internal class CouponsDisplayItem
    {
        private readonly string name;
        private readonly int quantity;

        public CouponsDisplayItem(string name, int quantity)
        {
            this.name = name;
            this.quantity = quantity;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public int Quantity
        {
            get
            {
                return quantity;
            }
        }
    }
}
