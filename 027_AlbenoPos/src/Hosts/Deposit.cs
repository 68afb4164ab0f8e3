/*
 * Immutable deposit record whose id, name and Back flag are set once in the constructor and
 * exposed through read-only properties.
 */
namespace Albeno.Pos.Hosts
{
    internal class Deposit
    {
        private readonly bool back;
        private readonly int id;
        private readonly string name;

        public Deposit(int id, string name, bool back)
        {
            this.back = back;
            this.id = id;
            this.name = name;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public int Id
        {
            get
            {
                return this.id;
            }
        }

        /// <summary>
        /// DepositOnLineDefault filters on this flag. Entries with Back true are offered when
        /// depositOut is set, and the others are offered when it is not.
        /// </summary>
        public bool Back
        {
            get
            {
                return this.back;
            }
        }
    }
}
