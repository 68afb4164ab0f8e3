/*
 * Value types for a loyalty club and its discount code, plus a configuration that builds one club
 * from a data row. Setters are private, so the values are fixed once constructed.
 */
namespace Albeno.Pos.Hosts
{
    using Albeno.Pos.Hosts;
    using Albeno.Pos.SCO;

    class LoyaltyCardClub
    {
        internal LoyaltyCardClub(int id, LoyaltyCardClubSifraBenefitPopust sifraBenefitPopust, string naziv)
        {         
            Id = id;
            SifraBenefitPopust = sifraBenefitPopust;        
            Naziv = naziv;
        }

        internal int Id { private set; get; }
        internal LoyaltyCardClubSifraBenefitPopust SifraBenefitPopust { private set; get; }
        internal string Naziv { private set; get; }
    }

    class LoyaltyCardClubSifraBenefitPopust
    {
        internal LoyaltyCardClubSifraBenefitPopust(int id, string sifra, decimal discountPercentage)
        {
            Id = id;
            Sifra = sifra;          
            DiscountPercentage = discountPercentage;
        }

        internal int Id { private set; get; }
        internal string Sifra { private set; get; }      
        internal decimal DiscountPercentage { private set; get; }
    }

    class LoyaltyCardClubConfigurationSuperKlub : ILoyaltyCardClubConfiguration
    {
        private int pkid;
        private string sifra;
        private string naziv;
        private decimal procenatPopusta;

        /// <summary>
        /// Reads the columns Pk_id, Sifra, Naziv and ProcenatPopusta, and a missing column makes
        /// the DataRow indexer throw. A DBNull in Sifra or Naziv becomes an empty string through
        /// ToString.
        /// </summary>
        internal LoyaltyCardClubConfigurationSuperKlub(System.Data.DataRow dr)
        {
            this.pkid = Converter.Convert2Int(dr["Pk_id"]);
            this.sifra = dr["Sifra"].ToString();
            this.naziv = dr["Naziv"].ToString();
            this.procenatPopusta = Converter.Convert2Decimal(dr["ProcenatPopusta"]);
        }

        /// <summary>
        /// Builds new objects on each call and uses pkid as the Id of both the club and its
        /// discount code.
        /// </summary>
        public LoyaltyCardClub GetLoyaltyCardClub()
        {
            return new LoyaltyCardClub(this.pkid, new LoyaltyCardClubSifraBenefitPopust(this.pkid, this.sifra, this.procenatPopusta), this.naziv);
        }
    }
}
