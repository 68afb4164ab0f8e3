/*
 * Carries out each terminal operation by putting named parameters on a command object, executing
 * it, and turning the command's status and value into a return value or an exception. Login,
 * logout and close-day each have their own command. Sale, void, last-transaction lookup,
 * replenishment, gift activation, card activation and cash-back all reuse the single authorization
 * command with a different AuthorizationType, so each of those methods sets every parameter it
 * relies on. Every request except the last-transaction lookup takes a fresh number from the shared
 * sequence generator. Display messages raised by the authorization command are passed on through
 * this class's own event.
 */
using System;

using ECR_API.Message;

using ECR_API.Message.E2P;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// ITerminalManager interface implementation.
    /// </summary>
    internal class TerminalManager : ITerminalManager, IInitializable
    {
        /// <summary>
        /// Communicator is responsible for sending requests and receiving
        /// responses from a payment terminal.
        /// </summary>
        private readonly ICommunicator communicator;

        /// <summary>
        /// Provides sequential numbers for payment requests.
        /// </summary>
        private readonly ISequenceGenerator sequenceGenerator;

        /// <summary>
        /// Performs login commands.
        /// </summary>
        private readonly ILoginCommand login;

        /// <summary>
        /// Performs logout commands.
        /// </summary>
        private readonly ICommand logout;

        /// <summary>
        /// Performs closing day commands.
        /// </summary>
        private readonly ICommand closeDay;

        /// <summary>
        /// Performs authorization commands.
        /// </summary>
        private readonly ICommand authorization;

        /// <summary>
        /// Control display message via event handler
        /// </summary>
        public event OnDisplayMessageHandler OnDisplayMessageHandler;

        /// <summary>
        /// Create new instance of this class.
        /// </summary>
        public TerminalManager(ICommunicator communicator,
                               ISequenceGenerator sequenceGenerator,
                               ILoginCommand login,
                               ICommand logout,
                               ICommand closeDay,
                               ICommand authorization)
        {
            this.communicator = communicator;
            this.sequenceGenerator = sequenceGenerator;
            this.login = login;
            this.logout = logout;
            this.closeDay = closeDay;
            this.authorization = authorization;
            // Only the authorization command is subscribed, so display messages from the login,
            // logout and close-day commands never reach OnDisplayMessageHandler.
            this.authorization.OnDisplayMessageHandler += authorization_OnDisplayMessageHandler;
        }

        /// <summary>
        /// Passes the authorization command's display text on to this manager's public event, with
        /// this manager, not the command, as the sender.
        /// </summary>
        void authorization_OnDisplayMessageHandler(object sender, string message)
        {
            this.OnDisplayMessageReceived(message);
        }

        /// <summary>
        /// Raises the OnDisplayMessageHandler event.
        /// </summary>
        public void OnDisplayMessageReceived(string message)
        {
            // When nobody has subscribed, the message is only logged and then dropped.
            Logger.Log.Debug("Invoking MessageReceived event.");

            // make sure someone subscribed to event
            if (OnDisplayMessageHandler != null)
                OnDisplayMessageHandler(this, message);
        }

        /// <summary>
        /// Initializes all required components.
        /// </summary>
        public void Initialize()
        {
            // The factory calls this once, right after construction, so each command is
            // initialized before any parameters are added to it.
            Logger.Log.Info("Initializing TerminalManager.");

            // initialize commands
            login.Initialize();
            logout.Initialize();
            closeDay.Initialize();
            authorization.Initialize();
        }

        #region ITerminalManager Members

        /// <summary>
        /// Establishes a connection with a payment terminal. Connect method
        /// should be called before any payment request is sent.
        /// </summary>
        /// <exception cref="ConnectionFailureException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public void Connect()
        {
            Logger.Log.Info("Connecting the communicator.");

            // All commands were built with this same communicator, so one connection carries every
            // request type.
            communicator.Connect();
        }

        /// <summary>
        /// Terminates the connection with the payment terminal. Connection
        /// should always be closed when no more payment requests are pending.
        /// </summary>
        /// <exception cref="ConnectionFailureException"></exception>
        public void Disconnect()
        {
            Logger.Log.Info("Disconnecting the communicator.");

            // Disconnecting affects every command, because they all share this communicator.
            communicator.Disconnect();
        }

        /// <summary>
        /// Sets how many times the Login command should be repeated.
        /// </summary>
        public int LoginRepeat
        {
            // Replaces, at run time, the repeat count the factory took from
            // configuration.LoginRepeat when it wrapped the login command. There is no getter.
            set { login.Times = value; }
        }


        /// <summary>
        /// Login.
        /// </summary>
        /// <param name="cashierId"></param>
        /// <param name="password"></param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="LoginFailureException"></exception>
        public void Login(string cashierId, string password)
        {
            // Passes null as the display message. The three-argument overload skips null just as
            // it skips an empty string, so no DisplayMessage parameter is added.
            Login(cashierId, password, null);
        }

        /// <summary>
        /// Login.
        /// </summary>
        /// <param name="cashierId"></param>
        /// <param name="password"></param>
        /// <param name="displayMessage"></param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="LoginFailureException"></exception>
        public void Login(string cashierId, string password, string displayMessage)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Logging in cashierId {0}", cashierId);

            // set login parameters
            login.AddParameter("TerminalId", (ushort)0);
            // TerminalId and SourceId are always sent as 0. Only the sequence number, cashier and
            // password vary between login calls.
            login.AddParameter("SourceId", (ushort)0);
            // A new sequence number is taken before the command runs, so the sequence advances
            // even when the login is later rejected.
            login.AddParameter("SequenceNumber", sequenceGenerator.Next());
            login.AddParameter("CashierId", cashierId);
            login.AddParameter("Password", password);
            // DisplayMessage is added only when it is non-empty, so Login(id, pw) and Login(id,
            // pw, "") add the same parameters.
            if (!String.IsNullOrEmpty(displayMessage))
                login.AddParameter("DisplayMessage", displayMessage);

            // perform log in
            login.Execute();

            // check status
            if (login.ResponseStatus == CommandResponseStatusType.Rejected)
            {
                // Only Rejected raises an exception. A Timeout status returns normally, so a
                // timed-out login cannot be told apart from a successful one through this method.
                Logger.Log.Warn("Login command has failed. Rising exception.");
                throw new LoginFailureException();
            }
        }

        /// <summary>
        /// Logout.
        /// </summary>
        /// <param name="cashierId"></param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="LoginFailureException"></exception>
        public void Logout(string cashierId)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Logging out cashierId {0}", cashierId);

            // set logout parameters
            logout.AddParameter("TerminalId", (ushort)0);
            logout.AddParameter("SourceId", (ushort)0);
            // Logout also takes a fresh sequence number, even when it follows a login for the same
            // cashier.
            logout.AddParameter("SequenceNumber", sequenceGenerator.Next());
            logout.AddParameter("CashierId", cashierId);

            // perform logout
            logout.Execute();

            // check status
            if (logout.ResponseStatus == CommandResponseStatusType.Rejected)
            {
                // As with login, only Rejected throws and a Timeout status returns quietly.
                Logger.Log.Warn("Logout command has failed. Rising exception.");
                throw new LoginFailureException();
            }
        }

        /// <summary>
        /// Closes current working day.
        /// </summary>
        /// <param name="cashierId"></param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="CloseDayFailureException"></exception>
        public IAdministrativeResponse CloseDay(string cashierId)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Closing day using cashierId {0}", cashierId);

            // set parameters
            closeDay.AddParameter("TerminalId", (ushort)0);
            closeDay.AddParameter("SourceId", (ushort)0);
            // Close-day takes a fresh sequence number like every other request except
            // LastTransactionData.
            closeDay.AddParameter("SequenceNumber", sequenceGenerator.Next());
            closeDay.AddParameter("CashierId", cashierId);

            // perform close day
            closeDay.Execute();

            // check response value
            IAdministrativeResponse response = null;

            // A null ResponseValue casts to null without throwing. A value of any other type
            // throws InvalidCastException, which the catch turns into null, so both cases reach
            // the status check below.
            try
            {
                response = (IAdministrativeResponse)closeDay.ResponseValue;
            }
            catch
            {
                response = null;
            }

            // Any administrative response is returned whatever the status, even Rejected or
            // Timeout. The status is looked at only when no response exists.
            if (response != null)
                return response;

            // check response status
            if (closeDay.ResponseStatus == CommandResponseStatusType.Rejected)
            {
                Logger.Log.Warn("CloseDay command has failed. Rising exception.");
                throw new CloseDayFailureException();
            }

            // success, but no response to return - exception
            Logger.Log.Warn("CloseDay command has no administrative response. Rising exception.");
            // With no response, a Timeout or Success status also ends here. Every path without a
            // response throws the same CloseDayFailureException, and only the log text differs.
            throw new CloseDayFailureException();
        }

        /// <summary>
        /// Performs authorization.
        /// </summary>
        /// <param name="amount"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="AuthorizationFailureException"></exception>
        /// <seealso cref="Authorize(decimal, int)"/>
        public IAuthorizationResponse Authorize(decimal amount)
        {
            // Zero installments becomes a null Installments parameter in the two-argument
            // overload, making this a plain sale.
            return Authorize(amount, 0);
        }

        /// <summary>
        /// Performs authorization.
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="installments"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="AuthorizationFailureException"></exception>
        public IAuthorizationResponse Authorize(decimal amount, int installments)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Authorizing payment, amount = {0}, installments = {1}",
                                      amount, installments);

            // set authorization request parameters
            authorization.AddParameter("TerminalId", (ushort)0);
            authorization.AddParameter("SourceId", (ushort)0);
            // Each sale takes a new sequence number before the parameters are sent.
            authorization.AddParameter("SequenceNumber", sequenceGenerator.Next());
            authorization.AddParameter("AuthorizationType", AuthorizationType.Sale);
            authorization.AddParameter("Amount", amount);
            // Example: installments 3 is sent as 3, while 0 or any negative value is sent as null.
            if (installments >= 1)
                authorization.AddParameter("Installments", installments);
            else
                authorization.AddParameter("Installments", null);
            // Parameters a sale does not use are set to null explicitly, because the same
            // authorization command also carries void, replenishment, activation and cash-back
            // requests.
            authorization.AddParameter("AuthorizationCode", null);
            authorization.AddParameter("TransactionNumber", null);
            authorization.AddParameter("AmountExponent", null);

            authorization.AddParameter("AmountCurrency", null);

            // A null cash-back amount keeps this request a plain sale even if CashBack ran earlier
            // on the shared command.
            authorization.AddParameter("SecondaryAmountCashBack", null);

            // perform authorization
            authorization.Execute();

            // check response value
            IAuthorizationResponse response = null;

            try
            {
                // A value of another type makes the cast throw, and the catch maps that to null. A
                // null ResponseValue casts to null directly.
                response = (IAuthorizationResponse)authorization.ResponseValue;
            }
            catch
            {
                response = null;
            }

            // A response is returned even when the status is Timeout or Rejected, so callers read
            // ResponseStatusType on the response to judge the outcome.
            if (response != null)
                return response;

            if (authorization.ResponseStatus != CommandResponseStatusType.Success)
                Logger.Log.Warn("Authorization command has failed. Rising exception.");
            else
                Logger.Log.Warn("Authorization command has no response. Rising exception.");
            // Whether the status was a failure or Success with no response, both end in
            // AuthorizationFailureException. The branch above only picks the log message.
            throw new AuthorizationFailureException();
        }

        /// <summary>
        /// Retrieves the data of the last transaction.
        /// </summary>
        /// <param name="sequenceNumber"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="AuthorizationFailureException"></exception>
        public IAuthorizationResponse LastTransactionData(ushort sequenceNumber)
        {
            // Uses the caller's sequence number instead of calling sequenceGenerator.Next(), so
            // this lookup does not advance the shared sequence.
            ushort _sequenceNumber = sequenceNumber;

            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Getting last transaction status-response, SequenceNumber = {0}", _sequenceNumber);

            // set authorization request parameters
            authorization.AddParameter("TerminalId", (ushort)0);
            authorization.AddParameter("SourceId", (ushort)0);
            authorization.AddParameter("SequenceNumber", _sequenceNumber);
            authorization.AddParameter("AuthorizationType", AuthorizationType.RetrievalTransactionData);
            // Amount and every other transaction field are null. Only the sequence number and the
            // RetrievalTransactionData type describe the request.
            authorization.AddParameter("Amount", null);
            authorization.AddParameter("Installments", null);
            authorization.AddParameter("AuthorizationCode", null);
            authorization.AddParameter("TransactionNumber", null);
            authorization.AddParameter("AmountExponent", null);

            authorization.AddParameter("AmountCurrency", null);

            authorization.AddParameter("SecondaryAmountCashBack", null);

            // perform authorization
            authorization.Execute();

            // check response value
            IAuthorizationResponse response = null;

            try
            {
                // Same cast-and-catch pattern as the other authorization methods: a missing
                // response or one of the wrong type both become null.
                response = (IAuthorizationResponse)authorization.ResponseValue;
            }
            catch
            {
                response = null;
            }

            // Returned data is passed back as is, whatever the status.
            if (response != null)
                return response;

            // check response status
            if (authorization.ResponseStatus != CommandResponseStatusType.Success)
                Logger.Log.Warn("VoidLast authorization command has failed. Rising exception.");
            else
                Logger.Log.Warn("VoidLast authorization command has no authorization response. Rising exception.");
            // Reached only when no response came back. The caller gets
            // AuthorizationFailureException whether the status was a failure or Success.
            throw new AuthorizationFailureException();
        }

        /// <summary>
        /// Voids last authorization.
        /// </summary>
        /// <param name="authorizationCode"></param>
        /// <param name="transactionNumber"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="AuthorizationFailureException"></exception>
        public IAuthorizationResponse VoidLast(string authorizationCode, string transactionNumber)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Authorizing last void, authorizationCode = {0}, transactionNumber = {1}",
                                      authorizationCode, transactionNumber);

            // set authorization request parameters
            authorization.AddParameter("TerminalId", (ushort)0);
            authorization.AddParameter("SourceId", (ushort)0);
            // The sequence number is taken here, before the transaction number is converted below.
            // If that conversion fails, the sequence has still advanced and nothing is sent.
            authorization.AddParameter("SequenceNumber", sequenceGenerator.Next());
            authorization.AddParameter("AuthorizationType", AuthorizationType.VoidLast);
            authorization.AddParameter("Amount", null);
            authorization.AddParameter("Installments", null);
            // The authorization code is passed as a string, with no conversion or check.
            authorization.AddParameter("AuthorizationCode", authorizationCode);
            // Convert.ToUInt32 turns a null string into 0. It throws FormatException for text that
            // is not a number and OverflowException for values above 4294967295, and either
            // exception leaves VoidLast before Execute runs.
            authorization.AddParameter("TransactionNumber", Convert.ToUInt32(transactionNumber));
            authorization.AddParameter("AmountExponent", null);

            authorization.AddParameter("AmountCurrency", null);

            authorization.AddParameter("SecondaryAmountCashBack", null);

            // perform authorization
            authorization.Execute();

            // check response value
            IAuthorizationResponse response = null;

            try
            {
                // A missing response or one of another type becomes null, which leads to the
                // exception below.
                response = (IAuthorizationResponse)authorization.ResponseValue;
            }
            catch
            {
                response = null;
            }

            if (response != null)
                return response;

            // check response status
            if (authorization.ResponseStatus != CommandResponseStatusType.Success)
                Logger.Log.Warn("VoidLast authorization command has failed. Rising exception.");
            else
                Logger.Log.Warn("VoidLast authorization command has no authorization response. Rising exception.");
            // Both a failure status and a Success with no response raise
            // AuthorizationFailureException here.
            throw new AuthorizationFailureException();
        }

        /// <summary>
        /// Performs Replenishment request.
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="amountExponent"></param>
        /// <param name="parameterAmountCurrency"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="AuthorizationFailureException"></exception>
        public IAuthorizationResponse Replenishment(decimal amount, int amountExponent, uint parameterAmountCurrency)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Authorizing replenishment, amount = {0}", amount);

            // set authorization request parameters
            authorization.AddParameter("TerminalId", (ushort)0);
            authorization.AddParameter("SourceId", (ushort)0);
            // Installments is sent as null, since a replenishment has no installments.
            authorization.AddParameter("SequenceNumber", sequenceGenerator.Next());
            // Replenishment uses the authorization command with its own AuthorizationType value.
            authorization.AddParameter("AuthorizationType", AuthorizationType.Replenishment);
            authorization.AddParameter("Amount", amount);
            authorization.AddParameter("Installments", null);
            authorization.AddParameter("AuthorizationCode", null);
            authorization.AddParameter("TransactionNumber", null);

            // Unlike Sale, CashBack and Activate, which send null, this request passes the
            // caller's amount exponent and currency values.
            authorization.AddParameter("AmountExponent", amountExponent);
            authorization.AddParameter("AmountCurrency", parameterAmountCurrency);

            authorization.AddParameter("SecondaryAmountCashBack", null);

            // perform authorization
            authorization.Execute();

            // check response value
            IAuthorizationResponse response = null;

            try
            {
                response = (IAuthorizationResponse)authorization.ResponseValue;
            }
            catch
            {
                response = null;
            }

            // A returned response is passed back regardless of status.
            if (response != null)
                return response;

            // check response status
            if (authorization.ResponseStatus != CommandResponseStatusType.Success)
                Logger.Log.Warn("Authorization command has failed (Replenishment). Rising exception.");
            else
                Logger.Log.Warn("Authorization command has no authorization response(Replenishment). Rising exception.");
            throw new AuthorizationFailureException();
        }

        /// <summary>
        /// Sends the Replenishment authorization type with the caller's amount, exponent and
        /// currency, so its parameters match a Replenishment call and only the log text differs.
        /// </summary>
        public IAuthorizationResponse ActivateGift(decimal amount, int amountExponent, uint parameterAmountCurrency)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("ActivateGift, amount = {0}, amountExponent = {1}, parameterAmountCurrency = {2}",
                    amount, amountExponent, parameterAmountCurrency);

            // set authorization request parameters
            authorization.AddParameter("TerminalId", (ushort)0);
            authorization.AddParameter("SourceId", (ushort)0);
            // Takes a fresh sequence number like the other authorization requests.
            authorization.AddParameter("SequenceNumber", sequenceGenerator.Next());
            // Installments is sent as null here as well.
            authorization.AddParameter("AuthorizationType", AuthorizationType.Replenishment);
            authorization.AddParameter("Amount", amount);
            authorization.AddParameter("Installments", null);
            authorization.AddParameter("AuthorizationCode", null);
            authorization.AddParameter("TransactionNumber", null);
            authorization.AddParameter("AmountExponent", amountExponent);
            authorization.AddParameter("AmountCurrency", parameterAmountCurrency);
            authorization.AddParameter("SecondaryAmountCashBack", null);

            // perform authorization
            authorization.Execute();

            // check response value
            IAuthorizationResponse response = null;

            try
            {
                response = (IAuthorizationResponse)authorization.ResponseValue;
            }
            catch
            {
                response = null;
            }

            // Any response is returned as is, and only its absence leads to an exception.
            if (response != null)
                return response;

            // check response status
            if (authorization.ResponseStatus != CommandResponseStatusType.Success)
                Logger.Log.Warn("Authorization command has failed (ActivateGift). Rising exception.");
            else
                Logger.Log.Warn("Authorization command has no authorization response(ActivateGift). Rising exception.");
            throw new AuthorizationFailureException();
        }

        /// <summary>
        /// Performs Activation request.
        /// </summary>
        /// <param name="pan"></param>
        /// <param name="expiry"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="AuthorizationFailureException"></exception>
        public IAuthorizationResponse Activate(string pan, string expiry, decimal amount)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Authorizing activation, amount = {0}", amount);

            // set authorization request parameters
            authorization.AddParameter("TerminalId", (ushort)0);
            authorization.AddParameter("SourceId", (ushort)0);
            authorization.AddParameter("SequenceNumber", sequenceGenerator.Next());
            authorization.AddParameter("AuthorizationType", AuthorizationType.Activate);
            // The amount goes in the same Amount parameter that sales use.
            authorization.AddParameter("Amount", amount);
            authorization.AddParameter("Installments", null);
            authorization.AddParameter("AuthorizationCode", null);
            authorization.AddParameter("TransactionNumber", null);
            // The PAN and expiry strings are passed through unchanged, with no format check here.
            authorization.AddParameter("PrimaryAccountNumber", pan);
            authorization.AddParameter("Expiry", expiry);
            // AmountExponent and AmountCurrency are sent as null; PrimaryAccountNumber, Expiry and
            // CardDataSource are set only here and are not cleared by the other methods.
            authorization.AddParameter("CardDataSource", CardDataSourceField.ManualEntry);
            authorization.AddParameter("AmountExponent", null);
            authorization.AddParameter("AmountCurrency", null);

            authorization.AddParameter("SecondaryAmountCashBack", null);

            // perform authorization
            authorization.Execute();

            // check response value
            IAuthorizationResponse response = null;

            try
            {
                response = (IAuthorizationResponse)authorization.ResponseValue;
            }
            catch
            {
                response = null;
            }

            // A response is returned whatever its status, and AuthorizationFailureException is
            // raised only when none exists.
            if (response != null)
                return response;

            // check response status
            if (authorization.ResponseStatus != CommandResponseStatusType.Success)
                Logger.Log.Warn("Authorization command has failed. Rising exception.");
            else
                Logger.Log.Warn("Authorization command has no authorization response(Activate). Rising exception.");
            throw new AuthorizationFailureException();
        }

        /// <summary>
        /// amount is sent as Amount and amount2 as SecondaryAmountCashBack. For example,
        /// CashBack(50m, 20m) sends 50 and 20 with the CashBack authorization type. Neither value
        /// is checked here.
        /// </summary>
        public IAuthorizationResponse CashBack(decimal amount, decimal amount2)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Authorizing CashBack, amount = {0}, amount2 = {1}", amount, amount2);

            // set authorization request parameters
            authorization.AddParameter("TerminalId", (ushort)0);
            authorization.AddParameter("SourceId", (ushort)0);
            authorization.AddParameter("SequenceNumber", sequenceGenerator.Next());
            authorization.AddParameter("AuthorizationType", AuthorizationType.CashBack);
            authorization.AddParameter("Amount", amount);
            authorization.AddParameter("Installments", null);
            authorization.AddParameter("AuthorizationCode", null);
            authorization.AddParameter("TransactionNumber", null);
            // Exponent and currency stay null, as for a plain sale.
            authorization.AddParameter("AmountExponent", null);

            authorization.AddParameter("AmountCurrency", null);

            // Only this method gives SecondaryAmountCashBack a value. Every other authorization
            // method sets it to null.
            authorization.AddParameter("SecondaryAmountCashBack", amount2);

            // perform authorization
            authorization.Execute();

            // check response value
            IAuthorizationResponse response = null;

            try
            {
                response = (IAuthorizationResponse)authorization.ResponseValue;
            }
            catch
            {
                response = null;
            }

            // A response of the expected type is returned even on Timeout or Rejected status.
            if (response != null)
                return response;

            // check response status
            if (authorization.ResponseStatus != CommandResponseStatusType.Success)
                Logger.Log.Warn("Authorization command has failed. Rising exception.");
            else
                Logger.Log.Warn("Authorization command has no authorization response(CashBack). Rising exception.");
            // A failure status and a Success with no response both end in this exception.
            throw new AuthorizationFailureException();
        } 
        #endregion
    }
}
