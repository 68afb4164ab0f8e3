/*
 * Runs one card authorisation on the payment terminal. Execute reads the values added through
 * AddParameter and converts each into the terminal's text form on an adapter. It sends the adapter
 * through the communicator, checks the numeric result and then the transaction flag, and turns the
 * adapter's reply fields into an AuthorisationResponse exposed as ResponseValue. A
 * PosTerminalTimeoutException from the first attempt leads to one resend. A second timeout sends a
 * cancel-previous-transaction request and throws a new timeout. Any other exception reaches the
 * caller with ResponseValue still null.
 */
namespace Albeno.HypercomAsseco
{
    using System;
    using HypercomAsseco.Test;

    internal class AuthorisationCommand : Command, ICommand
    {
        /// <summary>
        /// Parameter keys read by Execute; callers must add the values with AddParameter under
        /// exactly these names.
        /// </summary>
        public const string ParameterAuthorisationType = "AuthorisationType";
        public const string ParameterAmount = "Amount";
        public const string ParameterInstallments = "Installments";
        public const string ParameterCashAmount = "CashAmount";
        public const string PrinterFlag = "PrintFlag";

        private readonly ITransactionParametersAdapterFactory factory;
        private readonly IAuthorisationTypeConverter authorisationTypeConverter;
        private readonly IAmountConverter amountConverter;
        private readonly IInstallmentsNumberConverter installmentsNumberConverter;
        private readonly ICommunicator communicator;
        private readonly IResponseTypeConverter responseTypeConverter;
        private readonly ITransactionFlagTypeConverter transactionFlagConverter;
        private readonly IResponseValidator responseValidator;
        private readonly ITransactionFlagValidator transactionFlagValidator;
        /// <summary>
        /// Copied onto the adapter before any send, so the first send, the resend and the cancel
        /// request all use the same transport choice.
        /// </summary>
        private readonly bool lanCommunication;

        public AuthorisationCommand(ITransactionParametersAdapterFactory factory, IAuthorisationTypeConverter authorisationTypeConverter, IAmountConverter amountConverter, IInstallmentsNumberConverter installmentsNumberConverter, ICommunicator communicator, IResponseTypeConverter responseTypeConverter, ITransactionFlagTypeConverter transactionFlagConverter, IResponseValidator responseValidator, ITransactionFlagValidator transactionFlagValidator, bool lanCommunication)
        {
            this.factory = factory;
            this.authorisationTypeConverter = authorisationTypeConverter;
            this.amountConverter = amountConverter;
            this.installmentsNumberConverter = installmentsNumberConverter;
            this.communicator = communicator;
            this.responseTypeConverter = responseTypeConverter;
            this.transactionFlagConverter = transactionFlagConverter;
            this.responseValidator = responseValidator;
            this.transactionFlagValidator = transactionFlagValidator;
            this.lanCommunication = lanCommunication;
        }

