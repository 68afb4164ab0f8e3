/*
 * Deposit payment groups numbered from 1, so the default value 0 names no member.
 */
namespace Albeno.Pos.Hosts;
internal enum DepositPaymentGroup
    {
        Cash = 1,
        Cheque = 2,
        Card = 3,
    }
