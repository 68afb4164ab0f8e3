/*
 * Turns a failed transaction into the text shown to the user. ErrorService is preferred over
 * Error, two known English service messages are swapped for fixed local texts, and any other text
 * passes through unchanged.
 */
namespace Albeno.Pos.ProfitApp
{
    internal class ProfitAppErrorMessageManager
    {
        internal static string GetMessage(ProfitAppAPIv2.IProfitAppTransaction paTransaction)
        {
            string msg;
            try
            {
                msg = paTransaction.ErrorService ?? paTransaction.Error;
                msg = GetMessageConverted(msg);
                return msg;
            }
            catch
            {
                // Any exception, including a null message reaching Contains, yields this fixed
                // generic text.
                msg = "GREŠKA PRILIKOM OBRADE NA SERVERU";
                return msg;
            }

        }

        private static string GetMessageConverted(string input)
        {
            if (input.Contains("Customer balance not found."))
                return "NEPOZNAT BROJ KARTICE.";

            if (input.Contains("Unexpected error occurred."))
                return "Neuspelo povezivanje sa ProfitApp servisom.";

            return input;
        }
    }
}
