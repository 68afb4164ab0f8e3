namespace ESIR_API
{
    /// <summary>
    /// Konverter koji verifikuje moguću promenu tipa informacije o kupcu
    /// </summary>
    public class BuyerCostCenterIdTypeConverter
    {
        private BuyerCostCenterIdType buyerCostCenterIdType;
        private string delimiter = ":";
        private string data = string.Empty;

        /// <summary>
        /// Inicijalizuje novu instancu <see cref="BuyerCostCenterIdTypeConverter"/> klase
        /// </summary>
        /// <param name="delimiter">Prosledjeni delimiter</param>
        public BuyerCostCenterIdTypeConverter(string delimiter)
        {
            this.delimiter = delimiter;
        }

        /// <summary>
        /// Pokušava promenu tipa informacije o kupcu
        /// </summary>
        /// <param name="buffer">Delimitovani podatak koji se parsira u tip i podatak informacije o kupcu</param>
        /// <returns>True ako uspe, false u suprotnom</returns>
        public bool Convert(string buffer)
        {
            try
            {
                // Empty entries are dropped, so "10::abc" still gives type 10 and data "abc". Only
                // the first two parts are used, so "1:a:b" loses "b".
                string[] parts = buffer.Split(new string[] { delimiter }, System.StringSplitOptions.RemoveEmptyEntries);
                // Any integer is accepted as the type, whether or not the enum defines it. A null
                // buffer, a non-numeric type or a missing data part throws and ends in false.
                this.buyerCostCenterIdType = (BuyerCostCenterIdType)int.Parse(parts[0]);
                this.data = parts[1];
                return true;
            }
            catch
            {
                // If the type parsed but the data part was missing, the type field has already
                // changed while Data keeps its previous value.
                return false;
            }
        }

        /// <summary>
        /// Predstavlja tip informacije o kupcu
        /// </summary>
        public BuyerCostCenterIdType GetBuyerCostCenterIdType
        {
            get
            {
                return this.buyerCostCenterIdType;
            }
        }

        /// <summary>
        /// Predstavlja podatak informacije o kupcu
        /// </summary>
        public string Data
        {
            get
            {
                return this.data;
            }
        }
    }
}
