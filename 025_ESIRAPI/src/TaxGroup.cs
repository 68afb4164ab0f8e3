using System.Collections.Generic;

namespace ESIR_API
{
    /// <summary>
    /// Komercijalni objekat koji predstavlja model grupe poreza
    /// a nalazi se u objektu koji se serializuje
    /// </summary>
    public class TaxGroup
    {
        /// <summary>
        /// Not initialised, so Taxes is null until assigned and callers must check before
        /// iterating.
        /// </summary>
        private List<Tax> taxList;
        private string name;
        /// <summary>
        /// Lista poreza koji se nalaze u 
        /// Grupi
        /// </summary>
        public List<Tax> Taxes
        {
            get { return taxList; }
            set { taxList = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
