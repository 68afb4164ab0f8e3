using System.Xml.Serialization;

namespace ESIR_API
{
    /// <summary>
    /// Komercijalni objekat koji predstavlja model poreza
    /// </summary>
    [XmlRoot("data")]
    public class Tax
    {
        /// <summary>
        /// Fiskalna oznaka poreza
        /// </summary>
        [XmlAttribute("label")]
        public string FiscalLabel { get; set; }
        /// <summary>
        /// Decimal keeps rates such as 20 or 10 exact, with no binary rounding.
        /// </summary>
        [XmlAttribute("rate")]
        public decimal Rate { get; set; }
    }
}