        public void Execute()
        {
            // Cleared first, so a run that throws does not expose the response of an earlier
            // Execute on this instance.
            this.responseValue = null;

            // The AuthorisationType and Amount entries must be present and boxed as
            // AuthorisationType and decimal. A missing entry unboxes null and throws
            // NullReferenceException, and an amount boxed as int or double throws
            // InvalidCastException.
            this.Log("ITransactionParametersAdapter [create.adapter]");
            // This one adapter object is used for the first send, the resend and the cancel
            // request.
            ITransactionParametersAdapter adapter = this.factory.Create();

            // Setting up transaction type
            adapter.TransactionType = this.authorisationTypeConverter.Convert((AuthorisationType)parameters[ParameterAuthorisationType]);
            this.Log("adapter.TransactionType = " + adapter.TransactionType);

            // Setting up transaction amount parameter value
            adapter.TransactionAmount1 = this.amountConverter.Convert((decimal)parameters[ParameterAmount]);
            this.Log("adapter.TransactionAmount1 = " + adapter.TransactionAmount1);

            // Setting up number of installments parameter if exists
            adapter.InstallmentsNumber = this.installmentsNumberConverter.Convert(parameters[ParameterInstallments]);
            // A missing Installments entry becomes an empty string. A present entry must be a
            // boxed int and is padded to two digits, so 3 is sent as "03".
            this.Log("adapter.InstallmentsNumber = " + adapter.InstallmentsNumber);

            // Setting up the cash part of a cashback sale if exists
            if (parameters[ParameterCashAmount] != null)
            {
                // CashAmount is optional because the Hashtable returns null for a missing key, and
                // then the adapter's cash amount is not set. A present value must be a boxed
                // decimal and goes through the same converter as the main amount.
                adapter.CashAmount = this.amountConverter.Convert((decimal)parameters[ParameterCashAmount]);
            }

            // Setting up printer flag value
            IPrinterFlagConverter printerFlagConverter = new PrinterFlagConverter();
            // A missing or null PrintFlag entry, or any value whose text is not exactly "1", is
            // sent as "0".
            adapter.PrinterFlag = printerFlagConverter.Convert(parameters[PrinterFlag]);
            adapter.LanCommunication = this.lanCommunication;
            this.Log("adapter.PrinterFlag = " + adapter.PrinterFlag + (lanCommunication ? ", LAN communication" : string.Empty));
            this.Log("ITransactionParametersAdapter [done.adapter]");

            // Execute and validate authorisation transaction
            try
            {
                this.Log("IResponseValidator [responseValidator.Validate][communicator.Send(adapter)]");
                // The numeric result is validated before the flag, so a rejected result throws
                // before the flag or any reply field is read.
                this.responseValidator.Validate(this.responseTypeConverter.Convert(this.communicator.Send(adapter)));

                this.Log("ITransactionFlagValidator [transactionFlagValidator.Validate][...]");
                this.transactionFlagValidator.Validate(this.transactionFlagConverter.Convert(adapter.TransactionFlag));

                IAuthorisationResponseManager manager = new AuthorisationResponseManager();
                this.Log("IAuthorisationResponseManager [manager...init]");
                // Reached only when both validations passed; this is where a successful first
                // attempt sets ResponseValue.
                this.responseValue = manager.Manage(adapter);
                this.Log("IAuthorisationResponseManager [manager...manager.Manage(adapter)][done]");
            }
            catch (PosTerminalTimeoutException)
            {
                // Only a timeout is retried. The resend reuses the same adapter object as it
                // stands, with the same transaction type and amounts.
                this.Log("PosTerminalTimeoutException [enter#1]");
                // REPEAT BLOCK
                try
                {
                    this.Log("IResponseValidator [responseValidator.Validate][communicator.Send(adapter)]...[repeat#1]");
                    this.responseValidator.Validate(this.responseTypeConverter.Convert(this.communicator.Send(adapter)));

                    this.Log("ITransactionFlagValidator [transactionFlagValidator.Validate][...]...[repeat#1]");
                    this.transactionFlagValidator.Validate(this.transactionFlagConverter.Convert(adapter.TransactionFlag));

                    IAuthorisationResponseManager manager = new AuthorisationResponseManager();
                    this.Log("IAuthorisationResponseManager [manager...init]...[repeat#1]");
                    this.responseValue = manager.Manage(adapter);
                    this.Log("IAuthorisationResponseManager [manager...manager.Manage(adapter)][done]...[repeat#1]");
                }
                catch (PosTerminalTimeoutException)
                {
                    // After the second timeout the adapter's type is switched to
                    // CancelPreviousTransaction and sent once more. That send's result is not
                    // validated, and an exception from it propagates in place of the timeout
                    // thrown below.
                    this.Log("PosTerminalTimeoutException [enter#2][terminated....cancelPreviousTransaction]");
                    // Canceling transactions block
                    adapter.TransactionType = this.authorisationTypeConverter.Convert(AuthorisationType.CancelPreviousTransaction);
                    this.Log("PosTerminalTimeoutException [enter#2][communicator.Send(adapter)]");
                    communicator.Send(adapter);
                    this.Log("PosTerminalTimeoutException [enter#2][throw new PosTerminalTimeoutException]");
                    throw new PosTerminalTimeoutException("Timeout response status has been returned after two attempts.");
                }
            }
        }

        /// <summary>
        /// Messages are written only when the shared logger has debug enabled.
        /// </summary>
        private void Log(string message) {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Albeno.HypercomAsseco.ResponseValidator.AuthorisationCommand inside Execute ===> {0}.", message);
            }
        }
    }
}
