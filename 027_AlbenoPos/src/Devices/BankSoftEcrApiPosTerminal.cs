/*
 * Adapts a BankSoft terminal manager to the IPosTerminal contract. Sales, installment sales,
 * voids, close-day, connect and disconnect are forwarded to the manager, and its replies pass
 * through BankSoftAuthorizationResponseConverter. Rejection and BankSoft errors from the manager
 * are rewrapped as PosTerminalTransactionRejectedException or PosTerminalException, with the
 * original kept as the inner exception. The configuration supplies the transaction timeout and the
 * installments flag.
 */
namespace Albeno.Pos.Devices
{
    using PriteRio;
    using System;

    internal class BankSoftEcrApiPosTerminal : IPosTerminal
    {
        private readonly IPosTerminalConfiguration configuration;
        public event OnDisplayMessageHandler OnDisplayMessage;
        /// <summary>
        /// Every device operation goes through this manager; the class keeps no connection state of
        /// its own.
        /// </summary>
        private readonly ITerminalManager manager;

        public BankSoftEcrApiPosTerminal(IPosTerminalConfiguration configuration, ITerminalManager manager)
        {
            this.configuration = configuration;
            this.manager = manager;
        }

        public AuthorizationReponse Activate(string pan, string expiry, decimal amount)
        {
            return null;
        }

        public AuthorizationReponse Authorize(decimal amount)
        {
            try
            {
                return BankSoftAuthorizationResponseConverter.Convert(this.manager.Authorize(amount));
            }
            catch (AuthorizationFailureException exception)
            {
                // Rejections are split by message text. Contains is ordinal and case-sensitive, so
                // a message containing lowercase "timeout" maps to "Transaction timeout.", while
                // "Timeout" or any other text maps to "Transaction rejected.".
                throw new PosTerminalTransactionRejectedException(exception.Message.Contains("timeout") ? "Transaction timeout." : "Transaction rejected.", exception);
            }
            catch (BankSoftException exception2)
            {
                // Other BankSoft errors become a general terminal failure. Exceptions of any other
                // type pass through unwrapped.
                throw new PosTerminalException("Problem with the pos terminal.", exception2);
            }
        }

        public AuthorizationReponse Authorize(decimal amount, int installments)
        {
            try
            {
                // The manager receives both the total and a per-installment amount; for example,
                // 100 over 4 installments gives 25. An installments value of zero throws
                // DivideByZeroException, which neither catch clause handles.
                decimal amount2 = amount / ((decimal)installments);
                return BankSoftAuthorizationResponseConverter.Convert(this.manager.Authorize(amount, installments, amount2));
            }
            catch (AuthorizationFailureException exception)
            {
                throw new PosTerminalTransactionRejectedException(exception.Message.Contains("timeout") ? "Transaction timeout." : "Transaction rejected.", exception);
            }
            catch (BankSoftException exception2)
            {
                throw new PosTerminalException("Generic Ingenico problem.", exception2);
            }
        }

        public AuthorizationReponse CashBack(decimal amount, decimal amount2)
        {
            return null;
        }

        public AuthorizationReponse CloseDay()
        {
            try
            {
                this.manager.CloseDay();
                // A successful close returns null, so callers get no authorization data from it.
                return null;
            }
            catch (BankSoftException exception)
            {
                throw new PosTerminalException("Close day has failed.", exception);
            }
        }

        public AuthorizationReponse CurrentIssuerTotals()
        {
            return null;
        }

        public AuthorizationReponse CurrentTotals()
        {
            return null;
        }

        public string DisplayMessageStartProcessing()
        {
            return string.Empty;
        }

        public void Disconnect()
        {
            this.manager.Disconnect();
        }

        public void Connect()
        {
            this.manager.Connect();
        }

        public AuthorizationReponse LastTransactionData(ushort sequenceNumber)
        {
            return null;
        }

        public void Login(string cashierId, string password)
        {
        }

        public void Logout()
        {
        }

        public AuthorizationReponse VoidLast(PosTerminalVoidLastParameters voidLastParameters)
        {
            try
            {
                // The void is identified by the authorization code and transaction number of the
                // earlier sale. Errors are mapped the same way as in Authorize.
                return BankSoftAuthorizationResponseConverter.Convert(this.manager.VoidLast(voidLastParameters.AuthorizationCode, voidLastParameters.TransactionNumber));
            }
            catch (AuthorizationFailureException exception)
            {
                throw new PosTerminalTransactionRejectedException(exception.Message.Contains("timeout") ? "Transaction timeout." : "Transaction rejected.", exception);
            }
            catch (BankSoftException exception2)
            {
                throw new PosTerminalException("Generic Ingenico problem.", exception2);
            }
        }

        #region IPosTerminal Members

        public int TransactionTimeout
        {
            get
            {
                // The timeout and installments capability are read from configuration on each
                // access rather than stored.
                return this.configuration.TransactionTimeout;
            }
        }

        public bool InstallmentsCapability
        {
            get
            {
                return this.configuration.InstallmentsCapability;
            }
        }

        public string PrinterFlag
        {
            // PrinterFlag is fixed at "1" regardless of configuration.
            get { return "1"; }
        }

        public int LoginRepeat
        {
            // Assignments to LoginRepeat are discarded.
            set
            {
            }
        }

        #endregion
    }
}
