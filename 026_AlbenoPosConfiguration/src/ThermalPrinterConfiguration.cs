/*
 * Holds the settings of a thermal printer: driver name, path, customer display and fiscalization
 * service. It applies no defaults and no validation. Every field stays null until it is assigned,
 * and each setter stores the given value as it is.
 */
namespace Albeno.Pos.Configuration
{
    internal class ThermalPrinterConfiguration : IThermalPrinterConfiguration
    {
        private string name;
        private string path;
        private IDisplayConfiguration display;
        private string fiskalizationService;

        public string Name
        {
            get { return (this.name); }
            set { this.name = value; }
        }

        public string Path
        {
            get { return (this.path); }
            set { this.path = value; }
        }

        public IDisplayConfiguration Display
        {
            get { return (this.display); }
            set { this.display = value; }
        }

        public string FiskalizationService 
        {
            get { return (this.fiskalizationService); }
            set { this.fiskalizationService = value; }
        }
    }
}
