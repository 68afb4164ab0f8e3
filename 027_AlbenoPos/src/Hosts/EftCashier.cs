/*
 * Keeps a cashier id and password together as an immutable pair. The constructor stores both
 * values as passed, without checks, and the getters return them unchanged.
 */
namespace Albeno.Pos.Hosts
{
    internal class EftCashier
    {
        /// <summary>
        /// Being readonly, these fields can only be assigned in the constructor.
        /// </summary>
        readonly string cashierId;
        readonly string password;

        public EftCashier(string cashierId, string password)
        {
            this.cashierId = cashierId;
            this.password = password;
        }

        public string CashierId
        {
            get
            {
                return this.cashierId;
            }
        }

        public string Password
        {
            get
            {
                return this.password;
            }
        }
    }
}
