/*
 * Holds settable daily totals and counts for debits and refunds, plus a wrapper that returns a
 * DepositWithDrawForced object.
 */
using System;

namespace Albeno.Pos.Devices
{
    internal interface IDailyStatistics
    {
        Decimal DebitTotal { get; set; }
        Int32 DebitCount  { get; set; }
        Decimal RefundTotal { get; set; }
        Int32 RefundCount { get; set; }
    }

    internal interface IDepositWithDrawForcedWrapper
    {
         DepositWithDrawForced DepositWithDraw();
    }
}
