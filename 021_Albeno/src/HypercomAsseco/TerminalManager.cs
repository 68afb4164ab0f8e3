/*
 * Turns each terminal operation into calls on one of four reusable commands: set named parameters,
 * call Execute, then cast ResponseValue to IAuthorisationResponse. Sale, installment sale and cash
 * back share one authorisation command, and each of these calls sets all five of its parameters,
 * passing null for unused ones, so no call depends on what an earlier call left behind. Exceptions
 * thrown by Execute reach the caller unchanged.
 */
namespace Albeno.HypercomAsseco
{
    internal class TerminalManager : ITerminalManager
    {
        /// <summary>
        /// Shared by both Authorise overloads and CashBack.
        /// </summary>
        private readonly ICommand authorisationCommand;
        private readonly ICommand voidCommand;
        private readonly ICommand closeDayCommand;
        private readonly ICommand currentIssuerTotals;

        public TerminalManager(
            ICommand authorisationCommand,
            ICommand voidCommand,
            ICommand closeDayCommand,
            ICommand currentIssuerTotals)
        {
            this.authorisationCommand = authorisationCommand;
            this.voidCommand = voidCommand;
            this.closeDayCommand = closeDayCommand;
            this.currentIssuerTotals = currentIssuerTotals;
        }

        public IAuthorisationResponse Authorise(decimal amount, string printerFlag)
        {
            // Delegates with one installment, which takes the plain Sale branch.
            return Authorise(amount, 1, printerFlag);
        }

        public IAuthorisationResponse Authorise(decimal amount, int installments, string printerFlag)
        {
            this.authorisationCommand.AddParameter("Amount", amount);

            // Only counts above one make an installment sale: 3 sends SaleWithInstallments with 3,
            // while 0, 1 or a negative count all become a plain Sale.
            if (installments > 1)
            {
                this.authorisationCommand.AddParameter("AuthorisationType", AuthorisationType.SaleWithInstallments);
                this.authorisationCommand.AddParameter("Installments", installments);
            }
            else
            {
                this.authorisationCommand.AddParameter("AuthorisationType", AuthorisationType.Sale);
                this.authorisationCommand.AddParameter("Installments", null);
            }

            // Cleared here because CashBack puts an amount under the same key on the same command.
            this.authorisationCommand.AddParameter("CashAmount", null);
            this.authorisationCommand.AddParameter("PrintFlag", printerFlag);
            this.authorisationCommand.Execute();
            return (IAuthorisationResponse)this.authorisationCommand.ResponseValue;
        }

        /// <summary>
        /// A sale with a cash part (amount2) paid out by the till.
        /// </summary>
        public IAuthorisationResponse CashBack(decimal amount, string printerFlag, decimal amount2)
        {
            this.authorisationCommand.AddParameter("Amount", amount);
            // Always a plain Sale with no installments; the cash part travels only under
            // CashAmount.
            this.authorisationCommand.AddParameter("AuthorisationType", AuthorisationType.Sale);
            this.authorisationCommand.AddParameter("Installments", null);
            this.authorisationCommand.AddParameter("CashAmount", amount2);
            this.authorisationCommand.AddParameter("PrintFlag", printerFlag);
            this.authorisationCommand.Execute();
            return (IAuthorisationResponse)this.authorisationCommand.ResponseValue;
        }

        public IAuthorisationResponse Void(string transactionNumber, string printerFlag)
        {
            // These keys must match the constants VoidCommand reads.
            this.voidCommand.AddParameter("TransactionNumber", transactionNumber);
            this.voidCommand.AddParameter("PrintFlag", printerFlag);
            this.voidCommand.Execute();
            return (IAuthorisationResponse)this.voidCommand.ResponseValue;
        }

        public IAuthorisationResponse CloseDay(string printerFlag)
        {
            this.closeDayCommand.AddParameter("PrintFlag", printerFlag);
            this.closeDayCommand.Execute();
            return (IAuthorisationResponse)this.closeDayCommand.ResponseValue;
        }

        public IAuthorisationResponse CurrentIssuerTotals(string printerFlag, bool getHostBatchNumbers)
        {
            // true requests CurrentTotals (32) and false CurrentIssuerTotals (33), both on the
            // same command.
            if (getHostBatchNumbers)
            {
                this.currentIssuerTotals.AddParameter("AuthorisationType", AuthorisationType.CurrentTotals);
            }
            else
            {
                this.currentIssuerTotals.AddParameter("AuthorisationType", AuthorisationType.CurrentIssuerTotals);
            }

            this.currentIssuerTotals.AddParameter("PrintFlag", printerFlag);
            this.currentIssuerTotals.Execute();
            return (IAuthorisationResponse)this.currentIssuerTotals.ResponseValue;
        }
    }
}
