/*
 * Holds the in, out, status and cash-only amounts of a deposit together with its initial-deposit
 * marker. The marker is set at construction and can be changed later only through SetDeposit.
 */
namespace Albeno.Pos.Devices
{
    class Deposit
    {
        decimal input, output, status, cashOnly;
        OnLineDepositType initialDeposit;
        /// <summary>
        /// Without an argument, the deposit is marked InitialDepositFalse.
        /// </summary>
        internal Deposit() { initialDeposit = OnLineDepositType.InitialDepositFalse; }
        internal Deposit(OnLineDepositType isInitialDeposit) { initialDeposit = isInitialDeposit; }
        public decimal In { get { return input; } set { input = value; } }
        public decimal Out { get { return output; } set { output = value; } }
        public decimal Status { get { return status; } set { status = value; } }
        public decimal CashOnly { get { return cashOnly; } set { cashOnly = value; } }
        public OnLineDepositType IsInitialDeposit { get { return initialDeposit; } }
        public void SetDeposit(OnLineDepositType isInitialDeposit) { initialDeposit = isInitialDeposit; }
    }
}
