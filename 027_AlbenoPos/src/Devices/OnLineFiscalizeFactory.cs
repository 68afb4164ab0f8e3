/*
 * Chooses the online fiscalizer for a printer. It picks a QR generator by the printer name.
 * Printers that fiscalize online then get OnLineFiscalizeMne, built with the tax rates given at
 * construction, the host, that generator and the configuration. All other printers get
 * OnLineFiscalizeNone.
 */
namespace Albeno.Pos.Devices
{
    using System.Collections.Generic;
    using Albeno.Pos.Configuration;
    using Albeno.Pos.Devices.ThermalPrinter;
    using Albeno.Pos.Hosts;

    internal class OnLineFiscalizeFactory
    {
        private IList<TaxRate> taxRate;
        private IOnLineFiscalizeConfiguration onLineFiscalizeConfiguration;
        private Host host;

        internal OnLineFiscalizeFactory(IList<TaxRate> taxRate)
        {
            this.taxRate = taxRate;
        }

        internal IOnLineFiscalize Create(IPrinterConfiguration _printerConfiguration, Host _host, IOnLineFiscalizeConfiguration onLineFiscalizeConfiguration)
        {
            IQrGenerator qrGenerator = null;
            this.host = _host;

            // Names are compared ignoring case. Only NCR7199 and EP700 get a generator. Any other
            // fiscalizing printer passes a null generator on to OnLineFiscalizeMne.
            if (string.Compare(_printerConfiguration.Name, "NCR7199", true) == 0)
            {
                qrGenerator = new QrGeneratorMne();
            }

            if (string.Compare(_printerConfiguration.Name, "EP700", true) == 0)
            {
                qrGenerator = new QrGeneratorMneFP700();
            }
        
                     
            if (PrinterDistinctionOnLineFiscalize.OnlineFiscalization(_printerConfiguration))
            {
                // The receipt counter is generated only on the online path, and before the
                // fiscalizer is built.
                OnLineFiscalizationReceiptCounter.Generate();
                this.onLineFiscalizeConfiguration = onLineFiscalizeConfiguration;
                return new OnLineFiscalizeMne(this.taxRate, this.host, qrGenerator, this.onLineFiscalizeConfiguration);
            } 

            return new OnLineFiscalizeNone();
        }
    }
}
