/*
 * Describes one payment submethod by id and name, with a LoyaltyConditioned flag and a tag
 * collection; all four are read-write.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    internal class PaymentSubmethod
    {
        /// <summary>
        /// Each instance starts with its own empty tag collection, which the setter can replace.
        /// </summary>
        private PaymentMethod.TagCollection tags = new PaymentMethod.TagCollection();
        private string name;
        private int id;
        private bool loyaltyConditioned;

        public PaymentSubmethod(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; } 
        }

        public bool LoyaltyConditioned
        {
            get { return loyaltyConditioned; }
            set { loyaltyConditioned = value; }
        }

        public PaymentMethod.TagCollection Tags
        {
            get { return tags; }
            set { tags = value; }
        }
    }

}
