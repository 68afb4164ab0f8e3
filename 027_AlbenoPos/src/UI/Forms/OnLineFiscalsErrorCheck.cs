/*
 * Checks fiscal statistics for a failed online fiscalization of a return, once, at construction.
 * HasError is true only when stats.ERROR is set and its Ptr is -201 or -101; GetError then holds
 * an Errors with the fixed message, and otherwise stays null.
 */
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms 
{
    class OnLineFiscalsErrorCheck
    {
        private const string message = "NEUSPELA ONLINE FISKALIZACIJA POVRATA";
        private readonly ReceiptsStatistics stats;
        private bool hasError;
        private Errors errors;

        internal OnLineFiscalsErrorCheck(ReceiptsStatistics stats)
        {
            this.stats = stats;
            Validate();
        }

        private void Validate()
        {
            try
            {
                if (stats.ERROR!= null)
                {
                    hasError = stats.ERROR.Ptr == -201 || stats.ERROR.Ptr == -101;
                    if (hasError)
                    {
                        errors = new Errors(message);
                    }
                }
            }
            catch
            {
                // Any exception during the check, for example from a null stats, leaves HasError
                // false.
                hasError = false;
            }

        }

        internal Errors GetError => errors;

        internal bool HasError => hasError;
    }
}
