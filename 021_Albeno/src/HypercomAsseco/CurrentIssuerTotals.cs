/*
 * Requests totals for the transaction type given in the AuthorisationType parameter, but only when
 * PrintFlag is "0". Any other flag returns at once, with nothing sent and ResponseValue null. The
 * request validates both the numeric result and the transaction flag before building the response.
 * A timeout is not retried and becomes a PosTerminalTransactionRejectionException.
 */
namespace Albeno.HypercomAsseco
{
    internal class CurrentIssuerTotals : Command, ICommand
    {
        public const string PrinterFlag = "PrintFlag";
        public const string ParameterAuthorisationType = "AuthorisationType";

        private readonly bool lanCommunication;
        private readonly ITransactionParametersAdapterFactory factory;
        private readonly IAuthorisationTypeConverter authorisationTypeConverter;
        private readonly ICommunicator communicator;
        private readonly IResponseTypeConverter responseConverter;
        private readonly ITransactionFlagTypeConverter flagConverter;
        private readonly IResponseValidator responseValidator;
        private readonly ITransactionFlagValidator transactionFlagValidator;

        public CurrentIssuerTotals(ITransactionParametersAdapterFactory factory, IAuthorisationTypeConverter authorisationTypeConverter, ICommunicator communicator, IResponseTypeConverter responseConverter, ITransactionFlagTypeConverter flagConverter, IResponseValidator responseValidator, ITransactionFlagValidator transactionFlagValidator, bool lanCommunication)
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

            bool returnBatchNumber = (string)parameters[PrinterFlag] == "0";

            // Early exit: nothing is sent and ResponseValue stays null, which callers must handle.
            if (!returnBatchNumber)
            {
                return;
            }

            try
            {
                ITransactionParametersAdapter adapter = this.factory.Create();
                // AuthorisationType must be present as a boxed AuthorisationType, or the unboxing
                // throws.
                adapter.TransactionType = this.authorisationTypeConverter.Convert((AuthorisationType)parameters[ParameterAuthorisationType]);
                adapter.PrinterFlag = (string)parameters[PrinterFlag];
                adapter.LanCommunication = this.lanCommunication;

                this.responseValidator.Validate(this.responseConverter.Convert(this.communicator.Send(adapter)));
                this.transactionFlagValidator.Validate(this.flagConverter.Convert(adapter.TransactionFlag));

                IAuthorisationResponseManager manager = new AuthorisationResponseManager();
                this.responseValue = manager.Manage(adapter);
            }
            catch (PosTerminalTimeoutException)
            {
                // Only timeouts are mapped here; other exceptions reach the caller unchanged.
                throw new PosTerminalTransactionRejectionException("Settlement command has not been performed successfully.");
            }
        }
    }
}
