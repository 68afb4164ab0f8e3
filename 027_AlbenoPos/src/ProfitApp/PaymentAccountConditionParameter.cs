namespace Albeno.Pos.ProfitApp
{
    internal class PaymentAccountConditionParameter
    {
        /// <summary>
        /// Account ids used by the multi-id condition.
        /// </summary>
        internal static int[] RegularAccount = new int[] { 1, 2 };

        /// <summary>
        /// The super cash-back account (the one the payment screen's painter reads).
        /// </summary>
        internal const int SpecialAccount = 5;
    }
}
