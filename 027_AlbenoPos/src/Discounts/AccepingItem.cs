/*
 * Pairs a fixed identifier with an accepted flag that starts false and can be changed at any time.
 */
namespace Albeno.Pos.Discounts
{
    public class AccepingItem
    {
        private readonly string identifier;
        private bool accepted;

        public AccepingItem(string identifier)
        {
            this.identifier = identifier;
        }

        public string Identifier { get { return identifier; } }
        public bool Accepted { get { return accepted; } set { accepted = value; } }
    }
}
