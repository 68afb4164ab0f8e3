/*
 * Exposes which payment submethod backs use by default and on returned goods, and which
 * Backs2PayConfigurationType is in effect.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    internal enum Backs2PayConfigurationType
    {
        None,
        Default,
        BacksWithReplacement
    }

    internal interface IBacks2PayConfiguration
    {
        PaymentSubmethod BacksPaymentDefault { get; }
        PaymentSubmethod BacksPaymentReturnGoods { get; }
        Backs2PayConfigurationType Backs2PayConfigurationType { get; }
    }
}
