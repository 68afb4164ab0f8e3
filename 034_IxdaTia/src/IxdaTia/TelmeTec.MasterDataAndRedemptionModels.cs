using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Net;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace IxdaTia
{
    /// <summary>
    /// Klasa koja omogucava komunikaciju sa webm servisom
    /// </summary>
    public partial class TelmeTec
    {
        /// <summary>
        /// Verzija sucelja
        /// </summary>
        public enum VerzijeSucelja
        {
            /// <summary>
            /// Explicit values keep each interface version comparable as a number, for example
            /// Verzija140 &gt; Verzija100, so new versions should keep increasing values.
            /// </summary>
            Verzija100 = 100,
            /// <summary>
            /// Sits between Verzija100 and Verzija200, so numeric ordering of versions holds.
            /// </summary>
            Verzija140 = 140,
            /// <summary>
            /// Highest version defined here; comparisons like version &gt;= Verzija200 rely on
            /// later versions getting larger values.
            /// </summary>
            Verzija200 = 200,

        }

        #region Add Payment methods
        /// <summary>
        /// Osnovna klasa za metode pozivane u okviru klase PAYMENT
        /// </summary>
        public partial class PAYMENT_BASIC_DATA_INPUT
        {
            /// <summary>
            /// Otp sifra
            /// </summary>
            public OTP_INPUT otp { get; set; }
        }

        /// <summary>
        /// PAYMENT item
        /// </summary>
        [Serializable]
        public class PAYMENT_ITEM_INPUT
        {
            /// <summary>
            /// Identifikator racuna
            /// </summary>
            public int paymentAccountId { get; set; }
            /// <summary>
            ///Iznos naplate
            /// </summary>
            public decimal amount { get; set; }
        }

        /// <summary>
        /// Zahtjev za setiranjem payment metoda
        /// </summary>
        [Serializable]
        public class RequestSetPaymentMethod
        {
            /// <summary>
            /// Several payment methods are sent in one request; each item's code is the key that
            /// identifies the method between the two systems.
            /// </summary>
            public List<PAYMENT_METHOD_INPUT> paymentMethods { get; set; }
        }

        /// <summary>
        /// Zahtjev za setiranjem payment metoda
        /// </summary>
        [Serializable]
        public class ResponseSetPaymentMethod : BaseClass
        {

        }

        /// <summary>
        /// Konkretan payment
        /// </summary>
        [Serializable]
        public class PAYMENT_METHOD_INPUT
        {
            /// <summary>
            ///Sifra payment metode - jedinstveni identifikator za komunikaciju između sustava
            ///Alfanumerički identifikator
            ///[1-30]
            ///OBAVEZNO
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Naziv metode naplate - karakterički opis metode naplate
            /// [1-50]
            /// OBAVEZNO
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Detaljni opis metode naplate
            /// [0-200]
            /// </summary>
            public string description { get; set; }
            /// <summary>
            /// Bank code defines bank:
            /// SA SBERBANKOM 
            /// 03076 – koristi se za Visa preplatne kartice koje su izdane od Sberbanke
            /// 04591 – koristi se za Maestro preplatne kartice koje su izdane od Sberbanke
            /// 07588- koristi se za MasterCard kartice koje su izdane od Sberbanke
            /// 03075- koristi se za Visa Electron preplatne kartice koje su izdane od Sberbanke
            /// 03098 - koristi se za Visa Electron kartice koje su izdane od Raiffeisenbank
            /// 03087 - koristi se za Visa preplatne kartice koje su izdane od Raiffeisenbank
            /// 05965 - koristi se za Maestro preplatne kartice koje su izdane od Raiffeisenbank
            /// 05920 – koristi se za MasterCard preplatne kartice koje su izdane od Raiffeisenbank
            /// </summary>
            public string bankCode { get; set; }
            /// <summary>
            /// Bank naziv defines bank:
            /// SA SBERBANKOM 
            /// SBERBANK d.d. – koristi se za Visa preplatne kartice koje su izdane od Sberbanke
            /// SBERBANK d.d. – koristi se za Maestro preplatne kartice koje su izdane od Sberbanke
            /// SBERBANK d.d.- koristi se za MasterCard kartice koje su izdane od Sberbanke
            /// SBERBANK d.d.- koristi se za Visa Electron preplatne kartice koje su izdane od Sberbanke
            /// RZB d.d. - koristi se za Visa Electron kartice koje su izdane od Raiffeisenbank
            /// RZB d.d. - koristi se za Visa preplatne kartice koje su izdane od Raiffeisenbank
            /// RZB d.d. - koristi se za Maestro preplatne kartice koje su izdane od Raiffeisenbank
            /// RZB d.d. – koristi se za MasterCard preplatne kartice koje su izdane od Raiffeisenbank
            /// </summary>
            public string bankName { get; set; }
            /// <summary>
            /// Bank opis defines bank:
            /// SA SBERBANKOM 
            /// SBERBANK d.d. – koristi se za Visa preplatne kartice koje su izdane od Sberbanke
            /// SBERBANK d.d. – koristi se za Maestro preplatne kartice koje su izdane od Sberbanke
            /// SBERBANK d.d.- koristi se za MasterCard kartice koje su izdane od Sberbanke
            /// SBERBANK d.d.- koristi se za Visa Electron preplatne kartice koje su izdane od Sberbanke
            /// RZB d.d. - koristi se za Visa Electron kartice koje su izdane od Raiffeisenbank
            /// RZB d.d. - koristi se za Visa preplatne kartice koje su izdane od Raiffeisenbank
            /// RZB d.d. - koristi se za Maestro preplatne kartice koje su izdane od Raiffeisenbank
            /// RZB d.d. – koristi se za MasterCard preplatne kartice koje su izdane od Raiffeisenbank
            /// </summary>
            public string bankDescription { get; set; }
        }
        #endregion
        #region Add Products
        /// <summary>
        /// Body of the product upload call; the response carries only the common BaseClass fields.
        /// </summary>
        [Serializable]
        public class RequestSetProduct
        {
            /// <summary>
            /// Each product's code identifies it between systems, so duplicate codes in one list
            /// describe the same product.
            /// </summary>
            public List<PRODUCT_INPUT> products { get; set; }
        }

        /// <summary>
        /// Declares no fields of its own; success and error details come from BaseClass.
        /// </summary>
        [Serializable]

        public class ResponseSetProduct : BaseClass
        {

        }

        /// <summary>
        /// Konkretan proizvod
        /// </summary>
        [Serializable]
        public class PRODUCT_INPUT
        {
            /// <summary>
            /// Šifra artikla
            /// Alfanumerički identifikator koji je u postavljenim pravilima u okviru vašeg sustava jedinstven kod artikla.Jedinstveni identifikator za komunikaciju između sustava.
            /// [1-40]
            /// OBAVEZNO
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Naziv artikla
            /// Karakterički opis artikla
            /// [1-50]
            /// OBAVEZNO
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Detaljni opis artikla
            /// [0-200]
            /// NIJE OBAVEZNO
            /// </summary>
            public string description { get; set; }
        }
        #endregion

        #region Add Locations
        /// <summary>
        /// Body of the location upload call; each location carries its address, terminals, format,
        /// region, group and working hours nested inside it.
        /// </summary>
        [Serializable]
        public class RequestSetLocation
        {
            /// <summary>
            /// Locations are matched between systems by code, so it must be unique within the list.
            /// </summary>
            public List<LOCATION_INPUT> locations { get; set; }
        }

        /// <summary>
        /// Declares no fields of its own; success and error details come from BaseClass.
        /// </summary>
        [Serializable]

        public class ResponseSetLocation : BaseClass
        {

        }

        /// <summary>
        /// Metoda za prijenos lokacija odabire se iz liste metoda koje su podržane u okviru metoda pod "Location management"
        /// </summary>
        [Serializable]
        public class LOCATION_INPUT
        {
            /// <summary>
            /// Šifra lokacije - jedinstveni identifikator za komunikaciju između sustava
            /// Alfanumerički identifikator
            /// [1-20]
            /// OBAVEZNO
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Naziv lokacije - karakterički opis lokacije
            /// [1-50]
            /// OBAVEZNO
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Detaljni opis lokacije
            /// [0-200]
            /// NIJE OBAVEZNO
            /// </summary>
            public string description { get; set; }
            /// <summary>
            /// Status lokacije
            /// OBAVEZNO
            /// </summary>
            public STATUS status { get; set; }
            /// <summary>
            /// Adresa lokacije
            /// OBAVEZNO
            /// </summary>
            public ADDRESS address { get; set; }
            /// <summary>
            /// Podaci o blagajnama
            /// OBAVEZNO
            /// </summary>
            public LOCATION_TERMINAL[] terminals { get; set; }
            /// <summary>
            /// Oznaka koncepta po kojem je lokacija
            /// Ukoliko nisu unesene informacije ovog čvora tada će lokacija biti označena kao lokacija iz koja ne pripada nijednom konceptu.
            /// OBAVEZNO
            /// </summary>
            public LOCATION_FORMAT format { get; set; }
            /// <summary>
            /// Informacija o regiji lokacije
            /// OBAVEZNO
            /// </summary>
            public LOCATION_REGION region { get; set; }
            /// <summary>
            /// Informacije o grupi lokacije
            /// OBAVEZNO
            /// </summary>
            public LOCATION_GROUP group { get; set; }
            /// <summary>
            /// Informacije o radnom vremenu lokacije
            /// OBAVEZNO
            /// </summary>
            public LOCATION_WORKING_HOURS[] workingHours { get; set; }
            /// <summary>
            /// Poruka do korisnika
            /// NIJE OBAVEZNO
            /// [0-200]
            /// </summary>
            public string message { get; set; }

        }
        /// <summary>
        /// Adresa lokacije
        /// </summary>
        [Serializable]
        public class ADDRESS
        {
            /// <summary>
            /// Šifra države
            /// OBAVEZNO
            /// </summary>
            public string countryCode { get; set; }
            /// <summary>
            /// Ulica
            /// OBAVEZNO
            /// </summary>
            public string street { get; set; }
            /// <summary>
            /// kućni broj
            /// OBAVEZNO
            /// </summary>
            public string houseNumber { get; set; }
            /// <summary>
            /// Poduzetnički (poslovni) broj
            /// OBAVEZNO
            /// </summary>
            public string subNumber { get; set; }
            /// <summary>
            /// Mjesto
            /// OBAVEZNO
            /// </summary>
            public string cityName { get; set; }
            /// <summary>
            /// Općina
            /// OBAVEZNO
            /// </summary>
            public string municipalityName { get; set; }
            /// <summary>
            /// Poštanski broj
            /// OBAVEZNO
            /// </summary>
            public string zipCode { get; set; }
            /// <summary>
            /// Detaljni opis
            /// OBAVEZNO
            /// </summary>
            public string Description { get; set; }
            /// <summary>
            /// Širina
            /// NIJE OBAVEZNO
            /// </summary>
            public long coordinateX { get; set; }
            /// <summary>
            /// Dužina
            /// NIJE OBAVEZNO
            /// </summary>
            public long coordinateY { get; set; }
        }

        /// <summary>
        /// A cash register at a location; its code is what point-of-sale calls send as
        /// terminalCode.
        /// </summary>
        [Serializable]
        public class LOCATION_TERMINAL
        {
            /// <summary>
            /// Šifra blagajne
            /// OBAVEZNO
            /// [1 - 20]
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Naziv blagajne
            /// OBAVEZNO
            /// [1-50]
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Detaljni opis blagajne .
            /// NIJE OBAVEZNO
            /// [0 - 200]
            /// </summary>
            public string description { get; set; }
        }

        /// <summary>
        /// The concept or store format a location belongs to; per the location comment, omitting it
        /// leaves the location without any concept.
        /// </summary>
        [Serializable]
        public class LOCATION_FORMAT
        {
            /// <summary>
            /// Šifra konceptualne strukture - jedinstveni identifikator za komunikaciju između sustava.
            /// Alfanumerički identifikator
            /// [1-20]
            /// OBAVEZNO
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Naziv konceptualne strukture - karakterički opis
            /// [1-50]
            /// OBAVEZNO
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Detaljni opis konceptualne strukture
            /// NIJE OBAVEZNO
            /// [0-200]
            /// </summary>
            public string description { get; set; }
            /// <summary>
            /// URL od slike konceptualne strukture
            /// NIJE OBAVEZNO
            /// </summary>
            public string image { get; set; }
        }

        /// <summary>
        /// The region a location belongs to, matched between systems by its code.
        /// </summary>
        [Serializable]
        public class LOCATION_REGION
        {
            /// <summary>
            /// Šifra regije - jedinstveni identifikator za komunikaciju između sustava
            /// Alfanumerički identifikator
            /// [1-20]
            /// OBAVEZNO
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Naziv regije - karakterički opis
            ///[1-50]
            /// OBAVEZNO
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Detaljni opis regije
            /// NIJE OBAVEZNO
            /// [0 -200]
            /// </summary>
            public string description { get; set; }
        }

        /// <summary>
        /// The group a location belongs to, which in turn references its group category.
        /// </summary>
        [Serializable]
        public class LOCATION_GROUP
        {
            /// <summary>
            /// Šifra grupe
            /// [1-20]
            /// OBAVEZNO
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Naziv grupe
            /// [1-50]
            /// OBAVEZNO
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Detaljni opis grupe
            /// NIJE OBAVEZNO
            /// /// [0-200]
            /// </summary>
            public string description { get; set; }
            /// <summary>
            /// Informacije o kategoriji grupe
            /// OBAVEZNO
            /// </summary>
            public LOCATION_GROUP_CATEGORY groupCategory { get; set; }
        }
        /// <summary>
        /// The category of a location group, nested inside LOCATION_GROUP.
        /// </summary>
        [Serializable]
        public class LOCATION_GROUP_CATEGORY
        {
            /// <summary>
            /// Šifra kategorije grupe
            /// OBAVEZNO
            /// [1-20]
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Naziv kategorije grupe
            /// OBAVEZNO
            /// [1-50]
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Detaljni opis kategorije grupe
            /// NIJE OBAVEZNO
            /// /// [0-200]
            /// </summary>
            public string description { get; set; }
        }

        /// <summary>
        /// The day is sent as a three-letter lowercase code from mon to sun. A day with several
        /// opening periods lists them in workingPeriods or repeats the day.
        /// </summary>
        [Serializable]
        public class LOCATION_WORKING_HOURS
        {
            /// <summary>
            /// Dani u tjednu
            /// OBAVEZNO
            /// mon – ponedjeljak
            /// tue – utorak
            /// wed – srijeda
            /// thu – četvrtak
            /// fri – petak
            /// sat – subota
            /// sun – nedjelja
            /// </summary>
            public string day { get; set; }
            /// <summary>
            /// Objekt koji se sastoji od čvorova vremena početka i vremena završetka radnog na aktuelnom danu. U slučaju više vremenskih perioda potrebno je koristiti više poziva za isti dan.
            /// OBAVEZNO
            /// </summary>
            public LOCATION_WORKING_PERIOD[] workingPeriods { get; set; }

        }
        /// <summary>
        /// Only the time of day is meaningful here; the converter writes hh:mm:ss, so the date part
        /// of start and end is ignored on the wire. For example, 08:00:00 to 20:00:00 is one
        /// period.
        /// </summary>
        [Serializable]
        public class LOCATION_WORKING_PERIOD
        {
            /// <summary>
            /// Oznaka vremena početka (format: hh:mm:ss)
            /// OBAVEZNO
            /// </summary>
            [JsonConverter(typeof(HourMinuteSecondDateConverter))]
            public DateTime start { get; set; }
            /// <summary>
            /// Oznaka vremena završetka (format: hh:mm:ss)
            /// OBAVEZNO
            /// </summary>
            [JsonConverter(typeof(HourMinuteSecondDateConverter))]
            public DateTime end { get; set; }
        }
        #endregion
        #region AddProducer
        /// <summary>
        /// Metoda za prijenos informacija o proizvođačima
        /// </summary>
        [Serializable]
        public class RequestSetProducer
        {
            /// <summary>
            /// Several producers are sent in one request; statusId is a plain integer whose meaning
            /// the service defines.
            /// </summary>
            public List<PRODUCER_INPUT> producers { get; set; }
        }
        /// <summary>
        /// Metoda za prijenos informacija o proizvođačima
        /// </summary>
        [Serializable]
        public class ResponseSetProducer : BaseClass
        {

        }
        /// <summary>
        /// Konkretan proizvođac
        /// </summary>
        [Serializable]
        public class PRODUCER_INPUT
        {
            /// <summary>
            /// Šifra proizvođača - jedinstveni identifikator za komunikaciju između sustava
            /// Alfanumerički identifikator
            /// [1-150]
            /// OBAVEZNO
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Naziv proizvođača - karakterički opis proizvođača
            /// [1-150]
            /// OBAVEZNO
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Detaljni opis proizvođača
            /// [0-200]
            /// NIJE OBAVEZNO
            /// </summary>
            public string description { get; set; }
            /// <summary>
            /// Velika slova! Status koji se koristi za prijenos informacija.
            /// </summary>
            public int statusId { get; set; }
        }
        #endregion

        #region Add Supplier
        /// <summary>
        /// Metoda za prijenos informacije o dobavljačima.
        /// </summary>
        [Serializable]
        public class RequestSetSupplier
        {
            /// <summary>
            /// Several suppliers are sent in one request; statusId is a plain integer whose meaning
            /// the service defines.
            /// </summary>
            public List<SUPPLIER_INPUT> suppliers { get; set; }
        }

        /// <summary>
        /// Declares no fields of its own; success and error details come from BaseClass.
        /// </summary>
        [Serializable]
        public class ResponseSetSupplier : BaseClass
        {
        }

        /// <summary>
        /// Konkretan dobavljač
        /// </summary>
        [Serializable]
        public class SUPPLIER_INPUT
        {
            /// <summary>
            /// Šifra dobavljača - jedinstveni identifikator za komunikaciju između sustava
            /// Alfanumerički identifikator
            /// [1-150]
            /// OBAVEZNO
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Naziv dobavljača - karakterički opis dobavljača
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Detaljni opis dobavljača
            /// [0-200]
            /// NIJE OBAVEZNO
            /// </summary>
            public string description { get; set; }
            /// <summary>
            /// Velika slova! Status koji se koristi za prijenos informacija.
            /// </summary>
            public int statusId { get; set; }
        }
        #endregion
        #region Add PROMOTION 
        /// <summary>
        /// Metoda za prijenos promocija
        /// </summary>
        [Serializable]
        public class RequestSetPromotion
        {
            /// <summary>
            /// validFrom and validTo of each promotion go out in d.M.yyyy through
            /// DayMonthYearDateConverter, so any time of day on those DateTime values is lost.
            /// </summary>
            public List<PROMOTION_INPUT> promotions { get; set; }
        }

        /// <summary>
        /// Declares no fields of its own; success and error details come from BaseClass.
        /// </summary>
        [Serializable]
        public class ResponseSetPromotion : BaseClass
        {

        }

        /// <summary>
        /// Konkretna promocija
        /// </summary>
        [Serializable]
        public class PROMOTION_INPUT
        {
            /// <summary>
            /// Šifra promocije- jedinstveni identifikator za komunikaciju između sustava
            /// Alfanumerički identifikator
            /// [1-40]
            /// OBAVEZNO
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Dodatni identifikator promocije.
            /// [1-40]
            /// NIJE OBAVEZNO
            /// </summary>
            public string additionalCode { get; set; }
            /// <summary>
            /// Naziv promocije- karakterički opis promocije
            /// [1-100]
            /// OBAVEZNO
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Detaljni opis promocije
            /// [0-200]
            /// NIJE OBAVEZNO
            /// </summary>
            public string description { get; set; }
            /// <summary>
            /// Oznaka vremena početka promocije promocije
            /// Format : d.M.yyyy
            /// Dan.Mjesec.Godina
            /// OBAVEZNO
            /// </summary>
            [JsonConverter(typeof(DayMonthYearDateConverter))]
            public DateTime validFrom { get; set; }
            /// <summary>
            /// Oznaka vremena prestanka važenja promocije
            /// Format : d.M.yyyy
            /// Dan.Mjesec.Godina
            /// OBAVEZNO
            /// </summary>
            [JsonConverter(typeof(DayMonthYearDateConverter))]
            public DateTime validTo { get; set; }
            /// <summary>
            /// Velika slova! Šifra tipa promocije
            /// OBAVEZNO
            /// </summary>
            public string promotionTypeCode { get; set; }
            /// <summary>
            /// Velika slova! Status koji se koristi za prijenos informacija.
            /// NIJE OBAVEZNO
            /// </summary>
            public int promotionTypeId { get; set; }
            /// <summary>
            /// Velika slova! Status koji se koristi za prijenos informacija.
            /// NIJE OBAVEZNO
            /// </summary>
            public int statusId { get; set; }
        }
        #endregion
        #region Add Product Category Hierarchy

        /// <summary>
        /// Body of the category hierarchy upload; each entry carries its levels and its categories.
        /// </summary>
        [Serializable]
        public class RequestSetProductCategoryHierarchy
        {
            /// <summary>
            /// Categories link to their parent through parentProductCategoryCode, so a parent code
            /// should match a code in the same hierarchy's category list.
            /// </summary>
            public List<PRODUCT_CATEGORY_HIERARCHY_INPUT> productCategoryHierarchies { get; set; }
        }

        /// <summary>
        /// Declares no fields of its own; success and error details come from BaseClass.
        /// </summary>
        [Serializable]
        public class ResponseSetProductCategoryHierarchy : BaseClass
        {

        }


        /// <summary>
        /// One category tree: levels give the ordering of the tree depth, and productCategories is
        /// a flat list whose tree shape comes only from parentProductCategoryCode.
        /// </summary>
        [Serializable]
        public class PRODUCT_CATEGORY_HIERARCHY_INPUT
        {
            /// <summary>
            /// Identifikator due5ing hijerarhije kategorija artikala
            /// OBAVEZNO
            /// </summary>
            public int productCategoryHierarchyId { get; set; }
            /// <summary>
            /// Nivorani hijerarhije - naziv, redoslijed i slično ...
            /// OBAVEZNO
            /// </summary>
            public List<PRODUCT_CATEGORY_LEVEL_INPUT> levels { get; set; }
            /// <summary>
            /// Kategorije proizvoda sa poveznicom prema roditelju
            /// OBAVEZNO
            /// </summary>
            public List<PRODUCT_CATEGORY_INPUT> productCategories { get; set; }
        }
        /// <summary>
        /// Nivo hijerarhije kategorija
        /// </summary>
        [Serializable]
        public class PRODUCT_CATEGORY_LEVEL_INPUT
        {
            /// <summary>
            /// Redni broj nivoa unutar hijerarhije
            /// OBAVEZNO
            /// </summary>
            public int ordinal { get; set; }
            /// <summary>
            /// Naziv nivoa unutar hijerarhije
            /// [1-200]
            /// OBAVEZNO
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Opis nazive
            /// [0-200]
            /// NIJE OBAVEZNO
            /// </summary>
            public string description { get; set; }
        }
        /// <summary>
        /// Kategorija artikala
        /// </summary>
        [Serializable]
        public class PRODUCT_CATEGORY_INPUT
        {
            /// <summary>
            /// Šifra kategorije artikala
            /// Alfanumerički identifikator
            /// [1-20]
            /// OBAVEZNO
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Naziv kategorije
            /// Karakterički opis kategorije
            /// [1-50]
            /// OBAVEZNO
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Detaljni opis kategorije
            /// [0-200]
            /// NIJE OBAVEZNO
            /// </summary>
            public string description { get; set; }
            /// <summary>
            /// Šifra roditelja
            /// NIJE OBAVEZNO
            /// </summary>
            public string parentProductCategoryCode { get; set; }
        }

        #endregion
        #region Get products
        /// <summary>
        /// Generalna klasa za sve Response klase koje sadrže datoteke za one koji nemaju odgovor metode definiran u zahtjevu
        /// </summary>
        [Serializable]
        public class ResponsePRODUCTS : BaseClass
        {
            /// <summary>
            /// Identifikator komunikacije
            /// OBAVEZNO
            /// </summary>
            public long communicationId { get; set; }
            /// <summary>
            /// Identifikator kartice
            /// OBAVEZNO
            /// </summary>
            public int loyaltyId { get; set; }
            /// <summary>
            /// Korisničko ime tehničkog sustava koji je pokrenuo komunikaciju
            /// OBAVEZNO
            /// </summary>
            public string technicalUsername { get; set; }
            /// <summary>
            /// Komunikacijska datoteka tipa Request/Response
            /// OBAVEZNO
            /// </summary>
            public CommunicationFile communicationFile { get; set; }

            /// <summary>
            /// Komunikacijska datoteka tipa Request/Response
            /// </summary>
            public class CommunicationFile
            {
                /// <summary>
                /// Tip datoteke
                /// </summary>
                public FileType fileType { get; set; }
                /// <summary>
                /// fileName
                /// </summary>
                public string fileName { get; set; }
                /// <summary>
                /// Status datoteke
                /// </summary>
                public Status status { get; set; }

                /// <summary>
                /// Tip datoteke
                /// </summary>
                public class FileType
                {
                    /// <summary>
                    /// Tip datoteke
                    /// </summary>
                    public int fileTypeId { get; set; }
                }

                /// <summary>
                /// Status datoteke
                /// </summary>
                public class Status
                {
                    /// <summary>
                    /// statusId
                    /// </summary>
                    public int statusId { get; set; }
                }
            }
        }
        #endregion
        #region Get barcodes
        /// <summary>
        /// Generalna klasa za sve Response klase koje sadrže datoteke za one koji nemaju odgovor metode definiran u zahtjevu
        /// </summary>
        [Serializable]
        public class ResponseBARCODES : BaseClass
        {
            /// <summary>
            /// Identifikator komunikacije
            /// OBAVEZNO
            /// </summary>
            public long communicationId { get; set; }
            /// <summary>
            /// Identifikator kartice
            /// OBAVEZNO
            /// </summary>
            public int loyaltyId { get; set; }
            /// <summary>
            /// Korisničko ime tehničkog sustava koji je pokrenuo komunikaciju
            /// OBAVEZNO
            /// </summary>
            public string technicalUsername { get; set; }
            /// <summary>
            /// Komunikacijska datoteka tipa Request/Response
            /// OBAVEZNO
            /// </summary>
            public CommunicationFile communicationFile { get; set; }

            /// <summary>
            /// Komunikacijska datoteka tipa Request/Response
            /// </summary>
            public class CommunicationFile
            {
                /// <summary>
                /// Tip datoteke
                /// </summary>
                public FileType fileType { get; set; }
                /// <summary>
                /// fileName
                /// </summary>
                public string fileName { get; set; }
                /// <summary>
                /// Status datoteke
                /// </summary>
                public Status status { get; set; }

                /// <summary>
                /// Tip datoteke
                /// </summary>
                public class FileType
                {
                    /// <summary>
                    /// Tip datoteke
                    /// </summary>
                    public int fileTypeId { get; set; }
                }

                /// <summary>
                /// Status datoteke
                /// </summary>
                public class Status
                {
                    /// <summary>
                    /// statusId
                    /// </summary>
                    public int statusId { get; set; }
                }
            }
        }
        #endregion
        #region Redeem offer
        /// <summary>
        /// Zatjev za redeemOffer
        /// </summary>
        [Serializable]
        public class RequestRedeemOffer
        {
            /// <summary>
            /// Osnopvni podadci za promo kod i stanovite ponude
            /// </summary>
            public REDEEM_TRANSACTION_INPUT redeemOfferRequest { get; set; }
        }
        /// <summary>
        /// Odg za redeemOffer
        /// </summary>
        [Serializable]
        public class ResponseRedeemOffer : BaseClass
        {
            /// <summary>
            /// Identifikator transakcije u LIS sustavu
            /// </summary>
            public long transactionId { get; set; }
            /// <summary>
            /// Promocijske ponude
            /// </summary>
            public REDEEM_OFFER[] redeemOffers { get; set; }
        }

        /// <summary>
        ///Zahtjev za cancelRedeemOffer
        /// </summary>
        public class RequestCancelRedeemOffer
        {
            /// <summary>
            /// Identifikatori promocijskih ponuda
            /// </summary>
            public string[] redeemOffers { get; set; }
        }
        /// <summary>
        /// Odg na cancelRedeemOffer
        /// </summary>
        [Serializable]
        public class ResponseCancelRedeemOffer : BaseClass
        {
            /// <summary>
            /// Identifikator transakcije u LIS sustavu
            /// </summary>
            public long transactionId { get; set; }
            /// <summary>
            /// Otkazan promo kodovi i pripadajuće promocke ponude
            /// </summary>
            public REDEEM_OFFER[] redeemOffers { get; set; }
        }
        /// <summary>
        /// Zahtjev za confirmRedeemOffer
        /// </summary>
        public class RequestConfirmRedeemOffer
        {
            /// <summary>
            /// Osnovni podaci za promo kod i stanovita ponudu
            /// </summary>
            public long[] subjectOfferIds { get; set; }
        }
        /// <summary>
        /// Odg za confirmRedeemOffer
        /// </summary>
        [Serializable]
        public class ResponseConfirmRedeemOffer : BaseClass
        {
            /// <summary>
            /// Identifikator transakcije u LIS sustavu
            /// </summary>
            public long transactionId { get; set; }
        }
        /// <summary>
        /// Zahtjev za reverseRedeemOffer
        /// </summary>
        public class RequestReverseRedeemOffer
        {
            /// <summary>
            /// Indetificatori promocija
            /// </summary>
            public long[] subjectOfferIds { get; set; }
        }
        /// <summary>
        /// Odg za reverseRedeemOffer
        /// </summary>
        [Serializable]
        public class ResponseReverseRedeemOffer : BaseClass
        {
            /// <summary>
            /// Identifikator transakcije u LIS sustavu
            /// </summary>
            public long transactionId { get; set; }
        }






        /// <summary>
        /// Promocijska ponuda
        /// </summary>
        [Serializable]
        public class REDEEM_OFFER
        {
            /// <summary>
            /// Identifikator stvarne ponude
            /// </summary>
            public long subjectOfferId { get; set; }
            /// <summary>
            /// Šifra stvarne ponude
            /// </summary>
            public string subjectOfferCode { get; set; }
            /// <summary>
            /// Status stvarne promocijske ponude
            /// </summary>
            public STATUS status { get; set; }
        }

        /// <summary>
        /// Osnovni podaci za promo kod i stanovite ponudu
        /// </summary>
        public class REDEEM_TRANSACTION_INPUT
        {
            /// <summary>
            /// Osnovni podaci o transakciji
            /// </summary>
            public TRANSACTION_BASIC_DATA_INPUT transactionData { get; set; }
            /// <summary>
            /// Promo kod ponude
            /// </summary>
            public string redeemRequestCode { get; set; }
            /// <summary>
            /// Alfanumerički kodovi promocijskih ponuda koji se unose jedan za drugim u nizu
            /// </summary>
            public string[] redeemOffers { get; set; }
        }
        #endregion
        #region Redeem coupons
        /// <summary>
        /// Zatjev za redeemCouponRedemption
        /// </summary>
        [Serializable]
        public class RequestCouponRedemption
        {
            /// <summary>
            /// Osnopvni podadci za promo kod i stanovite ponude
            /// </summary>
            public COUPON_REDEMPTION_INPUT couponRedemption { get; set; }
        }
        /// <summary>
        /// Odg za redeemOffer
        /// </summary>
        [Serializable]
        public class ResponseCouponRedemption : BaseClass
        {
            /// <summary>
            /// Identifikator transakcije u LIS sustav
            /// </summary>
            public long transactionId { get; set; }
            /// <summary>
            /// Iskorišteni kuponi
            /// </summary>
            public COUPON_REDEMPTION_ITEM[] couponRedemptionItems { get; set; }
        }

        /// <summary>
        ///Zahtjev za cancelCouponRedemption
        /// </summary>
        public class RequestCancelCouponRedemption
        {

        }
        /// <summary>
        /// Odg na cancelCouponRedemption
        /// </summary>
        [Serializable]
        public class ResponseCancelCouponRedemption : BaseClass
        {
            /// <summary>
            /// Identifikator transakcije u LIS sustavu
            /// </summary>
            public long transactionId { get; set; }
            /// <summary>
            /// Iskorišteni kuponi
            /// </summary>
            public COUPON_REDEMPTION_ITEM[] couponRedemptionItems { get; set; }

        }
        /// <summary>
        /// Zahtjev za confirmRedeemOffer
        /// </summary>
        public class RequestConfirmCouponRedemption
        {
            /// <summary>
            /// Identifikatori kuponskih stavki koje su na rasspolaganju nakon pozivanja operacije redeemCouponRedemption
            /// </summary>
            public long[] couponRedemptionItemIds { get; set; }
        }
        /// <summary>
        /// Odg za confirmCouponRedemption
        /// </summary>
        [Serializable]
        public class ResponseConfirmCouponRedemption : BaseClass
        {
            /// <summary>
            /// Identifikator transakcije u LIS sustavu
            /// </summary>
            public long transactionId { get; set; }
        }
        /// <summary>
        /// Zahtjev za reverseCuponRedemption
        /// </summary>
        public class RequestReverseCouponRedemption
        {
            /// <summary>
            /// Identifikatori kuponskih stavki
            /// </summary>
            public long[] couponRedemptionItemIds { get; set; }
        }
        /// <summary>
        /// Odg za reverseCouponRedemption
        /// </summary>
        [Serializable]
        public class ResponseReverseCouponRedemption : BaseClass
        {
            /// <summary>
            /// Identifikator transakcije u LIS sustavu
            /// </summary>
            public long transactionId { get; set; }
        }


        /// <summary>
        /// Specificni kupon
        /// </summary>
        [Serializable]
        public class COUPON_REDEMPTION_ITEM
        {
            /// <summary>
            /// Identifikator kuponske stavke
            /// </summary>
            public long couponRedemptionItemId { get; set; }
            /// <summary>
            /// Barkod kupona - Alfanumerički kod koji osigurava jedinstvenost kupona
            /// </summary>
            public string barcode { get; set; }
            /// <summary>
            /// Status kupona
            /// </summary>
            public STATUS status { get; set; }
            /// <summary>
            /// Zastavica koja označava da je kupon u međustanju dobro proknjižen
            /// </summary>
            public bool reversal { get; set; }
            /// <summary>
            /// Zastavica koja označava da je kupon u međustanju otkazan
            /// </summary>
            public bool cancel { get; set; }
            /// <summary>
            /// Zastavica koja označava da je kupon u međustanju potvrđen
            /// </summary>
            public bool confirm { get; set; }
        }


        /// <summary>
        /// Osnovni podaci za promo kod i stanovite ponudu
        /// </summary>
        public class COUPON_REDEMPTION_INPUT
        {
            /// <summary>
            /// Osnovni podaci o transakciji
            /// </summary>
            public TRANSACTION_BASIC_DATA_INPUT transactionData { get; set; }
            /// <summary>
            /// Promo kod ponude
            /// </summary>
            public string redeemRequestCode { get; set; }
            /// <summary>
            /// Alfanumerički kodovi promocijskih ponuda koji se unose jedan za drugim u nizu
            /// </summary>
            public string[] barcodes { get; set; }
        }
        #endregion
        #region Document Create
        /// <summary>
        /// Zahtjev za arhiviranjem dokumenta (RSC računa)
        /// </summary>
        [Serializable]
        public class ARCHIVE_DOCUMENT_REQUEST
        {
            /// <summary>
            /// Identifikator arhiviranog dokumenta RCS RECEIPT
            /// </summary>
            public string document_id { get; set; }
            /// <summary>
            /// Sirovi RCS račun
            /// </summary>
            public string data { get; set; }
            /// <summary>
            /// SFDC račun nakon XSLT
            /// </summary>
            public ARCHIVE_DOCUMENT_FILE_INPUT document_file { get; set; }
            /// <summary>
            /// Metapodaci dokumenta
            /// </summary>
            public Dictionary<string, string> metadata { get; set; }
        }
        /// <summary>
        /// Podaci koji SFDS nakon transformiranja RSC računa u SFDs račun 
        /// </summary>
        [Serializable]
        public class ARCHIVE_DOCUMENT_FILE_INPUT
        {
            /// <summary>
            /// sfdc
            /// </summary>
            public string type { get; set; }
            /// <summary>
            /// base64
            /// </summary>
            public string encoding { get; set; }
            /// <summary>
            /// Account
            /// </summary>
            public string data { get; set; }
        }

        /// <summary>
        /// Resoponse po jednoj transakciji
        /// </summary>
        [Serializable]
        public class ResponseSetVirtualReceiptBill
        {
            /// <summary>
            /// Status request servisa
            /// </summary>
            public string status { get; set; }
            /// <summary>
            /// Error kodovi defnirani u 4.24.7 Zajednički dogovorene3 error kodove
            /// </summary>
            [JsonProperty("code")]
            public string errorCode { get; set; }
            /// <summary>
            /// Error message defniran u 4.24.7 Zajednički dogovorene3 error kodove
            /// </summary>
            [JsonProperty("message")]
            public string errorMessage { get; set; }
            /// <summary>
            /// Http status code vraćen od servisa
            /// </summary>
            [JsonIgnore()]
            public HttpStatusCode httpStatusCode { get; set; }
            /// <summary>
            /// Http status code i status iz reporta jednaki OK
            /// </summary>
            [JsonIgnore()]
            public bool IsOK
            {
                // Derived on every read and never serialized because of JsonIgnore; it depends on
                // httpStatusCode being set by the caller after deserialization, since that
                // property is not read from the JSON body.
                get
                {
                    // Both checks are needed: the service can answer with HTTP 200 and still
                    // report a non-OK status in the body, and a transport error can leave status
                    // unset. The status comparison is exact and case-sensitive, so "ok" or a null
                    // status counts as failure.
                    if (httpStatusCode != HttpStatusCode.OK || status != "OK")
                    {
                        // For example, httpStatusCode 200 with status "ERROR" gives false, and so
                        // does httpStatusCode 500 with status "OK".
                        return false;
                    }
                    // Reached only when the HTTP code is exactly 200 and the body status is the
                    // exact string "OK".
                    return true;
                }
            }
            /// <summary>
            /// Lista transakcija koje su u requestPutuje
            /// </summary>
            public List<ARCHIVE_DOCUMENT_RESPONSE> transactions { get; set; }
        }
        /// <summary>
        /// Reposne po jednoj transakciji u requestu
        /// </summary>
        public class ARCHIVE_DOCUMENT_RESPONSE
        {
            /// <summary>
            /// Id transakcije koja je u requestu posalana {V}
            /// </summary>
            public string document_id { get; set; }
            /// <summary>
            /// Status pojedinacne transakcije
            /// </summary>
            public string transaction_flag { get; set; }
            /// <summary>
            /// error kordovi definirani u 4.24.7 Zajednički dogovorene3 error kodove
            /// </summary>
            public string transaction_error { get; set; }
            /// <summary>
            /// Poruka error koda definirana u 4.24.7 Zajednički dogovorene3 error kodove
            /// </summary>
            public string transaction_text { get; set; }
        }
        #endregion
        #region Redeem offer Class



        /// <summary>
        /// The numeric values are part of the wire contract and are not contiguous: 6 and 7 are not
        /// defined. A value arriving outside this set still deserializes into the enum as a bare
        /// number, so switch statements need a default branch.
        /// </summary>
        public enum OFFER_TYPE
        {
            /// <summary>
            /// Novčani kupon
            /// </summary>
            Cashcoupons = 1,
            /// <summary>
            /// Tekstualni kupon
            /// </summary>
            TEXTMESSAGECOUPON = 2,
            /// <summary>
            /// Kupon za pčelice
            /// </summary>
            BEECOUPON = 3,
            /// <summary>
            /// Kupon broja posto
            /// </summary>
            PERCENTAGECOUPON = 4,
            /// <summary>
            /// kupon za plenice
            /// </summary>
            DIAPERSCOUPON = 5,
            /// <summary>
            /// Artkilska ponuda
            /// </summary>
            ITEMCOUPON = 8,
            /// <summary>
            /// Reklamna poruka
            /// </summary>
            ADVERTISEMENT = 9,
            /// <summary>
            /// Tekstuana ponuda
            /// </summary>
            TEXT = 10,
            /// <summary>
            /// Ostlali tipovi ponuda
            /// </summary>
            OTHER = 11,
            /// <summary>
            /// Ponuda za odabir artikala
            /// </summary>
            CHOICEOFITEM = 12,
            /// <summary>
            /// Kartice od prvenstva za pojedanu kompaniju
            /// </summary>
            CARDKEYCHAINS = 13,
            /// <summary>
            /// Kupon za proizvod
            /// </summary>
            BRANDCOUPON = 14,
            /// <summary>
            /// Kupon za kategoriju
            /// </summary>
            COUPONCATEGORY = 15,
            /// <summary>
            /// Ponuda za više bodova
            /// </summary>
            EXTRAPOINTS = 16,
            /// <summary>
            /// Ponuda za otkup
            /// </summary>
            SBERBANKEXTERNALCASHCOUPON = 17,
            /// <summary>
            /// Ponuda za otkup farmaceutski proizvoda
            /// </summary>
            PHARMACEUTICALSCOUPON = 18,
            /// <summary>
            /// Ponuda za otkup 
            /// </summary>
            DDORCASHCOUPON = 19,

        }
        #endregion
        #region Offer redemption

        /// <summary>
        /// Zahtjev za ofer redemption
        /// </summary>
        [Serializable]
        public class RequestOfferRedemption
        {
            /// <summary> 
            /// Osnopvni podadci za promo kod i stanovite ponude
            /// OBAVEZNO
            /// </summary> 
            public OFFER_REDEMPTION_INPUT offerRedemptionRequest { get; set; }
        }
        /// <summary>
        /// Ponuda za offer redemption
        /// </summary>
        public class OFFER_REDEMPTION_INPUT
        {
            /// <summary>
            /// Osnovni podaci vezani za signaliziranje transakcije  
            /// OBAVEZNO
            /// </summary>
            public OFFER_REDEMPTION_BASIC_DATA_INPUT transactionData { get; set; }
            /// <summary>
            /// Promo kod ponude
            /// OBAVEZNO
            /// [1-20]
            /// </summary>
            public string redeemRequestCode { get; set; }
            /// <summary>
            /// see@ Offer redemption item input
            /// OBAVEZNO
            /// </summary>
            public OFFER_REDEMPTION_ITEM_INPUT[] redemptionItems { get; set; }
            /// <summary>
            /// See@ retail receipt billCode
            /// </summary>
            public string billCode { get; set; }
        }
        /// <summary>
        /// Osnovni podaci vezani za signaliziranje transakcije
        /// </summary>
        [Serializable]
        public class OFFER_REDEMPTION_BASIC_DATA_INPUT
        {
            /// <summary>
            /// Velika slova! Identifikator kartice koju predstavlja
            /// OBAVEZNO
            /// </summary>
            public string cardCode { get; set; }
            /// <summary>
            /// Identifikator člana u LIS sustavu
            /// OBAVEZNO
            /// </summary>
            public long memberId { get; set; }
            /// <summary>
            /// Identifikator terminala na kojem se transakcija izvršava
            /// OBAVEZNO
            /// </summary>
            public string terminalCode { get; set; }
            /// <summary>
            /// Identifikator lokacije na kojoj se transakcija izvršava
            /// OBAVEZNO
            /// </summary>
            public string locationCode { get; set; }
            /// <summary>
            /// Nositelj identifikacije kartice
            /// OBAVEZNO
            /// </summary>
            public string identificationSourceCode { get; set; }
            /// <summary>
            /// OPT sifra
            /// OBAVEZNO
            /// </summary>
            public OTP_INPUT otp { get; set; }
        }

        /// <summary>
        /// Specifični dio ponude
        /// </summary>
        [Serializable]
        public class OFFER_REDEMPTION_ITEM_INPUT
        {
            /// <summary>
            /// Velika slova! Barkod za koji se signalizira iskorištenje
            /// OBAVEZNO
            /// [1-20]
            /// </summary>
            public string barcode { get; set; }
            /// <summary>
            /// Iznos ostvarene uštede za predmetni barkod koji čini navedeni dio ponude
            /// OBAVEZNO
            /// </summary>
            public decimal savingAmount { get; set; }
        }
        /// <summary>
        /// Odg na offer redìemption
        /// </summary>
        [Serializable]
        public class ResponseOfferRedemption : BaseClass
        {
            /// <summary>
            /// Identifikator offerRedemption
            /// OBAVEZNO
            /// </summary>
            public long offerRedemptionId { get; set; }
            /// <summary>
            /// se OFFER_REDEMPTION_ITEM
            /// </summary>
            public OFFER_REDEMPTION_ITEM[] offerRedemptionItems { get; set; }

        }
        /// <summary>
        /// Svaka stavka u ponudi
        /// </summary>
        [Serializable]
        public class OFFER_REDEMPTION_ITEM
        {
            /// <summary>
            /// Id offer redemption
            /// OBAVEZNO
            /// </summary>
            public long offerRedemptionItemId { get; set; }
            /// <summary>
            /// barkod
            /// OBAVEZNO
            /// </summary>
            public string barcode { get; set; }

            /// <summary>
            /// Status ponude
            /// OBAVEZNO
            /// </summary>
            public STATUS status { get; set; }
            /// <summary>
            /// Iznos ostvarene uštede za predmetni barkod koji čini navedeni dio ponude
            /// OBAVEZNO
            /// </summary>
            public decimal savingAmount { get; set; }
            /// <summary>
            /// Vlasnik promo ponude
            /// OBAVEZNO
            /// </summary>
            public PARTNER owner { get; set; }
        }
        /// <summary>
        /// Partner
        /// </summary>
        [Serializable]
        public class PARTNER
        {
            /// <summary>
            /// Identifikator partnera
            /// OBAVEZNO
            /// </summary>
            public int partnerId { get; set; }
            /// <summary>
            /// Šifra partnera
            /// OBAVEZNO
            /// </summary>
            public string code { get; set; }
            /// <summary>
            /// Naziv partnera
            /// OBAVEZNO
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Detaljan opis partnera
            /// NIJE OBAVEZNO
            /// </summary>
            public string description { get; set; }

        }
        /// <summary>
        /// Zahtijev za  cancelOfferRedemption
        /// </summary>
        [Serializable]
        public class RequestCancelOfferRedemption
        {

        }
        /// <summary>
        /// Specifikacija za cancelOfferRedemption odg
        /// </summary>
        [Serializable]
        public class ResponseCancelOfferRedemption : BaseClass
        {
            /// <summary>
            /// Identifikator offerRedemption
            /// OBAVEZNO
            /// </summary>
            public long offerRedemptionId { get; set; }
            /// <summary>
            ///  Svaka stavka offer redemptiona
            /// OBAVEZNO
            /// </summary>
            public OFFER_REDEMPTION_ITEM[] offerRedemptionItems { get; set; }
        }
        /// <summary>
        /// Zahijev za confirmOfferRedemption
        /// </summary>
        [Serializable]
        public class RequestConfirmOfferRedemption
        {
            /// <summary>
            /// Svaka stavka ikomi/nekomi za potvrdu
            /// OBAVEZNO
            /// </summary>
            public CONFIRM_OFFER_REDEMPTION_ITEM_INPUT[] offerRedemptionItems { get; set; }


        }
        /// <summary>
        /// Komi/nekomi
        /// </summary>
        [Serializable]
        public class CONFIRM_OFFER_REDEMPTION_ITEM_INPUT
        {
            /// <summary>
            /// Odentifikator didlikacije
            /// OBAVEZNO
            /// </summary>
            public long offerRedemptionItemId { get; set; }
            /// <summary>
            /// Potvrđena ušt eda
            /// OBAVEZNO
            /// </summary>
            public decimal savingAmount { get; set; }
        }
        /// <summary>
        /// Odg za cofirmOfferRedemption
        /// </summary>
        [Serializable]
        public class ResponseConfirmOfferRedemption : BaseClass
        {
            /// <summary>
            /// Identifikator offer redemption
            /// OBAVEZNO
            /// </summary>
            public long offerRedemptionId { get; set; }
            /// <summary>
            /// Svaka promena koja je nekomi/komi-ran
            /// OBAVEZNO
            /// </summary>
            public OFFER_REDEMPTION_ITEM[] offerRedemptionItems { get; set; }

        }
        /// <summary>
        /// Zahtjev za reverseOfferRedemption
        /// </summary>
        [Serializable]
        public class RequestReverseOfferRedemption
        {
            /// <summary>
            /// Lista storniranih ponuda
            /// OBAVEZNO
            /// </summary>
            public long[] offerRedemptionItemIds { get; set; }
        }
        /// <summary>
        /// Odg za reverseOffferRedemption
        /// </summary>
        [Serializable]
        public class ResponseReverseOfferRedemption : BaseClass
        {
            /// <summary>
            /// Ideniifikator offer reverdemption
            /// OBAVEZNO
            /// </summary>
            public long offerRedemptionId { get; set; }
            /// <summary>
            /// Lista svih stornizarnih ponuda
            /// </summary>
            public OFFER_REDEMPTION_ITEM[] offerRedemptionItems { get; set; }
        }
        #endregion
    }

    /// <summary>
    /// Helpers for response objects, kept outside TelmeTec so they can be called as
    /// extension methods on its nested types.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Extension on BaseClass so every response type that derives from it can be normalized
        /// with one call after a request returns. The receiver is dereferenced directly, so a null
        /// response throws a NullReferenceException.
        /// </summary>
        public static void AdjustStatusIfNotOK(this TelmeTec.BaseClass baza)
        {
            // Only fills in a status when the call failed at the HTTP level and no status was
            // deserialized, so a status sent by the service is never overwritten and a successful
            // response is never touched. All three conditions must hold; if the HTTP code is OK
            // but IsOK is false, the status stays as received.
            if (!baza.IsOK && baza.httpStatusCode != HttpStatusCode.OK && baza.status == null)
            {
                // statusId 0 marks a status made up locally from errorMessage, so callers can read
                // status.name and status.description without a null check after a transport
                // failure. If errorMessage is null, name and description are null too.
                baza.status = new TelmeTec.STATUS() { statusId = 0, name = baza.errorMessage, description = baza.errorMessage };
            }
        }
    }
}
