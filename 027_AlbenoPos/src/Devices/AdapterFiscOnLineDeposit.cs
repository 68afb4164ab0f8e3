/*
 * Wraps the result of a deposit registration so the result-type mapping can read it; a null result
 * reads as not OK with ServiceUnavailable, which AdapterRegisterResultType maps to
 * FiscalizeOffLine.
 */
namespace Albeno.Pos.Devices
{
    using Albeno.Fiscal;
    using Albeno.Fiscal.Common.FiscalServiceCG;
    using System.Net;

    internal class AdapterFiscOnLineDeposit : IAdapterFiscOnLineResultType
    {
        private bool isOK = false;
        private HttpStatusCode getHttpStatusCode = HttpStatusCode.ServiceUnavailable;

        internal AdapterFiscOnLineDeposit(OperationResultRegisterDeposit result)
        {
            if (result != null)
            {
                isOK = result.IsOK;
                getHttpStatusCode = result.httpStatusCode;
            }
        }

        public bool IsOK { get { return isOK; } }

        public System.Net.HttpStatusCode GetHttpStatusCode { get { return getHttpStatusCode; } }
    }
}
