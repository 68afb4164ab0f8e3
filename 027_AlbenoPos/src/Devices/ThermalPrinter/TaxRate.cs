/*
 * Pairs a numeric code with a name and a percentage rate. Calculators select receipt items whose
 * TaxRateCode equals Code and use Rate in rate / (100 + rate), so 20 means 20%. Code and Rate are
 * fixed, but Name can be changed after construction.
 */
namespace Albeno.Pos.Devices.ThermalPrinter
{
    /// <summary>
    /// reperesent element of the fiscal tax rates
    /// </summary>
    internal class TaxRate
    {
        #region Variables

        private readonly int code;

        private string name;

        private readonly decimal rate;

        #endregion

        public TaxRate(int code, string name, decimal rate)
        {
            this.code = code;
            this.name = name;
            this.rate = rate;
        }

        #region Properties

        public int Code
        {
            get
            {
                return code;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public decimal Rate
        {
            get
            {
                return rate;
            }
        }

        #endregion
    }
}
