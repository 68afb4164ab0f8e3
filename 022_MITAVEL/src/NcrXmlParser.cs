/*
 * Reads fields from one XML message held as a string. Each query parses the whole string again, so
 * SetXML takes effect on the next call. The expected shape is a message root element with a name
 * attribute and a fields element containing field elements, each identified by a name attribute.
 * Name and value comparisons are case-insensitive.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Threading;
namespace MITAVEL
{
	/// <summary>
	/// Summary description for NcrXmlParser.
	/// </summary>
	public class NcrXmlParser
	{
        string m_xml;
        bool m_bDebug;

        public NcrXmlParser(string data)
        {
            m_xml = data;
        }

        public void SetXML(string xml)
        {
            m_xml = xml;
        }

        public string GetXML()
        {
            return m_xml;
        }

        public void sleep(int delay)
        {
            // This blocks the calling thread for the given number of milliseconds.
            Thread.Sleep(delay);
        }

        public string MessageName()
        {
            string msgName = string.Empty;
            try
            {
                XPathNavigator nav;
                XPathDocument docNav = null;
                XPathNodeIterator NodeIter = null;

                string strExpression;


                string xmlDocument = m_xml;
                StringReader stream = new StringReader(xmlDocument);

                XmlReader reader = XmlReader.Create(stream);
                // Load XML strings.
                docNav = new XPathDocument(reader);
                // Create a navigator to query with XPath.
                nav = docNav.CreateNavigator();
                strExpression = "count(/message)";
                strExpression = "/message";
                // This selects message elements at the root. If several match, the name of the
                // last one wins. If the root is not a message element, the result stays empty.
                NodeIter = nav.Select(strExpression);

                while (NodeIter.MoveNext())
                {
                    msgName = NodeIter.Current.GetAttribute("name", "");
                }
            }
            catch
            {
                // Malformed or null XML yields an empty name instead of an exception.
                msgName = string.Empty;
            }
            return (msgName);
        }

        public bool isMessage(string msMsg)
        {
            string sName = MessageName();
            // A parse failure produces an empty name, so it matches only an empty msMsg. A null
            // msMsg throws.
            if (sName.ToLower().Equals(msMsg.ToLower()))
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }

        public bool FieldEqual(string field_name, string value)
        {
            string data;


            // A missing field is replaced by a marker value, so a missing field fails the
            // comparison unless the marker itself is the expected value.
            data = GetFieldData(field_name, "~ERROR~");
            if (data.ToLower().Equals(value.ToLower()))
            {
                return true;
            }
            return false;
        }

        public string GetFieldData(string field_name, string default_value)
        {
            XPathNavigator nav;
            XPathDocument docNav = null;
            XPathNodeIterator NodeIter = null;

            string strExpression;
            int count;


            string xmlDocument = m_xml;
            string value = default_value;

            StringReader stream = new StringReader(xmlDocument);

            // There is no exception handling here, unlike MessageName. Malformed XML throws from
            // the XPathDocument constructor, and a null string throws from the StringReader.
            XmlReader reader = XmlReader.Create(stream);
            // Load XML strings.
            docNav = new XPathDocument(reader);
            // Create a navigator to query with XPath.
            nav = docNav.CreateNavigator();
            strExpression = "/message/fields/field";

            NodeIter = nav.Select(strExpression);

            count = 0;
            while (NodeIter.MoveNext())
            {
                count = count + 1;
                string fieldname;
                fieldname = NodeIter.Current.GetAttribute("name", "");
                // The first field whose name matches case-insensitively wins. Its Value is the
                // concatenated text of the element. If nothing matches, default_value is returned.
                if (fieldname.ToLower().Equals(field_name.ToLower()))
                {
                    value = NodeIter.Current.Value;
                    return value;
                }
            }

            return value;
        }
    }
}
