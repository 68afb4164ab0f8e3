/*
 * Loads the setup XML file and fills a configuration from it. The path is resolved against the
 * application base directory. The root element is found by the registry's root name. The text of
 * each registered attribute goes into a dictionary from the factory, and the values reader then
 * converts it and copies it onto the configuration. File, access and XML failures are rethrown as
 * configuration exceptions, with the original as inner exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;
using System.Xml.Serialization;

namespace ESIR_API.Configurator
{
    public class EsirConfigurationReader : IEsirConfigurationReader
    {
        private readonly IDictionaryEsirFactory factory;

        private readonly IEsirConfigurationEntryRegistry registry;

        private readonly IEsirConfigurationValuesReader valuesReader;
        public EsirConfigurationReader(IDictionaryEsirFactory factory, IEsirConfigurationEntryRegistry registry,
            IEsirConfigurationValuesReader valuesReader)
        {
            this.factory = factory;
            this.registry = registry;
            this.valuesReader = valuesReader;
        }

        public void Read(string path, IEsirConfiguration configuration)
        {
            try
            {
                var document = new XmlDocument();
                // With no resolver, external entities and DTD references are not fetched while the
                // file loads.
                document.XmlResolver = null;
                document.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
                XmlElement root = (XmlElement)document.SelectSingleNode("/" + registry.RootElementName);
                IDictionary<EsirConfigurationEntryType, string> values = factory.Create();
                foreach (IEsirConfigurationEntryInfo entry in registry.GetAllAttributes(registry.RootElementName))
                {
                    // A missing attribute is read as an empty string rather than skipped, so every
                    // registered entry gets a value and its converter decides the result.
                    values.Add(entry.EntryType, root.GetAttribute(entry.Name));
                }

                valuesReader.Read(values, configuration);

            }
            catch (XmlException e)
            {
                throw new EsirConfigurationInvalidFileFormatException(Messages.ERR_MSG_CONFIG_READ_XMLEXCEPTION,e);
            }
            catch (FileNotFoundException e)
            {
                // FileNotFoundException is a kind of IOException, so this handler must stay before
                // the IOException one or it would never run.
                throw new MissingEsirConfigurationException(Messages.ERR_MSG_CONFIG_READ_FILENOTFOUND, e);
            }
            catch (IOException e)
            {
                throw new MissingEsirConfigurationException(Messages.ERR_MSG_CONFIG_READ_IOEXCEPTION, e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new MissingEsirConfigurationException(Messages.ERR_MSG_CONFIG_READ_UnauthorizedAccessException, e);
            }
            catch (SecurityException e)
            {
                throw new MissingEsirConfigurationException(Messages.ERR_MSG_CONFIG_READ_SecurityException, e);
            }

        }
    }
}
