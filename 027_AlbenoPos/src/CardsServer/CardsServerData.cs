using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Albeno.Pos.CardsServer
{
    // The data the cards server's SOAP service exchanges (see Service), in the form System.Xml
    // generates, with the members the till reads and writes.

    /// <summary>
    /// Who asks: the company, the shop (sector), the till (point), the language and the year.
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [DesignerCategory("code")]
    [XmlType(Namespace = Service.Namespace)]
    public partial class Caller
    {
        public int Unit { get; set; }
        public int Sector { get; set; }
        public int Point { get; set; }
        public int Lang { get; set; }
        public int Year { get; set; }
    }

    /// <summary>
    /// A card as the server knows it: its id (Ptr), its tracks, its holder, the loyalty discounts it
    /// carries, or the error that stood in the way.
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [DesignerCategory("code")]
    [XmlType(Namespace = Service.Namespace)]
    public partial class Card
    {
        public int Ptr { get; set; }
        public Guid Track { get; set; }
        public string AlterTrack { get; set; }
        public User User { get; set; }
        public LoyaltyCardDiscount[] LoyaltyCardDiscounts { get; set; }
        public Error Error { get; set; }
        public Owner Owner { get; set; }
        public DateTime Expired { get; set; }
        public bool IsPaymentCard { get; set; }
        public int CreditTypeId { get; set; }
        public decimal Amount { get; set; }
        public decimal AvailableAmount { get; set; }
        public decimal AvailablePersonalAmount { get; set; }
        public decimal Turnover { get; set; }
        public decimal DailyTurnover { get; set; }
        public decimal DailyLimit { get; set; }
        public decimal TransactionLimit { get; set; }
        public PoolOff[] PoolOffs { get; set; }
        // What the till's card payment (Master) reads besides: the sector lock, the discount kind
        // (1 a discount on the bill), which total counts toward the turnover, the periodic limit,
        // and whether another payment may top the card up.
        public bool SectorLock { get; set; }
        public int DiscountType { get; set; }
        public Poolers Pooler { get; set; }
        public decimal TurnoverLimit { get; set; }
        public bool AllowedAdditionalPayments { get; set; }
        // What GetRestrictedItems returns: the ids of the items (of those asked about) that the
        // card's group may not buy.
        public int[] RestrictedItems { get; set; }
    }

    /// <summary>
    /// The card's owner, the partner the card is issued for: its id, name and tax code, and
    /// whether it is blocked.
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [DesignerCategory("code")]
    [XmlType(Namespace = Service.Namespace)]
    public partial class Owner
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string TaxCode { get; set; }
        public bool Blocked { get; set; }
    }

    /// <summary>
    /// A turnover level of the card and the discount percent (Off) the card gives once its
    /// turnover reaches it.
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [DesignerCategory("code")]
    [XmlType(Namespace = Service.Namespace)]
    public partial class PoolOff
    {
        public decimal Pool { get; set; }
        public decimal Off { get; set; }
    }

    /// <summary>
    /// The card's holder: the purchase that activates the card (Fk_St_201, Fk_Id), and the
    /// greetings the till shows when the card is read (birthday, patron saint's day, a message).
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [DesignerCategory("code")]
    [XmlType(Namespace = Service.Namespace)]
    public partial class User
    {
        public int Ptr { get; set; }
        public string Name { get; set; }
        public int Fk_St_201 { get; set; }
        public int Fk_Id { get; set; }
        public bool IsBirthday { get; set; }
        public bool IsSlava { get; set; }
        public string DisplayedMessage { get; set; }
    }

    /// <summary>
    /// A loyalty discount the card gives: its kind and the discount's id.
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [DesignerCategory("code")]
    [XmlType(Namespace = Service.Namespace)]
    public partial class LoyaltyCardDiscount
    {
        public int DiscountType { get; set; }
        public int PtrDiscount { get; set; }
    }

    /// <summary>
    /// An amount held on a card for one transaction until it is confirmed or cancelled; it lapses
    /// after ValidMinutes.
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [DesignerCategory("code")]
    [XmlType(Namespace = Service.Namespace)]
    public partial class Reservation
    {
        public int Ptr { get; set; }
        public int CardId { get; set; }
        public Guid TransactionId { get; set; }
        public int ValidMinutes { get; set; }
        public decimal Amount { get; set; }
        public decimal PersonalAmount { get; set; }
        public decimal Turnover { get; set; }
        public Error Error { get; set; }
    }

    /// <summary>
    /// The server's error: its number, its text and, for a procedure run, the SQL state.
    /// </summary>
    [Serializable]
    [GeneratedCode("System.Xml", "4.8.9037.0")]
    [DesignerCategory("code")]
    [XmlType(Namespace = Service.Namespace)]
    public partial class Error
    {
        public int Id { get; set; }
        public string Message { get; set; }
        public string InnerMessage { get; set; }
        public ErrorState ErrorState { get; set; }
    }
}
