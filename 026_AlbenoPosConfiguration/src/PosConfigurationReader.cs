/*
 * Loads the XML setup file into an existing configuration object. It reads the root element's
 * registered attributes into a dictionary and hands them to the values reader. Then, for each
 * registered sub-element, it collects that element's attributes and passes them to the
 * sub-configuration reader chosen by the element's type. Malformed XML and a missing mandatory
 * sub-element raise PosConfigurationInvalidFileFormatException, and file-access failures become
 * MissingPosConfigurationException. Values are applied as they are read, so a failure part way
 * through leaves the configuration partly filled.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Configuration
{
	class PosConfigurationReader : IPosConfigurationReader
    {
        private readonly IDictionaryFactory factory;
        private readonly IConfigurationEntryRegistry registry;
        private readonly IConfigurationValuesReader valuesReader;
        private readonly ISubconfigurationReaderFactory subconfigurationReaderFactory;

        public PosConfigurationReader(IDictionaryFactory factory, IConfigurationEntryRegistry registry, IConfigurationValuesReader valuesReader, ISubconfigurationReaderFactory subconfigurationReaderFactory)
        {
            this.factory = factory;
            this.registry = registry;
            this.valuesReader = valuesReader;
            this.subconfigurationReaderFactory = subconfigurationReaderFactory;
        }

        public void Read(string path, IPosConfiguration configuration)
        {
            try
            {
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                // With a null resolver, the document does not fetch external entities or DTD
                // references while loading.
                document.XmlResolver = null;
                // A relative name such as the setup file name is looked up under the application
                // base directory, not the current directory; an absolute path passes through
                // Path.Combine unchanged.
                document.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
                // If the document root has a different name, element is null and its first use
                // throws NullReferenceException, which none of the catch blocks below handle.
                System.Xml.XmlElement element = (System.Xml.XmlElement)document.SelectSingleNode("/" + registry.RootElementName);

                // Read root element attributes.
                IDictionary<PosConfigurationEntryType, string> values = factory.Create();

                foreach (IPosConfigurationEntryInfo attribute in registry.GetAllAttributes(registry.RootElementName))
                {
                    // GetAttribute returns an empty string for an absent attribute, so every
                    // registered entry gets a key, and missing ones reach the converters as "". If
                    // the registry listed the same entry type twice, Add would throw.
                    values.Add(attribute.EntryType, element.GetAttribute(attribute.Name));
                }

                valuesReader.Read(values, configuration);

                // Read sub-elements.
                foreach (IPosConfigurationSubelementInfo subelementInfo in registry.GetAllSubelements())
                {
                    System.Xml.XmlElement element2 = (System.Xml.XmlElement)element.SelectSingleNode(subelementInfo.Name);

                    if (element2 == null)
                    {
                        // An optional sub-element that is absent is skipped entirely, so its
                        // sub-reader never runs and that part of the configuration keeps what
                        // Create gave it.
                        if (subelementInfo.Mandatory)
                            throw new PosConfigurationInvalidFileFormatException(string.Format("Missing configuration element {0}", subelementInfo.Name));
                    }
                    else
                    {
                        IDictionary<PosConfigurationEntryType, string> values2 = factory.Create();

                        foreach (IPosConfigurationEntryInfo attribute in registry.GetAllAttributes(subelementInfo.Name))
                        {
                            values2.Add(attribute.EntryType, element2.GetAttribute(attribute.Name));
                        }
						// The sub-reader is picked by SubelementType, not by element name, so the
						// registry's name and type for each sub-element must agree.
						subconfigurationReaderFactory.Create(subelementInfo.SubelementType).Read(values2, configuration);
                    }
                }
            }
            catch (System.Xml.XmlException ex)
            {
                throw new PosConfigurationInvalidFileFormatException("Setup file does not contain well-formed xml.", ex);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                // FileNotFoundException must be caught before IOException because it derives from
                // it; in the reverse order this block would be unreachable and the code would not
                // compile.
                throw new MissingPosConfigurationException("Setup file has not been found.", ex);
            }
            catch (System.IO.IOException ex)
            {
                throw new MissingPosConfigurationException("IOException has been detected while attempting to read the setup file.", ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new MissingPosConfigurationException("UnauthorizedAccessException has been detected while attempting to read the setup file.", ex);
            }
            catch (System.Security.SecurityException ex)
            {
                throw new MissingPosConfigurationException("SecurityException has been detected while attempting to read the setup file.", ex);
            }
        }
    }
}
