/*
 * Carries the company and department details and tax rates that Host.GetCompanyData fills and
 * ThermalPrinter.Start reads. The constructor creates an empty TaxRates list, so Host can add rows
 * without a null check; the setter can still replace the list, including with null. LanguageId is
 * filled by Host but not read by ThermalPrinter.Start, while Lcid decides the receipt culture
 * there.
 */
namespace Albeno.Pos.Configurator.Hosts {
    #region Using Directives

    using System.Collections.Generic;

    using Albeno.Pos.Configurator.Devices.ThermalPrinter;

    #endregion

    internal class CompanyData {
        #region Member Variables

        private string name;
        private string address;
        private string city;
        private string departmentName;
        private string departmentAddress;
        private string departmentCity;
        private int languageId;
        private int lcid;
        /// <summary>
        /// ThermalPrinter.InitializeTaxRates renames these TaxRate objects in place, so they change
        /// after Start.
        /// </summary>
        private IList<TaxRate> taxRates;

        #endregion

        #region Constructors

        public CompanyData() {
            taxRates = new List<TaxRate>();
        }

        #endregion

        #region Properties

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public string Address {
            get { return address; }
            set { address = value; }
        }

        public string City {
            get { return city; }
            set { city = value; }
        }

        public string DepartmentName {
            get { return departmentName; }
            set { departmentName = value; }
        }

        public string DepartmentAddress {
            get { return departmentAddress; }
            set { departmentAddress = value; }
        }

        public string DepartmentCity {
            get { return departmentCity; }
            set { departmentCity = value; }
        }

        public int LanguageId {
            get { return languageId; }
            set { languageId = value; }
        }

        /// <summary>
        /// Must be a culture id that CultureInfo accepts, or ThermalPrinter.Start throws.
        /// </summary>
        public int Lcid {
            get { return lcid; }
            set { lcid = value; }
        }

        public IList<TaxRate> TaxRates {
            get { return taxRates; }
            set { taxRates = value; }
        }

        #endregion
    }
}
