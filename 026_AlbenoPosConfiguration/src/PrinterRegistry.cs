/*
 * Maps printer model names to a PrinterType, which PosConfigurationManager.CreatePrinter uses to
 * choose fiscal, thermal or thermal serial defaults. The table is filled once in the constructor
 * and only read afterwards.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
	class PrinterRegistry : IPrinterRegistry
	{
        private readonly IDictionary<string, PrinterType> types;

        public PrinterRegistry()
        {
            types = new Dictionary<string, PrinterType>();
            Initialize();
        }

        private void Initialize()
        {
            // Keys are matched exactly, using the default case-sensitive comparer, so "FP150" or
            // "tm88 " map to Unknown. A repeated key would make Add throw during construction.
            types.Add("fp000", PrinterType.Fiscal);
            types.Add("fp150", PrinterType.Fiscal);
            types.Add("gp550", PrinterType.Fiscal);
            types.Add("fp200", PrinterType.Fiscal);
            types.Add("fp600", PrinterType.Fiscal);
            types.Add("fp550+", PrinterType.Fiscal);
			types.Add("fpe200", PrinterType.Fiscal);
            types.Add("fp550cg", PrinterType.Fiscal);
            types.Add("fp200cg", PrinterType.Fiscal);
            types.Add("fp160cg", PrinterType.Fiscal);
            types.Add("fp100bhrs", PrinterType.Fiscal);
            types.Add("fpflinkbhrs", PrinterType.Fiscal);
            types.Add("fp700cg", PrinterType.Fiscal);
            types.Add("fp550mk", PrinterType.Fiscal);
            types.Add("fp700mk", PrinterType.Fiscal);
            types.Add("fx1300mk", PrinterType.Fiscal);
            types.Add("fp550mk_V2", PrinterType.Fiscal);
            // termalni
            types.Add("tm88", PrinterType.Thermal);
            types.Add("NCR7199", PrinterType.Thermal);
            types.Add("EP700", PrinterType.Thermal);

            // TMSRB is the only ThermalSerial entry, and it is also the default name the factory
            // gives serial thermal printers.
            types.Add("TMSRB", PrinterType.ThermalSerial); //tm88

        }

        public PrinterType GetPrinterType(string name)
        {
            // A null name makes ContainsKey throw ArgumentNullException instead of returning
            // Unknown.
            if (types.ContainsKey(name))
                return types[name];

            return PrinterType.Unknown;
        }
	}
}
