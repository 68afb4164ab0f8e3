/*
 * Card terminal client: connect and log in, then authorize amounts (optionally with installments),
 * cash back, void the last transaction, activate a card or query totals. Each of these returns an
 * AuthorizationReponse, and progress text arrives through OnDisplayMessage as plain strings.
 */
namespace Albeno.Pos.Devices {
    internal interface IPosTerminal {
        void Connect();
        void Disconnect();

        bool InstallmentsCapability { get; }
        int TransactionTimeout { get; }
        string PrinterFlag { get; }
        /// <summary>
        /// Write-only: callers can set it but cannot read it back through this interface.
        /// </summary>
        int LoginRepeat { set; }
        event OnDisplayMessageHandler OnDisplayMessage;

        void Login(string cashierId, string password);
        void Logout();
        AuthorizationReponse CloseDay();
        AuthorizationReponse Authorize(decimal amount);
        /// <summary>
        /// Overload adding an installment count; InstallmentsCapability reports whether the
        /// terminal has that capability.
        /// </summary>
        AuthorizationReponse Authorize(decimal amount, int installments);

        AuthorizationReponse VoidLast(PosTerminalVoidLastParameters voidLastParameters);
        AuthorizationReponse Activate(string pan, string expiry, decimal amount);

        AuthorizationReponse CashBack(decimal amount, decimal amount2);
        AuthorizationReponse CurrentIssuerTotals();
        AuthorizationReponse CurrentTotals();
        AuthorizationReponse LastTransactionData(ushort sequenceNumber);

        string DisplayMessageStartProcessing();

    }
}
