using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Albeno.Pos.CardsServer
{
    /// <summary>
    /// The partner that owns a card: its id and name (UI.Forms.Partners picks the partner by card),
    /// whether it is blocked, and its tax code, which a fiscal receipt paid with the card names as
    /// the buyer (Devices.PartnerInfoOnCards).
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [DesignerCategory("code")]
    [XmlType(Namespace = Service.Namespace)]
    public partial class Owner
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Blocked { get; set; }
        public string TaxCode { get; set; }
    }
}
