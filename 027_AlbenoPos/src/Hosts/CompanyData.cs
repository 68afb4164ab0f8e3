/*
 * Mutable holder for company, department, language and tax settings. Every property is a plain get
 * or set with no checks. The constructor starts TaxRates as an empty list. InitEmpty blanks only
 * Name, the three department strings and IdentificationNumber. Address, City, TaxID,
 * CompanyNameShort and PUBusinessUnitCode are left null until they are set.
 */
using System.Collections;
using System.Collections.Generic;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.UI;

namespace Albeno.Pos.Hosts
{
    class CompanyData
    {
        private string name;
        private string address;
        private string city;
        private string departmentName;
        private string departmentAddress;
        private string departmentCity;
        private int languageId;
        private int lcid;
        private int departmentId;
        private IList<TaxRate> taxRates;
        private string taxID;
        private string companyNameShort;
        private bool useSubsetTaxRatex;
        private string identificationNumber;

        /// <summary>
        /// TaxRates is non-null from construction; it becomes null only if null is assigned through
        /// its setter.
        /// </summary>
        public CompanyData()
        {
            taxRates = new List<TaxRate>();               
        }
        /// <summary>
        /// Sets five strings to string.Empty; the numeric fields, the flag and the other strings
        /// keep their current values.
        /// </summary>
        public void InitEmpty()
        {
            Name = string.Empty;
            DepartmentName = string.Empty;
            DepartmentAddress = string.Empty;
            DepartmentCity = string.Empty;
            IdentificationNumber = string.Empty;            
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        public string City
        {
            get { return city; }
            set { city = value; }
        }

        public string DepartmentName
        {
            get { return departmentName; }
            set { departmentName = value; }
        }

        public string DepartmentAddress
        {
            get { return departmentAddress; }
            set { departmentAddress = value; }
        }

        public string DepartmentCity
        {
            get { return departmentCity; }
            set { departmentCity = value; }
        }

        public int LanguageId
        {
            get { return languageId; }
            set { languageId = value; }
        }

        public int Lcid
        {
            get { return lcid; }
            set { lcid = value; }
        }

        public int DepartmentId
        {
            get { return departmentId; }
            set { departmentId = value; }
        }

        /// <summary>
        /// Auto-properties with no backing field here; they start at 0 and null.
        /// </summary>
        public int DepartmentCode
        { get; set; }

        public string PUBusinessUnitCode
        { get; set; }

        /// <summary>
        /// The setter stores the given list reference, so later changes to that list show up here
        /// too.
        /// </summary>
        public IList<TaxRate> TaxRates
        {
            get { return taxRates; }
            set { taxRates = value; }
        }

        public string TaxID
        {
            get { return taxID; }
            set { taxID = value; }
        }

        public string CompanyNameShort
        {
            get { return companyNameShort; }
            set { companyNameShort = value; }
        }

        public bool UseSubsetTaxRatex
        {
            get { return useSubsetTaxRatex; }
            set { useSubsetTaxRatex = value; }
        }

        public string IdentificationNumber
        {
            get { return identificationNumber; }
            set { identificationNumber = value; }
        }

    }
}
