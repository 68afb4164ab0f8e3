/*
 * Lets five flag values through and throws PosTerminalException for every other value.
 */
namespace Albeno.HypercomAsseco
{
    internal class TransactionFlagValidator : ITransactionFlagValidator
    {
        public void Validate(TransactionFlagType transactionFlag)
        {
            // Refused, CommunicationError and InvalidCard pass as well, so a normal return does
            // not mean acceptance; the flag itself still has to be read.
            if (transactionFlag == TransactionFlagType.AcceptedWithAuthorisationCode ||
                transactionFlag == TransactionFlagType.AcceptedWithoutAuthorisationCode ||
                transactionFlag == TransactionFlagType.Refused ||
                transactionFlag == TransactionFlagType.CommunicationError ||
                transactionFlag == TransactionFlagType.InvalidCard)
            {
                return;
            }

            // RequestFormatError, TerminalID, SleepMode and undefined values such as 3 end here.
            throw new PosTerminalException(string.Format("Transaction flag {0} has been received from the terminal.", transactionFlag));
        }
    }
}
