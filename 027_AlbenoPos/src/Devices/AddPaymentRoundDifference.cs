/*
 * Picks the payment method that takes a rounding difference. It returns the entry whose Type
 * equals the cash payment method for the given cash id, or else the first entry of the list. Each
 * outcome is logged as a warning.
 */
using System;
using System.Collections.Generic;
using Albeno.Fiscal.Common.FiscalServiceCG;
using Albeno.Fiscal;

namespace Albeno.Pos.Devices
{
    class AddPaymentRoundDifference
    {
        internal PayMethodType GetPayMethodType(List<PayMethodType> helperPayMethodType, int cashId)
        {
            // A null or empty list has no entry to fall back on, so the method returns null and
            // callers must handle it.
            if ((helperPayMethodType == null) || (helperPayMethodType.Count == 0))
            {
                if (Logger.Log.IsWarnEnabled) Logger.Log.WarnFormat("AddPaymentRoundDifference.GetPayMethodType(): List<PayMethodType> = {0}", "is null OR empty");
                return null;
            }

            foreach (PayMethodType p in helperPayMethodType)
            {
                if (p.Type == ZenmeZa.AlbenoFiscalHelper.GetPUPaymentMethod(cashId))
                {
                    if (Logger.Log.IsWarnEnabled) Logger.Log.WarnFormat("AddPaymentRoundDifference.GetPayMethodType(): PayMethodType return value CASH = {0}", p.Type);
                    return p;
                }
            }

            // No entry matched the cash method, so the first entry is used, whatever its type.
            if (Logger.Log.IsWarnEnabled) Logger.Log.WarnFormat("AddPaymentRoundDifference.GetPayMethodType(): PayMethodType return vaule CASH = {0}", helperPayMethodType[0].Type);
            return helperPayMethodType[0];

        }
    }
}
