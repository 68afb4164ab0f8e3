using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ESIR_API
{
    /// <summary>
    /// Kommercijalni objekat koji predstavlja model poreza
    /// a koji se nalazi u objektu koji se serializuje
    /// </summary>
    [XmlRoot("taxes")]
    public class Taxes
    {
        /// <summary>
        /// Datum od kada je validan ovaj porez
        /// </summary>
        [XmlElement("validFrom")]
        public DateTime ValidFrom { get; set; }
        /// <summary>
        /// Lista Grupa poreza
        /// </summary>
        [XmlArray("taxGroups"), XmlArrayItem("default", typeof(TaxGroup))]
        public List<TaxGroup> TaxGroups { get; set; }

        /// <summary>
        /// XmlIgnore wins over XmlAttribute, so Current is never read from or written to XML and
        /// must be set in code.
        /// </summary>
        [XmlAttribute("current"), XmlIgnore]
        public bool Current { get; set; }
    }
}
