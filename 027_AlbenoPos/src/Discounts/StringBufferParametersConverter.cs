/*
 * Builds buffer discount parameters from a start-life manage object. A null manage or a null
 * buffer gives the empty default. A null or empty code becomes an empty string. If reading
 * AmountMax throws, the error is logged and the threshold is 0. The tag is a freshly generated
 * request id.
 */
using System;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Devices;
using Albeno.Pos.StartLife;

namespace Albeno.Pos.Discounts
{
    internal class StringBufferParametersConverter
    {
        internal static IGetBufferDiscountPerformerParameter Convert(IStartLifeManage manage)
        {
            if (manage == null)
            {
                return new GetBufferDiscountPerformerParameter();
            }

            if (manage.Buffer == null)
            {
                return new GetBufferDiscountPerformerParameter();
            }

            string bufferCodeNo = string.IsNullOrEmpty(manage.Buffer.CodeNo) ? string.Empty : manage.Buffer.CodeNo;

            decimal amountBufferMaxValue;
            try
            {
                amountBufferMaxValue = manage.Buffer.AmountMax;
            }
            catch(Exception e)
            {
                amountBufferMaxValue = 0;
                if (Logger.Log.IsErrorEnabled)
                {
                    Logger.Log.Error("StringBufferParametersConverter IGetBufferDiscountPerformerParameter Convert AmountMax convertion exception.", e);
                }
            }

            // Each call generates a new request id, so two conversions of the same buffer get
            // different tags.
            string requestIdValue = new RequestIdStartLife().Generate();

            return new GetBufferDiscountPerformerParameter(bufferCodeNo, amountBufferMaxValue, requestIdValue);
        }
    }
}
