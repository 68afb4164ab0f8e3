/*
 * Wires the whole object graph for one terminal manager. One SequenceGenerator feeds one adapter
 * factory that all four commands share, so every request draws from the same counter. The
 * communicator, converters and validators are likewise single shared instances, while the daily
 * statistics pair goes only to the close-day command. The lanCommunication flag is copied into
 * each command.
 */
namespace Albeno.HypercomAsseco
{
    using Albeno.HypercomAsseco.Test;

    public class TerminalManagerFactory : ITerminalManagerFactory
    {
        public ITerminalManager Create(ISequencePersister persister, bool lanCommunication)
        {
            // Loads the stored sequence at once, so the persister must be usable when Create is
            // called.
            var sequenceGenerator = new SequenceGenerator(persister);
            var transactionParametersAdapterFactory = new TransactionParametersAdapterFactory(sequenceGenerator);
            var communicator = new Communicator();
            var authorisationTypeConverter = new AuthorisationTypeConverter();
            var parameterConverter = new AmountConverter();
            // The installments and amount converters go only to the sale command.
            var installmentsConverter = new InstallmentsNumberConverter();
            var responseConverter = new ResponseTypeConverter();
            var flagConverter = new TransactionFlagTypeConverter();
            var validator = new ResponseValidator();
            var transactionFlagValidator = new TransactionFlagValidator();
            var saleCommand = new AuthorisationCommand(
                transactionParametersAdapterFactory,
                authorisationTypeConverter,
                parameterConverter,
                installmentsConverter,
                communicator,
                responseConverter,
                flagConverter,
                validator,
                transactionFlagValidator,
                lanCommunication);
            var voidCommand = new VoidCommand(
                transactionParametersAdapterFactory,
                authorisationTypeConverter,
                communicator,
                responseConverter,
                flagConverter,
                validator,
                transactionFlagValidator,
                lanCommunication);
            var closeDayCommand = new CloseDayCommand(
                transactionParametersAdapterFactory,
                authorisationTypeConverter,
                communicator,
                responseConverter,
                flagConverter,
                validator,
                transactionFlagValidator,
                new DailyStatisticsConverter(),
                new DailyStatisticsValidator(),
                lanCommunication);
            var currentIssuerTotals = new CurrentIssuerTotals(
                transactionParametersAdapterFactory,
                authorisationTypeConverter,
                communicator,
                responseConverter,
                flagConverter,
                validator,
                transactionFlagValidator,
                lanCommunication);
            // Argument order must match the TerminalManager constructor: sale, void, close-day,
            // totals.
            return new TerminalManager(saleCommand, voidCommand, closeDayCommand, currentIssuerTotals);
        }
    }
}
