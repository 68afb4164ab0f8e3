/*
 * Maps each PosConfigurationSubelementType to a single reader instance built once in the
 * constructor. All the readers share one configuration-object factory and one converter factory,
 * and the fiscal printer reader also receives a PrinterRegistry. Create only looks the type up.
 * Repeated calls for the same type therefore return the same reader object, and a type with no
 * registered reader yields null.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
    class SubconfigurationReaderFactory : ISubconfigurationReaderFactory
    {
        /// <summary>
        /// Filled once by Initialize. Create reads it, and nothing here changes it afterwards.
        /// </summary>
        private IDictionary<PosConfigurationSubelementType, ISubconfigurationReader> readers;

        /// <summary>
        /// Initializes a new instance of the SubconfigurationReaderFactory class.
        /// </summary>
        public SubconfigurationReaderFactory()
        {
            // Create depends on the map, so it must exist before any call. Building it in the
            // constructor guarantees that.
            this.Initialize();
        }

        private void Initialize()
        {
            this.readers = new Dictionary<PosConfigurationSubelementType, ISubconfigurationReader>();

            // Both factories are created once and passed to every reader below, so all readers
            // hold references to the same two instances.
            IPosConfigurationFactory subconfigurationFactory = new PosConfigurationFactory();
            IPosConfigurationValueConverterFactory converterFactory = new PosConfigurationValueConverterFactory();

            // Add throws on a duplicate key, so each subelement type may be registered only once.
            // Sixteen types are registered here.
            this.readers.Add(PosConfigurationSubelementType.Eft, new EftSubconfigurationReader(subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.FiscalPrinter, new FiscalPrinterSubconfigurationReader(new PrinterRegistry(), subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.Server, new ServerSubconfigurationReader(subconfigurationFactory, converterFactory));
            // The primary, secondary and QR serial-port readers match the same two entry keys, but
            // each fills a different property of the configuration: ReaderPrimary, ReaderSecondary
            // or ReaderQR.
            this.readers.Add(PosConfigurationSubelementType.SerialPortPrimaryReader, new SerialPortReaderPrimarySubconfigurationReader(subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.SerialPortSecondaryReader, new SerialPortReaderSecondarySubconfigurationReader(subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.SerialPortQRReader, new SerialPortReaderQRSubconfigurationReader(subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.InternalCards, new InternalCardsSubconfigurationReader(subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.Scale, new ScaleSubconfigurationReader(subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.CheckoutScale, new CheckoutScaleSubconfigurationReader(subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.Kpos, new KposSubconfigurationReader(subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.Wpos, new WposSubconfigurationReader(subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.Spos, new SposSubconfigurationReader(subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.Winservice, new WinServiceSubconfigurationReader(subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.LocalPathStarter, new LocalPathStarterExeptionSubconfigurationReader(subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.Sco, new ScoSubconfigurationReader(subconfigurationFactory, converterFactory));
            this.readers.Add(PosConfigurationSubelementType.EpSignal, new EpSignalSubconfigurationReader(subconfigurationFactory, converterFactory));
        }

        /// <summary>
        /// Creates sub-configuration reader for the specified sub-configuration reader element to be processed.
        /// </summary>
        /// <param name="type">Sub-configuration reader element to be processed.</param>
        /// <returns>Sub-configuration reader specific for the specified sub-configuration reader element to be processed.</returns>
        public ISubconfigurationReader Create(PosConfigurationSubelementType type)
        {
            // An unknown type returns null instead of throwing, so callers must check the result
            // before calling Read on it.
            if (this.readers.ContainsKey(type))
            {
                return this.readers[type];
            }

            return null;
        }
    }
}
