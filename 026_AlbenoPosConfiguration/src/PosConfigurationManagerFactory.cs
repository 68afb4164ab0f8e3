/*
 * Composition root that wires one manager from concrete parts. A single converter factory is
 * shared by the values reader and the values writer. One dictionary factory and one entry registry
 * are shared by the configuration reader and writer, so both directions use the same attribute
 * names and conversions. The printer registry and the configuration factory go only to the
 * manager. Each Create call builds a fresh object graph.
 */
namespace Albeno.Pos.Configuration
{
    public class PosConfigurationManagerFactory : IPosConfigurationManagerFactory
    {
        public IPosConfigurationManager Create()
        {
            IDictionaryFactory dictionaryFactory = new DictionaryFactory();
            IConfigurationEntryRegistry registry = new ConfigurationEntryRegistry();
            IPosConfigurationValueConverterFactory converterFactory = new PosConfigurationValueConverterFactory();
			ISubconfigurationReaderFactory subconfigurationReaderFactory = new SubconfigurationReaderFactory();
			ISubconfigurationWriterFactory subconfigurationWriterFactory = new SubconfigurationWriterFactory();

            IConfigurationValuesReader valuesReader = new ConfigurationValuesReader(converterFactory);
            IConfigurationValuesWriter valuesWriter = new ConfigurationValuesWriter(converterFactory);

            IPosConfigurationReader configurationReader = new PosConfigurationReader(dictionaryFactory, registry, valuesReader, subconfigurationReaderFactory);
            IPosConfigurationWriter configurationWriter = new PosConfigurationWriter(dictionaryFactory, registry, valuesWriter, subconfigurationWriterFactory);

            IPrinterRegistry printerRegistry = new PrinterRegistry();
            IPosConfigurationFactory posConfigurationFactory = new PosConfigurationFactory();

            IPosConfigurationManager manager = new PosConfigurationManager(printerRegistry, posConfigurationFactory, configurationReader, configurationWriter);

            return manager;
        }
    }
}
