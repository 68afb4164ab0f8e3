/*
 * Loads the terminal configuration by parsing the XML file through an XmlReader that refuses DTDs
 * into an XDocument. That document is then deserialized into DratetiaConfiguration with
 * XmlSerializer. Any failure surfaces as a ConfigurationException wrapping the cause.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using PririDex.Configuration;

namespace PririDex
{
    /// <summary>
    /// Reads the terminal settings from DratetiaConfig.xml in the process's current directory.
    /// </summary>
    public class DratetiaConfigurationManager
    {
        private const string CongifFile = "DratetiaConfig.xml";

        public DratetiaConfiguration Generate()
        {
            EpLogger.Log.Debug("Using DratetiaConfigurationManager, generating configuration, deserializing DratetiaConfig.xml");
            try
            {
                // A document with a DOCTYPE fails to load under DtdProcessing.Prohibit, and with
                // no resolver no external resources are fetched. Any such error is wrapped below.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                XDocument xml;
                using (var reader = XmlReader.Create(CongifFile, settings))
                {
                    xml = XDocument.Load(reader);
                }
                var deserializer = new XmlSerializer(typeof (DratetiaConfiguration));
                return (DratetiaConfiguration) deserializer.Deserialize(xml.CreateReader());
            }
            catch(Exception e)
            {
                // A missing file, malformed XML and type mismatches all end up here. They are
                // rethrown as ConfigurationException with the original as the inner exception.
                EpLogger.Log.Debug("Using DratetiaConfigurationManager, Generating configuration, exception has been thrown", e);
                throw new ConfigurationException("Deserialization DratetiaConfig xml file exception.", e);
            }
        }
    }
}
