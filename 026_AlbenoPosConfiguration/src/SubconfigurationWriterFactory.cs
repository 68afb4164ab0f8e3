/*
 * Maps each configuration subelement type to the one writer that turns that section into entries
 * of the string dictionary. The constructor builds the table once. All writers share one value
 * converter factory, and the fiscal printer writer also gets a printer registry. Create returns
 * the same shared writer instance on every call for a given type. For a type with no registered
 * writer it returns null, so callers must check the result before calling Write.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    internal class SubconfigurationWriterFactory : ISubconfigurationWriterFactory
    {
        /// <summary>
        /// Filled once by Initialize and only read afterwards.
        /// </summary>
        private IDictionary<PosConfigurationSubelementType, ISubconfigurationWriter> writers;

        public SubconfigurationWriterFactory()
        {
            Initialize();
        }

        private void Initialize()
        {
            this.writers = new Dictionary<PosConfigurationSubelementType, ISubconfigurationWriter>();
            // This single converter factory instance is shared by all sixteen writers registered
            // below.
            IPosConfigurationValueConverterFactory converterFactory = new PosConfigurationValueConverterFactory();

            // Dictionary.Add throws on a duplicate key, so each subelement type can be registered
            // only once.
            this.writers.Add(PosConfigurationSubelementType.Eft, new EftSubconfigurationWriter(converterFactory));
            // Only this writer also gets a registry, which resolves a printer name to a
            // PrinterType.
            this.writers.Add(PosConfigurationSubelementType.FiscalPrinter, new FiscalPrinterSubconfigurationWriter(new PrinterRegistry(), converterFactory));
            this.writers.Add(PosConfigurationSubelementType.Server, new ServerSubconfigurationWriter(converterFactory));
            this.writers.Add(PosConfigurationSubelementType.SerialPortPrimaryReader, new SerialPortReaderPrimarySubconfigurationWriter(converterFactory));
            this.writers.Add(PosConfigurationSubelementType.SerialPortSecondaryReader, new SerialPortReaderSecondarySubconfigurationWriter(converterFactory));
            this.writers.Add(PosConfigurationSubelementType.SerialPortQRReader, new SerialPortReaderQRSubconfigurationWriter(converterFactory));
            this.writers.Add(PosConfigurationSubelementType.InternalCards, new InternalCardsSubconfigurationWriter(converterFactory));
            this.writers.Add(PosConfigurationSubelementType.Scale, new ScaleSubconfigurationWriter(converterFactory));
            this.writers.Add(PosConfigurationSubelementType.CheckoutScale, new CheckoutScaleSubconfigurationWriter(converterFactory));
            this.writers.Add(PosConfigurationSubelementType.Kpos, new KposSubconfigurationWriter(converterFactory));
            this.writers.Add(PosConfigurationSubelementType.Wpos, new WposSubconfigurationWriter(converterFactory));
            this.writers.Add(PosConfigurationSubelementType.Spos, new SposSubconfigurationWriter(converterFactory));
            this.writers.Add(PosConfigurationSubelementType.Winservice, new WinServiceSubconfigurationWriter(converterFactory));
            this.writers.Add(PosConfigurationSubelementType.LocalPathStarter, new LocalPathStarterExeptionSubconfigurationWriter(converterFactory));
            this.writers.Add(PosConfigurationSubelementType.Sco, new ScoSubconfigurationWriter(converterFactory));
            this.writers.Add(PosConfigurationSubelementType.EpSignal, new EpSignalSubconfigurationWriter(converterFactory));
        }

        public ISubconfigurationWriter Create(PosConfigurationSubelementType type)
        {
            if (this.writers.ContainsKey(type))
            {
                return this.writers[type];
            }

            // Returns null instead of throwing for any subelement type missing from the table
            // above.
            return null;
        }
    }
}
