/*
 * Runs the end-of-day settlement on the terminal and falls back to a totals check when the
 * settlement times out. The normal path validates both the numeric result and the transaction flag
 * and builds the response. With PrintFlag "0" it also copies the first acquirer's batch number
 * onto the response. After a timeout, a fresh adapter requests the current totals. The settlement
 * is then accepted only when those totals show no debit or refund amount or count; otherwise a
 * rejection is thrown.
 */
using System;

namespace Albeno.HypercomAsseco
{
    internal class CloseDayCommand : Command, ICommand
    {
        public const string PrinterFlag = "PrintFlag";

        private readonly bool lanCommunication;
        private readonly ITransactionParametersAdapterFactory factory;
        private readonly IAuthorisationTypeConverter authorisationTypeConverter;
        private readonly ICommunicator communicator;
        private readonly IResponseTypeConverter responseConverter;
        private readonly ITransactionFlagTypeConverter flagConverter;
        private readonly IResponseValidator responseValidator;
        private readonly ITransactionFlagValidator transactionFlagValidator;
        private readonly IDailyStatisticsConverter dailyStatisticsConverter;
        private readonly IDailyStatisticsValidator dailyStatisticsValidator;

        public CloseDayCommand(ITransactionParametersAdapterFactory factory, IAuthorisationTypeConverter authorisationTypeConverter, ICommunicator communicator, IResponseTypeConverter responseConverter, ITransactionFlagTypeConverter flagConverter, IResponseValidator responseValidator, ITransactionFlagValidator transactionFlagValidator, IDailyStatisticsConverter dailyStatisticsConverter, IDailyStatisticsValidator dailyStatisticsValidator, bool lanCommunication)
        {
            this.factory = factory;
            this.authorisationTypeConverter = authorisationTypeConverter;
            this.communicator = communicator;
            this.responseConverter = responseConverter;
            this.flagConverter = flagConverter;
            this.responseValidator = responseValidator;
            this.transactionFlagValidator = transactionFlagValidator;
            this.dailyStatisticsConverter = dailyStatisticsConverter;
            this.dailyStatisticsValidator = dailyStatisticsValidator;
            this.lanCommunication = lanCommunication;
        }

        public void Execute()
        {
            this.responseValue = null;

            // PrintFlag is cast, not converted, so it must be a string or absent. An absent entry
            // gives null, which means no batch number is copied, and the raw value is sent to the
            // terminal unchanged.
            bool returnBatchNumber = (string)parameters[PrinterFlag] == "0";
           
            try
            {
                ITransactionParametersAdapter adapter = this.factory.Create();
                adapter.TransactionType = this.authorisationTypeConverter.Convert(AuthorisationType.Settlement);
                adapter.PrinterFlag = (string)parameters[PrinterFlag];
                adapter.LanCommunication = this.lanCommunication;

                this.responseValidator.Validate(this.responseConverter.Convert(this.communicator.Send(adapter)));
                this.transactionFlagValidator.Validate(this.flagConverter.Convert(adapter.TransactionFlag));

                IAuthorisationResponseManager manager = new AuthorisationResponseManager();
                this.responseValue = manager.Manage(adapter);

                if (returnBatchNumber)
                {
                    // Replaces the batch number read from the adapter with the first totals
                    // entry's batch number, or with an empty string when there is none.
                    this.responseValue.BatchNumber = this.GetBatchNumber(this.responseValue);
                }
            }
            catch (PosTerminalTimeoutException)
            {
                // Recovery path: a new adapter asks for CurrentTotals, and here only the numeric
                // result is validated, not the transaction flag.
                ITransactionParametersAdapter adapter = this.factory.Create();
                adapter.TransactionType = this.authorisationTypeConverter.Convert(AuthorisationType.CurrentTotals);
                adapter.PrinterFlag = (string)parameters[PrinterFlag];
                adapter.LanCommunication = this.lanCommunication;

                this.responseValidator.Validate(this.responseConverter.Convert(this.communicator.Send(adapter)));
                IAuthorisationResponseManager manager = new AuthorisationResponseManager();
                // ResponseValue is set before the turnover check, so callers still get the totals
                // response when the rejection below is thrown.
                this.responseValue = manager.Manage(adapter);

                // HasTurnover returns true only when all four figures are zero. Any remaining
                // activity, for example one debit of 10.00, leads to the rejection.
                if (!this.dailyStatisticsValidator.HasTurnover(this.dailyStatisticsConverter.Convert(adapter)))
                {
                    throw new PosTerminalTransactionRejectionException("Settlement command has not been performed successfully.");
                }
            }
        }

        /// <summary>
        /// An empty totals list makes the [0] index throw ArgumentOutOfRangeException; that and any
        /// other failure are caught and give an empty string.
        /// </summary>
        private string GetBatchNumber(IAuthorisationResponse response)
        {
            string batchNumber = string.Empty;
            try
            {
                batchNumber = response.TOTALV3s[0].BatchNumber;
            }
            catch
            {
                batchNumber = string.Empty;
            }
            return batchNumber;
        }
    }
}
