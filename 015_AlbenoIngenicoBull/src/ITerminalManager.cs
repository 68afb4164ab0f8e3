using System;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// ITerminalManager interface desribes common infrastructure
    /// supported by this library.
    /// </summary>
    /// <remarks>
    /// To create a ITerminalManager instance use TerminalManagerFactory
    /// Factory class.
    /// </remarks>
    /// <example>
    /// Creating terminal manager instance:
    /// <code lang="csharp" escaped="true">
    ///     //create terminal configuration...
    ///     TerminalConfiguration config = new TerminalConfiguration();
    ///     //use factory to create terminal manager instance
    ///     TerminalManagerFactory factory = new TerminalManagerFactory();
    ///     ITerminalManager terminalManager = factory.Create(config, sequencePersister); 
    /// </code>
    /// </example>
    public interface ITerminalManager
    {
        /// <summary>
        /// Establishes a connection with a payment terminal. Connect method
        /// should be called before any payment request is sent.
        /// </summary>
        /// <exception cref="ConnectionFailureException"></exception>
        /// <exception cref="ArgumentException"></exception>
        void Connect();

        /// <summary>
        /// Terminates the connection with the payment terminal. Connection
        /// should always be closed when no more payment requests are pending.
        /// </summary>
        /// <exception cref="ConnectionFailureException"></exception>
        void Disconnect();

        /// <summary>
        /// Sets how many times the Login command should be repeated.
        /// </summary>
        int LoginRepeat { set; }
            

        /// <summary>
        /// Login.
        /// </summary>
        /// <param name="cashierId"></param>
        /// <param name="password"></param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="LoginFailureException"></exception>
        void Login(string cashierId, string password);

        /// <summary>
        /// Login.
        /// </summary>
        /// <param name="cashierId"></param>
        /// <param name="password"></param>
        /// <param name="displayMessage"></param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="LoginFailureException"></exception>
        void Login(string cashierId, string password, string displayMessage);

        /// <summary>
        /// Logout.
        /// </summary>
        /// <param name="cashierId"></param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="LoginFailureException"></exception>
        void Logout(string cashierId);

        /// <summary>
        /// Closes current working day.
        /// </summary>
        /// <param name="cashierId"></param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="CloseDayFailureException"></exception>
        IAdministrativeResponse CloseDay(string cashierId);

        /// <summary>
        /// Performs authorization.
        /// </summary>
        /// <param name="amount"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="AuthorizationFailureException"></exception>
        /// <seealso cref="Authorize(decimal, int)"/>
        IAuthorizationResponse Authorize(decimal amount);

        /// <summary>
        /// Performs authorization.
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="installments"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="AuthorizationFailureException"></exception>
        IAuthorizationResponse Authorize(decimal amount, int installments);

        /// <summary>
        /// Get LastTransactionData
        /// </summary>
        /// <param name="sequenceNumber"></param>
        /// <returns></returns>
        IAuthorizationResponse LastTransactionData(ushort sequenceNumber);

        /// <summary>
        /// Voids last authorization.
        /// </summary>
        /// <param name="authorizationCode"></param>
        /// <param name="transactionNumber"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="AuthorizationFailureException"></exception>
        IAuthorizationResponse VoidLast(string authorizationCode, 
                                        string transactionNumber);

        /// <summary>
        /// Tops up a card; the exponent and currency are given per call instead of taken from the
        /// configuration.
        /// </summary>
        IAuthorizationResponse Replenishment(decimal amount, int amountExponent, uint parameterAmountCurrency);

        /// <summary>
        /// Sends the same request type as Replenishment, with the exponent and currency given per
        /// call.
        /// </summary>
        IAuthorizationResponse ActivateGift(decimal amount, int amountExponent, uint parameterAmountCurrency);

        /// <summary>
        /// Performs Activation request.
        /// </summary>
        /// <param name="pan"></param>
        /// <param name="expiry"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="AuthorizationFailureException"></exception>
        IAuthorizationResponse Activate(string pan, string expiry, decimal amount);

        /// <summary>
        /// CashBack transaction
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="amount2"></param>
        /// <returns></returns>
        IAuthorizationResponse CashBack(decimal amount, decimal amount2);

        /// <summary>
        /// Control display message via event handler
        /// </summary>
        event OnDisplayMessageHandler OnDisplayMessageHandler;
    }
}
