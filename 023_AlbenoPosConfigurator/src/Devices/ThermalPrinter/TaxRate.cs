/*
 * Describes a tax rate by code, name and rate. Name can be changed later, while code and rate
 * cannot. FormatReport prints the rate followed by '%', so the rate is a percentage such as 20,
 * not a fraction.
 */
namespace Albeno.Pos.Configurator.Devices.ThermalPrinter
{
    internal class TaxRate
    {
        private readonly int code;
        private string name;
        private readonly decimal rate;

        public TaxRate(int code, string name, decimal rate)
        {
            this.code = code;
            this.name = name;
            this.rate = rate;
        }

        public int Code
        {
            get { return code; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public decimal Rate
        {
            get { return rate; }
        }
    }
}
