namespace Albeno.Pos.ProfitApp
{
    internal class PaymentAccountConditionParameter
    {
        /// <summary>
        /// Account ids used by the multi-id condition.
        /// </summary>
        internal static int[] RegularAccount = new int[] { 1, 2 };
    }
}
