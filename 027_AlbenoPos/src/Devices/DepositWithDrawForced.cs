/*
 * Holds the result of a forced cash withdrawal prompt: either an entered amount or an error, set
 * by one of two constructors.
 */
namespace Albeno.Pos.Devices
{
    class DepositWithDrawForced
    {
        internal Errors error;
        internal decimal amount;

        internal DepositWithDrawForced(decimal amount)
        {
            this.amount = amount;
        }

        /// <summary>
        /// Leaves amount at zero, so Amount means nothing unless Error is null.
        /// </summary>
        internal DepositWithDrawForced(Errors error)
        {
            this.error = error;
        }

        internal Errors Error
        {
            get { return error; }
        }

        internal decimal Amount
        {
            get { return amount; }
        }
    }
}
