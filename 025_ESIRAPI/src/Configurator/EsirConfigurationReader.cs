/*
 * Loads the XML setup file, collects the raw text of each registered attribute of its root element
 * into a map keyed by entry type, and hands that map to the values reader to convert and store.
 * File and XML failures are rethrown as the module's own configuration exceptions with the
 * original as inner exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;

namespace ESIR_API.Configurator
{
    public class EsirConfigurationReader : IEsirConfigurationReader
    {
        private readonly IDictionaryEsirFactory factory;
        private readonly IEsirConfigurationEntryRegistry registry;
        private readonly IEsirConfigurationValuesReader valuesReader;

        public EsirConfigurationReader(
            IDictionaryEsirFactory factory,
            IEsirConfigurationEntryRegistry registry,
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
                XmlDocument doc = new XmlDocument();
                // With no resolver, external references in the document such as DTDs are not
                // fetched.
                doc.XmlResolver = null;
                // Relative paths resolve against the application base directory; Path.Combine
                // returns an absolute path unchanged.
                doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
                XmlElement root = (XmlElement)doc.SelectSingleNode("/" + registry.RootElementName);
                IDictionary<EsirConfigurationEntryType, string> parameters = this.factory.Create();

                foreach (IEsirConfigurationEntryInfo item in this.registry.GetAllAttributes(this.registry.RootElementName))
                {
                    // GetAttribute returns an empty string for a missing attribute, so absent
                    // settings reach the converters as ""; for port or baudRate, Convert.ToInt32
                    // then throws FormatException, which none of the catches below translates.
                    parameters.Add(item.EntryType, root.GetAttribute(item.Name));
                }               
                   
                this.valuesReader.Read(parameters, configuration);
            }
            catch (XmlException e)
            {
                throw new EsirConfigurationInvalidFileFormatException(
                    Messages.ERR_MSG_CONFIG_READ_XMLEXCEPTION, e);
            }
            catch (FileNotFoundException f)
            {
                throw new MissingEsirConfigurationException(
                    Messages.ERR_MSG_CONFIG_READ_FILENOTFOUND, f);
            }
            catch (IOException i)
            {
                throw new MissingEsirConfigurationException(
                    Messages.ERR_MSG_CONFIG_READ_IOEXCEPTION, i);
            }
            catch (UnauthorizedAccessException u)
            {
                throw new MissingEsirConfigurationException(
                    Messages.ERR_MSG_CONFIG_READ_UnauthorizedAccessException, u);
            }
            catch (SecurityException s)
            {
                throw new MissingEsirConfigurationException(
                    Messages.ERR_MSG_CONFIG_READ_SecurityException, s);
            }
        }
    }
}
