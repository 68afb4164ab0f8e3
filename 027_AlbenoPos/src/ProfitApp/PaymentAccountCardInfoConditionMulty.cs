/*
 * Accepts an input id when it appears in the array given at construction, and describes the
 * accepted ids as text.
 */
using System.Linq;

namespace Albeno.Pos.ProfitApp
{
    internal class PaymentAccountCardInfoConditionMulty : IPaymentAccountCardInfoCondition
    {
        private readonly int[] id;

        internal PaymentAccountCardInfoConditionMulty(int[] id)
        {
            this.id = id;
        }

        public bool Allow(int input)
        {
            if (this.id.Contains(input))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Joins the ids with commas, so {1, 2} gives "1,2". An empty array gives an empty string,
        /// and a null array ends in the catch, which also returns an empty string.
        /// </summary>
        public string Info()
        {
            string checkers;
            try
            {
                checkers = string.Empty;
                foreach (var check in this.id)
                {
                    checkers = checkers + check.ToString() + ",";
                }
                return checkers.TrimEnd(new char[] { ',' });
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
