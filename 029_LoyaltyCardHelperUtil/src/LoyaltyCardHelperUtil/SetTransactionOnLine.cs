/*
 * Serializable data contracts for a card transaction. SetTransactionOnLine carries payment
 * entries, coupon amounts and item lines with price and quantity as typed lists, together with
 * Bodovi, Card, Fk_Kartica, Fk_OrgJed, BrojKase, Fk_Kasir and the receipt identifiers.
 * SetTransactionOnLineRetry carries the same data but holds each list as one string and takes four
 * Transakcija totals in its constructor. The item types match the fields that the GetString
 * extensions flatten.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LoyaltyCardHelperUtil
{
    [DataContract]
    public class SetTransactionOnLine
    {
        /// <summary>
        /// The three lists are stored by reference without copying, so later changes to the
        /// caller's lists show here. None of the six Transakcija totals is a parameter, so they
        /// stay 0 until set through their properties.
        /// </summary>
        public SetTransactionOnLine(IList<TipoviPlacanjaOnLine> tipoviPlacanjaOnLine, IList<UstedaPoKuponima> ustedaPoKuponima, IList<StavkeRacuna> stavkeRacuna, decimal bodovi, string card, int fk_Kartica, int fk_OrgJed, int brojKase, int fk_Kasir, System.DateTime datumRacuna, string brojRacuna, System.Guid id_Racuna)
        {
            this.TipoviPlacanjaOnLine = tipoviPlacanjaOnLine;
            this.UstedaPoKuponima = ustedaPoKuponima;
            this.StavkeRacuna = stavkeRacuna;
            Bodovi = bodovi;
            Card = card;
            Fk_Kartica = fk_Kartica;
            Fk_OrgJed = fk_OrgJed;
            BrojKase = brojKase;
            Fk_Kasir = fk_Kasir;
            DatumRacuna = datumRacuna;
            BrojRacuna = brojRacuna;
            ID_Racuna = id_Racuna;
        }
        [DataMember]
        public IList<TipoviPlacanjaOnLine> TipoviPlacanjaOnLine { get; set; }
        [DataMember]
        public IList<UstedaPoKuponima> UstedaPoKuponima { get; set; }
        [DataMember]
        public IList<StavkeRacuna> StavkeRacuna { get; set; }

        [DataMember]
        public decimal Bodovi { get; set; }

        [DataMember]
        public string Card { get; set; }

        [DataMember]
        public int Fk_OrgJed { get; set; }

        [DataMember]
        public int BrojKase { get; set; }

        [DataMember]
        public System.DateTime DatumRacuna { get; set; }

        [DataMember]
        public string BrojRacuna { get; set; }

        /// <summary>
        /// ID_Racuna is a Guid, separate from the string BrojRacuna and the long
        /// TransakcijaBrojRacuna. Nothing here links the three.
        /// </summary>
        [DataMember]
        public System.Guid ID_Racuna { get; set; }

        [DataMember]
        public int Fk_Kartica { get; set; }

        [DataMember]
        public int Fk_Kasir { get; set; }

        [DataMember]
        public decimal TransakcijaIznos { get; set; }

        [DataMember]
        public decimal TransakcijaIznosUkupan { get; set; }

        [DataMember]
        public long TransakcijaBrojRacuna { get; set; }

        [DataMember]
        public decimal TransakcijaIznosBezPopusta { get; set; }

        [DataMember]
        public decimal TransakcijaIznosPreKartice { get; set; }

        [DataMember]
        public decimal TransakcijaIznosPosleKartice { get; set; }
    }

    /// <summary>
    /// One payment entry. Extensions.GetString writes it as Amount, CurrencyCode, PaymentId,
    /// VoucherCode, which is not this declaration order.
    /// </summary>
    [DataContract]
    public class TipoviPlacanjaOnLine
    {
        [DataMember]
        public decimal Amount
        {
            get;
            set;
        }
        [DataMember]
        public int PaymentId
        {
            get;
            set;
        }
        [DataMember]
        public string VoucherCode
        {
            get;
            set;
        }
        [DataMember]
        public string CurrencyCode
        {
            get;
            set;
        }
    }

    /// <summary>
    /// CouponCodes has no initializer, so it is null unless assigned.
    /// </summary>
    [DataContract]
    public class UstedaPoKuponima
    {
        [DataMember]
        public BarKodPopusti BarKodPopusti
        {
            get;
            set;
        }
        [DataMember]
        public decimal Amount
        {
            get;
            set;
        }
        [DataMember]
        public string CurrencyCode
        {
            get;
            set;
        }
        [DataMember]
        public IList<string> CouponCodes
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Only the first four members have explicit values. BarcodeDiscount and DiscountCode continue
    /// from 30, so they are 31 and 32.
    /// </summary>
    [DataContract]
    public enum BarKodPopusti
    {
        [EnumMember]
        SaveByRest = 0,
        [EnumMember]
        BarcodeBill = 21,
        [EnumMember]
        BarcodeTradeItem = 22,
        [EnumMember]
        BarcodeTradeItemChoice = 30,
        [EnumMember]
        BarcodeDiscount,
        [EnumMember]
        DiscountCode
    }

    /// <summary>
    /// Extensions.GetString writes a line as Bodovi, FlagZaPopustSaKase, IdArtikal, Price,
    /// Quantity, joined with "~^".
    /// </summary>
    [DataContract]
    public class StavkeRacuna
    {
        [DataMember]
        public int IdArtikal
        {
            get;
            set;
        }
        [DataMember]
        public decimal Price
        {
            get;
            set;
        }
        [DataMember]
        public decimal Quantity
        {
            get;
            set;
        }
        [DataMember]
        public decimal Bodovi
        {
            get;
            set;
        }
        [DataMember]
        public bool FlagZaPopustSaKase
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Holds the three lists as single strings, a form the GetString extensions produce from those
    /// list types. It has no TransakcijaIznos or TransakcijaIznosPosleKartice.
    /// </summary>
    [DataContract]
    public class SetTransactionOnLineRetry
    {
        /// <summary>
        /// The parameter order differs from the property order: fk_Kartica comes right after card,
        /// and the four totals come last.
        /// </summary>
        public SetTransactionOnLineRetry(string tipoviPlacanjaOnLine, string ustedaPoKuponima, string stavkeRacuna, decimal bodovi, string card, int fk_Kartica, int fk_OrgJed, int brojKase, int fk_Kasir, System.DateTime datumRacuna, string brojRacuna, System.Guid id_Racuna, decimal transakcijaIznosUkupan, long transakcijaBrojRacuna, decimal transakcijaIznosBezPopusta, decimal transakcijaIznosPreKartice)
        {
            this.TipoviPlacanjaOnLine = tipoviPlacanjaOnLine;
            this.UstedaPoKuponima = ustedaPoKuponima;
            this.StavkeRacuna = stavkeRacuna;
            Bodovi = bodovi;
            Card = card;
            Fk_Kartica = fk_Kartica;
            Fk_OrgJed = fk_OrgJed;
            BrojKase = brojKase;
            Fk_Kasir = fk_Kasir;
            DatumRacuna = datumRacuna;
            BrojRacuna = brojRacuna;
            ID_Racuna = id_Racuna;
            TransakcijaIznosUkupan = transakcijaIznosUkupan;
            TransakcijaBrojRacuna = transakcijaBrojRacuna;
            TransakcijaIznosBezPopusta = transakcijaIznosBezPopusta;
            TransakcijaIznosPreKartice = transakcijaIznosPreKartice;
        }
        /// <summary>
        /// These list fields are plain strings; nothing here parses or checks their format.
        /// </summary>
        [DataMember]
        public string TipoviPlacanjaOnLine { get; set; }

        [DataMember]
        public string UstedaPoKuponima { get; set; }

        [DataMember]
        public string StavkeRacuna { get; set; }

        [DataMember]
        public decimal Bodovi { get; set; }

        [DataMember]
        public string Card { get; set; }

        [DataMember]
        public int Fk_OrgJed { get; set; }

        [DataMember]
        public int BrojKase { get; set; }

        [DataMember]
        public System.DateTime DatumRacuna { get; set; }

        [DataMember]
        public string BrojRacuna { get; set; }

        [DataMember]
        public System.Guid ID_Racuna { get; set; }

        [DataMember]
        public int Fk_Kartica { get; set; }

        [DataMember]
        public int Fk_Kasir { get; set; }

        [DataMember]
        public decimal TransakcijaIznosUkupan { get; set; }

        [DataMember]
        public long TransakcijaBrojRacuna { get; set; }

        [DataMember]
        public decimal TransakcijaIznosBezPopusta { get; set; }

        [DataMember]
        public decimal TransakcijaIznosPreKartice { get; set; }
    }
}
