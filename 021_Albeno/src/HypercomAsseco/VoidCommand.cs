/*
 * Voids an earlier transaction on the terminal. Execute builds a fresh adapter, copies in the void
 * type and the transaction number and print flag given through AddParameter, then sends it. It
 * checks the communicator status first and the transaction flag second, and only then builds the
 * response object. ResponseValue is cleared at the start, so after any failure it stays null
 * rather than holding the previous result.
 */
using Albeno.HypercomAsseco.Test;

namespace Albeno.HypercomAsseco
{
    internal class VoidCommand : Command, ICommand
    {
        /// <summary>
        /// Parameter keys must match the names TerminalManager.Void passes to AddParameter:
        /// "TransactionNumber" and "PrintFlag".
        /// </summary>
        public const string ParameterTransactionNumber = "TransactionNumber";
        public const string PrinterFlag = "PrintFlag";
        private readonly ITransactionParametersAdapterFactory factory;
        private readonly IAuthorisationTypeConverter authorisationTypeConverter;
        private readonly ICommunicator communicator;
        private readonly IResponseTypeConverter responseConverter;
        private readonly ITransactionFlagTypeConverter flagConverter;
        private readonly IResponseValidator responseValidator;
        private readonly ITransactionFlagValidator transactionFlagValidator;
        private readonly bool lanCommunication;

        public VoidCommand(
            ITransactionParametersAdapterFactory factory,
            IAuthorisationTypeConverter authorisationTypeConverter,
            ICommunicator communicator,
            IResponseTypeConverter responseConverter,
            ITransactionFlagTypeConverter flagConverter,
            IResponseValidator responseValidator,
            ITransactionFlagValidator transactionFlagValidator,
            bool lanCommunication)
        {
            this.factory = factory;
            this.authorisationTypeConverter = authorisationTypeConverter;
            this.communicator = communicator;
            this.responseConverter = responseConverter;
            this.flagConverter = flagConverter;
            this.responseValidator = responseValidator;
            this.transactionFlagValidator = transactionFlagValidator;
            this.lanCommunication = lanCommunication;
        }

        public void Execute()
        {
            this.responseValue = null;
            ITransactionParametersAdapter adapter = this.factory.Create();
            adapter.TransactionType = this.authorisationTypeConverter.Convert(AuthorisationType.VoidTransaction);
            // These casts throw InvalidCastException if a non-string value was stored under the
            // key.
            adapter.TransactionNumber = (string)this.parameters[ParameterTransactionNumber];
            adapter.PrinterFlag = (string)this.parameters[PrinterFlag];
            // Copied per request because the factory resets LanCommunication to false.
            adapter.LanCommunication = lanCommunication;
            var senderResponse = this.communicator.Send(adapter);

            // The status is checked before the flag, so a timeout throws
            // PosTerminalTimeoutException and the flag is never parsed.
            this.responseValidator.Validate(this.responseConverter.Convert(senderResponse));
            this.transactionFlagValidator.Validate(this.flagConverter.Convert(adapter.TransactionFlag));
            
            // If building the response throws, the exception is passed on to the caller, because
            // ResponseValue stays null even though the terminal accepted the void.
            try
            {
                IAuthorisationResponseManager responseManager = new AuthorisationResponseManager();
                this.responseValue = responseManager.Manage(adapter);
            }
            catch
            {
                throw;
            }
        }
    }
}
