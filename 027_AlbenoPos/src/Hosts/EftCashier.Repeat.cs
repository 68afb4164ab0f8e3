/*
 * Holds a cashier id and a password. Both are set once in the constructor and then exposed through
 * read-only properties.
 */
namespace Albeno.Pos.Hosts
{
    class EftCashier
    {
        readonly string cashierId;
        readonly string password;

        public EftCashier(string cashierId, string password)
        {
            this.cashierId = cashierId;
            this.password  = password;
        }

        public string CashierId
        {
            get { return cashierId; }
        }

        public string Password
        {
            get { return password; }
        }
    }
}
