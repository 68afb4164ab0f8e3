/*
 * Provides the XML plumbing for "hub" payment messages. It includes helpers for reading optional
 * child elements, XmlSerializer classes that describe each request and response shape under a hub
 * root, and deserializers. It also picks the encoding for each message kind, reads enum
 * descriptions, pads account numbers, and builds XElements from name/value pairs. Outgoing fields
 * are collected as XmlObjecter items in an XmlObjecterCollection, and StructureXmlHub turns them
 * into an object array of XElements in insertion order. Incoming XDocuments go through an XMLER
 * *FromXml method, which returns a typed collection or null. Tag and encoding strings come from
 * enum Description texts read through ToDescription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Xml.Linq;
using System.ComponentModel;
using System.Security.Cryptography;

namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Both helpers use Element, which checks only direct children and takes the first one with the
    /// given name; a plain string name has no namespace, so a namespaced child is not found.
    /// </summary>
    public static class Extension4xml
    {
        /// <summary>
        /// Element.Value joins all text inside the child, nested elements included. The default,
        /// null unless given, is returned only when the child is absent; an empty child returns an
        /// empty string, so callers can tell absent from empty.
        /// </summary>
        public static string TryGetElementValue(this XElement parentEl, string elementName, string defaultValue = null)
        {
            var element = parentEl.Element(elementName);
            if (element != null)
                return element.Value;
            return defaultValue;
        }
        /// <summary>
        /// Reports presence only, so an empty child still yields true.
        /// </summary>
        public static bool GotElement(this XElement parentEl, string elementName)
        {
            var element = parentEl.Element(elementName);
            if (element != null)
                return true;
            return false;
        }
    }
    /// <summary>
    /// This class demonstrates how to 
    /// generate an XML document 
    /// using XmlTextWriter.
    /// </summary>
    public class XMLER
    {
        /// <summary>
        /// Writes one fixed sample message to a file in UTF-8, indented by two spaces: a hub root
        /// with one provjera element holding sixteen fields. WriteStartDocument(true) marks the
        /// declaration standalone. Returns true once the writer is closed and false on any
        /// exception, such as a missing directory.
        /// </summary>
        public static bool EXAMPLE_1()
        {
            try
            {
                // Create an XML file
                // Pass the filename to XmlTextWriter along 
                // with the encoding
                XmlTextWriter textWriter =
                		new XmlTextWriter("C:\\bookz\\product.xml",
            			System.Text.Encoding.UTF8);

                // Write the XML delcaration
                textWriter.WriteStartDocument(true);

                // Set the formatting property of XmlTextWriter.
                // Formatting.Indented specifies that child elements 
                // are to be indented. The IndentChar and Indentation 
                // properties specify the character 
                // and number of characters to use when indenting.
                // This setting makes the output more readable.
                textWriter.Formatting = Formatting.Indented;
                textWriter.Indentation = 2;

                // Write the root element, hub
                textWriter.WriteStartElement("hub");

                // Write provjera element
                textWriter.WriteStartElement("provjera");


                // Use the helper function createNode to write 
                // elements. The function compacts the three lines
                // of code required to write an element. 
                // in each case.

                // Write the vrsta_transakcije element.
                createNode("vrsta_transakcije", "P3", textWriter);
                // Write the ZID element.
                createNode("ZID", "MERSZG0108GGMMDD012345", textWriter);
                // Write the redni_broj element.
                createNode("redni_broj", "01", textWriter);
                // Write the iznos element.
                createNode("iznos", "000000000099999", textWriter);
                // Write the sifra_valute element.
                createNode("sifra_valute", "191", textWriter);
                // Write the naziv_uplatitelja element.
                createNode("naziv_uplatitelja", "Test Uplatitelj", textWriter);
                // Write the adresa_uplatitelja element.
                createNode("adresa_uplatitelja", "Ulica 11", textWriter);
                // Write the adresa_uplatitelja_2 element.
                createNode("adresa_uplatitelja_2", "10000 ZAGREB", textWriter);
                // Write the naziv_primatelja element.
                createNode("naziv_primatelja", "Test Primatelj", textWriter);
                // Write the adresa_primatelja element.
                createNode("adresa_primatelja", "Kratka 11", textWriter);
                // Write the adresa_primatelja_2 element.
                createNode("adresa_primatelja_2", "42000 VARAŽDIN", textWriter);
                // Write the racun_odobrenja element.
                createNode("racun_odobrenja", "2390001-1500001439", textWriter);
                // Write the model_odobrenja element.
                createNode("model_odobrenja", "HR01", textWriter);
                // Write the pnb_odobrenja element.
                createNode("pnb_odobrenja", "5007172521-028-9", textWriter);
                // Write the sifra_namjene element.
                createNode("sifra_namjene", "SALA", textWriter);
                // Write the opis_placanja element.
                createNode("opis_placanja", "Račun 02/2012", textWriter);


                // Write the close tag for the root element.
                textWriter.WriteEndElement();
                // The preceding WriteEndElement closes provjera, and this one closes the hub root.
                textWriter.WriteEndElement();

                // Write the XML to file and close the writer.
                textWriter.WriteEndDocument();
                textWriter.Close();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Create a node with the given name and value.
        /// </summary>
        private static void createNode(String pElementName,
            String pData, XmlTextWriter writer)
        {
            // WriteString escapes characters such as < and &, so field data cannot break the
            // surrounding markup.
            writer.WriteStartElement(pElementName);
            writer.WriteString(pData);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Among the listed types only IzvrsenjeSesije is sent as UTF-8. The check, both reversal types
        /// and echo use windows-1250, and any other type falls back to UTF-8. The result is the
        /// Description text, for example "windows-1250".
        /// </summary>
        internal static string XmlEncoding(UtilityBillPayment.XDocumentType documentType)
        {
            if (documentType == UtilityBillPayment.XDocumentType.ProveraNaloga)
                return StructureXmlHub.XmlEncoding.windows1250.ToDescription();
            if (documentType == UtilityBillPayment.XDocumentType.IzvrsenjeSesije)
                return StructureXmlHub.XmlEncoding.utf8.ToDescription();
            if (documentType == UtilityBillPayment.XDocumentType.StornoSesije)
                return StructureXmlHub.XmlEncoding.windows1250.ToDescription();
            if (documentType == UtilityBillPayment.XDocumentType.StornoNalogaSesije)
                return StructureXmlHub.XmlEncoding.windows1250.ToDescription();
            if (documentType == UtilityBillPayment.XDocumentType.EchoTest)
                return StructureXmlHub.XmlEncoding.windows1250.ToDescription();


            return StructureXmlHub.XmlEncoding.utf8.ToDescription();
        }

        /// <summary>
        /// Request body of a check message. Property names become element names as written, in the
        /// same order that EXAMPLE_1 writes them. All values are strings, so fixed widths such as
        /// the zero-padded amount are the caller's job.
        /// </summary>
        public class Provjera
        {
            public string vrsta_transakcije { get; set; }
            public string ZID { get; set; }
            public string redni_broj { get; set; }
            public string iznos { get; set; }
            public string sifra_valute { get; set; }
            public string naziv_uplatitelja { get; set; }
            public string adresa_uplatitelja { get; set; }
            public string adresa_uplatitelja_2 { get; set; }
            public string naziv_primatelja { get; set; }
            public string adresa_primatelja { get; set; }
            public string adresa_primatelja_2 { get; set; }
            public string racun_odobrenja { get; set; }
            public string model_odobrenja { get; set; }
            public string pnb_odobrenja { get; set; }
            public string sifra_namjene { get; set; }
            public string opis_placanja { get; set; }
        }

        /// <summary>
        /// XmlRoot plus XmlElement on the array make each item a provjera element directly under
        /// hub, with no wrapper element; every other *Collection class follows this pattern with
        /// its own tag.
        /// </summary>
        [XmlRoot("hub")]
        public class ProvjeraCollection
        {
            [XmlElement("provjera")]
            public XMLER.Provjera[] ProvjeraArray { get; set; }
        }


        /// <summary>
        /// Check reply: the server returns ZID and redni_broj with response_code, opis and two fee
        /// fields, all kept as unparsed text.
        /// </summary>
        public class ProvjeraReceived
        {
            public string ZID { get; set; }
            public string redni_broj { get; set; }
            public string response_code { get; set; }
            public string opis { get; set; }
            public string naknada { get; set; }
            public string naknada_kartice { get; set; }
        }

        [XmlRoot("hub")]
        public class ProvjeraReceivedCollection
        {
            [XmlElement("provjera")]
            public XMLER.ProvjeraReceived[] ProvjeraArray { get; set; }
        }



        /// <summary>
        /// Execution request, sent under an izvrsenje tag, carrying the order count and total
        /// together with card authorisation fields.
        /// </summary>
        public class IzvrsenjeSesije
        {
            public string vrsta_transakcije { get; set; }
            public string ZID { get; set; }
            public string komada_naloga { get; set; }
            public string iznos_naloga { get; set; }
            public string nacin_placanja { get; set; }
            public string broj_odobrenja { get; set; }
            public string TID { get; set; }
            public string MID { get; set; }
            public string datum_autorizacije { get; set; }
            public string PAN { get; set; }
            public string EXP { get; set; }
            public string RRN { get; set; }
        }

        [XmlRoot("hub")]
        public class IzvrsenjeSesijeCollection
        {
            [XmlElement("izvrsenje")]
            public XMLER.IzvrsenjeSesije[] IzvrsenjeSesijeArray { get; set; }
        }


        /// <summary>
        /// Execution reply, identified by ZID alone, with the reference mark and the order count
        /// and total as the server reports them.
        /// </summary>
        public class IzvrsenjeSesijeReceived
        {
            public string ZID { get; set; }
            public string response_code { get; set; }
            public string opis { get; set; }
            public string referentna_oznaka { get; set; }
            public string komada_naloga { get; set; }
            public string iznos_naloga { get; set; }
        }

        [XmlRoot("hub")]
        public class IzvrsenjeSesijeReceivedCollection
        {
            [XmlElement("izvrsenje")]
            public XMLER.IzvrsenjeSesijeReceived[] IzvrsenjeSesijeReceivedArray { get; set; }
        }


        /// <summary>
        /// A session reversal needs only the transaction kind and ZID; the order reversal below
        /// adds redni_broj to name one order.
        /// </summary>
        public class StornoSesije
        {
            public string vrsta_transakcije { get; set; }
            public string ZID { get; set; }
        }
        [XmlRoot("hub")]
        public class StornoSesijeCollection
        {
            [XmlElement("storno_sesije")]
            public XMLER.StornoSesije[] StornoSesijeArray { get; set; }
        }



        public class StornoSesijeReceived
        {
            public string ZID { get; set; }
            public string response_code { get; set; }
            public string opis { get; set; }
        }
        [XmlRoot("hub")]
        public class StornoSesijeReceivedCollection
        {
            [XmlElement("storno_sesije")]
            public XMLER.StornoSesijeReceived[] StornoSesijeReceivedArray { get; set; }
        }


        public class StornoNalogaSesije
        {
            public string vrsta_transakcije { get; set; }
            public string ZID { get; set; }
            public string redni_broj { get; set; }
        }
        [XmlRoot("hub")]
        public class StornoNalogaSesijeCollection
        {
            [XmlElement("storno_naloga")]
            public XMLER.StornoNalogaSesije[] StornoNalogaSesijeArray { get; set; }
        }


        public class StornoNalogaSesijeReceived
        {
            public string ZID { get; set; }
            public string redni_broj { get; set; }
            public string response_code { get; set; }
            public string opis { get; set; }
        }
        [XmlRoot("hub")]
        public class StornoNalogaSesijeReceivedCollection
        {
            [XmlElement("storno_naloga")]
            public XMLER.StornoNalogaSesijeReceived[] StornoNalogaSesijeReceivedArray { get; set; }
        }


        public class EchoTest
        {
            public string vrsta_transakcije { get; set; }
            public string ZID { get; set; }
        }
        [XmlRoot("hub")]
        public class EchoTestCollection
        {
            [XmlElement("echo")]
            public XMLER.EchoTest[] EchoTestArray { get; set; }
        }


        public class EchoTestReceived
        {
            public string ZID { get; set; }
            public string response_code { get; set; }
            public string opis { get; set; }

        }
        [XmlRoot("hub")]
        public class EchoTestReceivedCollection
        {
            [XmlElement("echo")]
            public XMLER.EchoTestReceived[] EchoTestArray { get; set; }
        }

        /// <summary>
        /// Error replies use an error tag under the same hub root and carry ZID, response_code and
        /// opis.
        /// </summary>
        public class ErrorReceived
        {
            public string ZID { get; set; }
            public string response_code { get; set; }
            public string opis { get; set; }
        }
        [XmlRoot("hub")]
        public class ErrorReceivedCollection
        {
            [XmlElement("error")]
            public XMLER.ErrorReceived[] ErrorReceivedArray { get; set; }
        }


        /// <summary>
        /// Each *FromXml method builds an XmlSerializer for its collection type and reads the
        /// document through CreateReader. Any exception, such as a root other than hub, returns
        /// null. XmlSerializer skips child elements with other tags instead of failing, so a hub
        /// holding only an error element gives no provjera items rather than null.
        /// </summary>
        public static XMLER.ProvjeraReceivedCollection ProvjeraReceivedFromXml(XDocument xd)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(XMLER.ProvjeraReceivedCollection));
                return (XMLER.ProvjeraReceivedCollection)serializer.Deserialize(xd.CreateReader());
            }
            catch
            {
                return null;
            }
        }

        public static XMLER.IzvrsenjeSesijeReceivedCollection IzvrsenjeSesijeReceivedFromXml(XDocument xd)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(XMLER.IzvrsenjeSesijeReceivedCollection));
                return (XMLER.IzvrsenjeSesijeReceivedCollection)serializer.Deserialize(xd.CreateReader());
            }
            catch
            {
                return null;
            }
        }

        public static XMLER.StornoSesijeReceivedCollection StornoSesijeReceivedFromXml(XDocument xd)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(XMLER.StornoSesijeReceivedCollection));
                return (XMLER.StornoSesijeReceivedCollection)serializer.Deserialize(xd.CreateReader());
            }
            catch
            {
                return null;
            }
        }

        public static XMLER.StornoNalogaSesijeReceivedCollection StornoNalogaSesijeReceivedFromXml(XDocument xd)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(XMLER.StornoNalogaSesijeReceivedCollection));
                return (XMLER.StornoNalogaSesijeReceivedCollection)serializer.Deserialize(xd.CreateReader());
            }
            catch
            {
                return null;
            }
        }

        public static XMLER.EchoTestReceivedCollection EchoTestReceivedFromXml(XDocument xd)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(XMLER.EchoTestReceivedCollection));
                return (XMLER.EchoTestReceivedCollection)serializer.Deserialize(xd.CreateReader());
            }
            catch
            {
                return null;
            }
        }

        public static XMLER.ErrorReceivedCollection ErrorReceivedFromXml(XDocument xd)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(XMLER.ErrorReceivedCollection));
                return (XMLER.ErrorReceivedCollection)serializer.Deserialize(xd.CreateReader());
            }
            catch
            {
                return null;
            }
        }

    }

    public static class UtilXmlHub
    {
        /// <summary>
        /// Returns the DescriptionAttribute text of an enum member, or the member's name if it has
        /// none; XmlEncoding.windows1250 gives "windows-1250". The field is found by the value's
        /// name, so the value must be a single defined member.
        /// </summary>
        public static string ToDescription(this Enum value)
        {
            var attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        /// <summary>
        /// Pads the middle part of a three-part hyphenated account to 13 digits and drops the
        /// hyphens. Any other part count is returned unchanged. If the middle part is not a valid
        /// Int64 or the input is null, the catch returns the value saved before splitting.
        /// </summary>
        public static string AccountNumberToEighteenDigits(string accountReceived)
        {
            var account = accountReceived;
            try
            {
                var data = accountReceived.Split('-');
                if (data.Length == 3)
                {
                    // "123-456-78" becomes "123" + "0000000000456" + "78", eighteen digits in all.
                    // Parsing first also normalises existing zeros, so "0000456" and "456" give
                    // the same result. A middle part longer than 13 digits keeps its length, and
                    // outer parts of other lengths change the total.
                    account = data[0] + System.Convert.ToInt64(data[1]).ToString("D13") + data[2];
                }
                return account;
            }
            catch
            {
                return account;
            }
            
        }
    }

    public class StructureXmlHub
    {
        /// <summary>
        /// Turns each XmlObjecter into an XElement named by Name with Value as its text; a null
        /// Value gives an empty element, and an empty collection gives an empty array. Name must be
        /// a valid XML name, since XElement rejects others. An object array can be passed directly
        /// as content to an XElement or XDocument constructor.
        /// </summary>
        public static object[] ElementCollectionProveraPojedinacniSend(XmlObjecterCollection xmlObjecterCollection)
        {
            object[] elements = new object[0];
            foreach (XmlObjecter xmlObjecterDataConfig in xmlObjecterCollection)
            {
                ElementObjectAdd(ref elements, new XElement(xmlObjecterDataConfig.Name, xmlObjecterDataConfig.Value));
            }
            return elements;
        }

        private static XElement ElementObject(string name, string value)
        {
            return new XElement(name, value);
        }

        /// <summary>
        /// Array.Resize allocates an array one slot longer and copies the old items into it, which
        /// is why elements is passed by ref: the caller's variable must end up pointing at the new
        /// array.
        /// </summary>
        private static void ElementObjectAdd(ref object[] elements, XElement xelem)
        {
            Array.Resize(ref elements, elements.Length + 1);
            elements[elements.Length - 1] = xelem;
        }

        /// <summary>
        /// These Description texts match the XmlElement tags on the XMLER collection classes, so
        /// ToDescription on a member gives the tag for that message kind.
        /// </summary>
        public enum HeaderMessageType
        {
            [Description("provjera")]
            provjera = 1,
            [Description("izvrsenje")]
            izvrsenje = 2,
            [Description("storno_sesije")]
            stornosesije = 3,
            [Description("storno_naloga")]
            stornonaloga = 4,
            [Description("echo")]
            echo = 5,
            [Description("error")]
            error = 6
        }

        public enum HeaderRootTag
        {
            [Description("hub")]
            hub = 1
        }

        /// <summary>
        /// The descriptions are the encoding names that XMLER.XmlEncoding returns for each document
        /// type.
        /// </summary>
        public enum XmlEncoding
        {
            [Description("UTF-8")]
            utf8 = 1,
            [Description("windows-1250")]
            windows1250 = 2
        }
    }

    /// <summary>
    /// Potrebne informacije za buildanje xml-a
    /// </summary>
    public class XmlObjecter
    {
        String name;
        String valuer;


        public XmlObjecter() { }
        public XmlObjecter(string _name, String _value) { name = _name; valuer = _value; }

        public String Name { get { return this.name; } set { name = value; } }

        public String Value { get { return this.valuer; } set { valuer = value; } }
    }
    /// <summary>
    /// Add silently drops null items, and the read-only indexer returns null for any out-of-range
    /// index instead of throwing. Items are stored as object, so a foreach with an XmlObjecter
    /// variable casts each one back.
    /// </summary>
    public class XmlObjecterCollection : System.Collections.CollectionBase
    {
        public void Add(XmlObjecter item) { if (item != null) { this.List.Add(item); } }
        public XmlObjecter this[int index] { get { if (index > -1 && index < List.Count) return (XmlObjecter)List[index]; return null; } }
    }
}
