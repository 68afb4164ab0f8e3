/*
 * Saves a configuration as XML, mirroring PosConfigurationReader. The root attributes come from
 * the values writer, and each registered sub-element gets its values from the sub-writer chosen by
 * its type. A sub-element is written only when its writer produced at least one value. The root is
 * always named setup, while the reader looks it up by registry.RootElementName, so the two must
 * agree.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Albeno.Pos.Configuration
{
	class PosConfigurationWriter : IPosConfigurationWriter
	{
		private readonly IDictionaryFactory factory;
        private readonly IConfigurationEntryRegistry registry;
        private readonly IConfigurationValuesWriter valuesWriter;
		private readonly ISubconfigurationWriterFactory subconfigurationWriterFactory;

		public PosConfigurationWriter(IDictionaryFactory factory, IConfigurationEntryRegistry registry, IConfigurationValuesWriter valuesWriter, ISubconfigurationWriterFactory subconfigurationWriterFactory)
		{
			this.factory = factory;
			this.registry = registry;
			this.valuesWriter = valuesWriter;
			this.subconfigurationWriterFactory = subconfigurationWriterFactory;
		}

		public void Write(string path, IPosConfiguration configuration)
		{
			XmlDocument document = new XmlDocument();

			document.AppendChild(document.CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\""));
			document.AppendChild(document.CreateElement("setup"));

            // Write attributes.

			IDictionary<PosConfigurationEntryType, string> values = factory.Create();
            valuesWriter.Write(values, configuration);

            foreach (KeyValuePair<PosConfigurationEntryType, string> entry in values)
            {
            	// The entry's registered Name becomes the attribute name, so every entry type the
            	// values writer emits must be registered.
            	IPosConfigurationEntryInfo info = registry.GetAttribute(entry.Key);
                System.Xml.XmlAttribute attribute = document.DocumentElement.Attributes.Append(document.CreateAttribute(info.Name));
                attribute.Value = entry.Value;
            }
          
			// Write subconfigurations.

			foreach (IPosConfigurationSubelementInfo subelement in registry.GetAllSubelements())
			{
				IDictionary<PosConfigurationEntryType, string> values2 = factory.Create();
				ISubconfigurationWriter writer = subconfigurationWriterFactory.Create(subelement.SubelementType);
				writer.Write(configuration, values2);

				// A sub-writer that adds nothing leaves its element out; for example,
				// ScaleSubconfigurationWriter adds nothing when Scale is null, and on reading that
				// element then counts as absent.
				if (values2.Count > 0)
				{
					XmlElement element = (XmlElement)document.DocumentElement.AppendChild(document.CreateElement(subelement.Name));

			        foreach (KeyValuePair<PosConfigurationEntryType, string> entry in values2)
					{
						IPosConfigurationEntryInfo info = registry.GetAttribute(entry.Key);
						System.Xml.XmlAttribute attribute = element.Attributes.Append(document.CreateAttribute(info.Name));
						attribute.Value = entry.Value;
					}
				}
 			}

		    // The path is used as given, so a relative name is resolved against the current
		    // directory, not the application base directory the reader uses.
		    XmlTextWriter writer1 = new XmlTextWriter(path, Encoding.UTF8);
            writer1.Formatting = Formatting.Indented;
            writer1.IndentChar = '\t';
            writer1.Indentation = 1;

            document.WriteContentTo(writer1);
            // Close flushes the buffered XML to the file; until then the file may be incomplete.
            writer1.Close();
        }
    }
}
