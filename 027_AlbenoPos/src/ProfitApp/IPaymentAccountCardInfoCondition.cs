namespace Albeno.Pos.ProfitApp
{
    internal interface IPaymentAccountCardInfoCondition
    { 
        /// <summary>
        /// Filters integer input through Allow and describes the condition as text through Info.
        /// </summary>
        bool Allow(int input);
        string Info();
    }
}
