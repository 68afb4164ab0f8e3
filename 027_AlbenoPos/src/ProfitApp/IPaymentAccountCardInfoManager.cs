namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Fetches one account summary balance, checks it for an account type id, and gets balances by
    /// date under a given condition.
    /// </summary>
    internal interface IPaymentAccountCardInfoManager
    {
        PaymentAccountSuperCard GetAccountSummaryBalanceSingle();
        Errors CheckGetAccountSummaryBalanceSingle(int accountTypeId);
        PaymentAccountCardInfoAnnual GetBalanceByDate(IPaymentAccountCardInfoCondition condition);
    }
}
