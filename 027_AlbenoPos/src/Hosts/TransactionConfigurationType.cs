/*
 * Only WithdrawCash (505) is defined, so 0 and every other value name no member.
 */
namespace Albeno.Pos.Hosts;




    internal enum TransactionConfigurationType {
        WithdrawCash = 505,
    }
