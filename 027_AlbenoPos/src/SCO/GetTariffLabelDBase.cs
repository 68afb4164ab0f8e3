/*
 * Resolves a tariff code to a label: it returns the Name of the first host company tax rate whose
 * Code matches, or an empty string if none match.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.SCO
{
    internal class GetTariffLabelDBase : IGetTariffLabel
    {
        private Host host;
        internal GetTariffLabelDBase(Host host)
        {
            this.host = host;
        }

        public string Tarrif(byte tariff)
        {
            foreach (var taxRate in this.host.GetCompany.TaxRates)
            {
                if (taxRate.Code == tariff)
                {
                    return taxRate.Name;
                }
            }

            return string.Empty;
        }
    }
}
