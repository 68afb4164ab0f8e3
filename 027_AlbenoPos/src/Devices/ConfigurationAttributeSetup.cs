/*
 * Edits attributes of an XML file in memory and writes them back. The constructor loads the file
 * and selects nodes with an XPath expression. SetAttribute changes or adds an attribute on the
 * first selected node, and CloseSetup saves the document over the same file. Changes exist only in
 * memory until CloseSetup is called.
 */
using System.Xml;

namespace Albeno.Pos.Devices
{
    internal class ConfigurationAttributeSetup : IConfigurationAttributeSetup
    {
        private XmlNodeList aNodes;

        private string file;

        private XmlDocument doc = new XmlDocument();

        internal ConfigurationAttributeSetup(string file, string selectedNode)
        {
            this.file = file;
            // With a null resolver, Load does not fetch external DTDs or entities that the file
            // refers to.
            this.doc.XmlResolver = null;
            this.doc.Load(file);
            this.aNodes = this.doc.SelectNodes(selectedNode);
        }

        public void SetAttribute(string name, string value)
        {
            XmlAttributeCollection attributes = this.aNodes[0].Attributes;
            if (attributes == null)
            {
                return;
            }
            bool flag = false;
            XmlAttribute xmlAttribute = null;
            // The loop keeps the last attribute it sees, so a new attribute goes after the node's
            // last one. A node with no attributes at all gets nothing added.
            foreach (XmlAttribute attribute in attributes)
            {
                xmlAttribute = attribute;
                if (attribute.Name != name)
                {
                    continue;
                }
                flag = true;
                Logger.Log.InfoFormat("ConfigurationAttributeSetup .... SetAttribute>> name: {0}, old value: {1}, new value: {2}", name, attribute.Value, value);
                attribute.Value = value;
            }
            if (!flag && xmlAttribute != null)
            {
                XmlAttribute xmlAttribute1 = this.doc.CreateAttribute(name);
                xmlAttribute1.Value = value;
                attributes.InsertAfter(xmlAttribute1, xmlAttribute);
                Logger.Log.InfoFormat("ConfigurationAttributeSetup .... SetAttribute >> NEW name: {0}, value: {1}", name, value);
            }
        }

        public void CloseSetup()
        {
            this.doc.Save(this.file);
        }
    }
}
