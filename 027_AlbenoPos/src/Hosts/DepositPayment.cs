/*
 * Read-only record of a payment's ptr, id and name. The two-argument constructor sets Name to
 * string.Empty rather than null.
 */
namespace Albeno.Pos.Hosts
{
    class DepositPayment
    {
        private readonly int ptr;
        private readonly int id;
        private readonly string name;
        internal DepositPayment(int ptr, int id, string name)
        {
            this.ptr = ptr;
            this.id = id;
            this.name = name;
        }
        internal DepositPayment(int ptr, int id) : this(ptr, id, string.Empty) { }
        internal int Ptr { get { return this.ptr; } }
        internal int Id { get { return this.id; } }
        internal string Name { get { return this.name; } }
    }
}
