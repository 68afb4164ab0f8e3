/*
 * Picks the fiscalizer for a printer. A name equal to TMSRB after upper-casing gets the full
 * ThermalPrinterSerialFiscalizatior, and any other name gets the null variant.
 */
using System;
using ESIR_API.Hosts;
using Albeno.Pos.Configuration;
using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    internal class ThermalPrinterSerialConfiguratorFactory
    {
        internal IThermalPrinterSerialFiscalizatior Create(IPrinterConfiguration printer, IPosConfiguration posConfiguration, IWin32Window owner, IServer server)
        {
            // A null Name throws a NullReferenceException here.
            if (printer.Name.ToUpper() == "TMSRB")
            {
                return new ThermalPrinterSerialFiscalizatior(posConfiguration, owner, server);
            }
            return new PrinterFiscalizatiorNull();
        }
    }

}
