using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// EFT outcome data: a results flag, installment count, header, card payment and error message.
    /// </summary>
    internal interface IEftTransactionHelper 
    {
        bool OnResults { get; }
        int Installments { get; }
        string Header { get; }
        CardPay OnCardPay { get; }
        string ErrorMessage { get; }
    }
}
