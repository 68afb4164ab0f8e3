/*
 * Failed tests a total against a cash total, and Msg and MsgHeader supply the text.
 */
namespace Albeno.Pos.Hosts
{
    interface IPaymentMethodBackLimitControl
    {
        bool Failed(decimal total, decimal totalForCash);
        string Msg { get; }
        string MsgHeader { get; }
    }
}
