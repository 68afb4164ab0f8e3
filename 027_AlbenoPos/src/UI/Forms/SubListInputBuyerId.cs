/*
 * Supplies the buyer identification kinds offered for a given invoice validator type, for use in
 * the predefined-list input form. The constructor stores the type and fills the dictionary once
 * through Populate. Each matching block adds codes paired with labels, and a type that matches no
 * block leaves the dictionary empty. Input is always mandatory and is formatted as the code, a
 * colon, and the typed value.
 */
using System.Collections.Generic;
using System.Linq;
using static Albeno.Pos.Search;
using Albeno.Fiscal;
using ESIR_API.Fiscals;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Model for building predefined list - mini searhengine for 
    /// combobox, radio buttons or just switch from predefined options.
    /// </summary>
    internal class SubListInputBuyerId : IPredefinedListInput
    {
        /// <summary>
        /// The key is the identification code and the value is the label shown; the dictionary is
        /// filled only in the constructor.
        /// </summary>
        IDictionary<int, string> getPRedefinedList;

        /// <summary>
        /// Used only by Populate.
        /// </summary>
        InvoiceRequestValidatorType type;

        internal SubListInputBuyerId(InvoiceRequestValidatorType type)
        {
            this.getPRedefinedList = new Dictionary<int, string>();

            this.type = type;

            // Populate must run after type is set, because every branch tests it.
            Populate();
        }
        /// <summary>
        ///  Default property setter and getter values to user's desires 
        /// </summary>
        private void Populate()
        {
            // Domestic buyer and discount types, and the refund of a regular receipt, offer the tax
            // number (10) and the personal number of a domestic person (11).
            if (type == InvoiceRequestValidatorType.CommonValidationForDomesticCustomerWhichNeedBuyerId
                || type == InvoiceRequestValidatorType.RegularInvoice
                || type == InvoiceRequestValidatorType.ValidationForSubsidyWhichNeedEmbassyBuyerIdBuyerCostCenterId
                || type == InvoiceRequestValidatorType.ValidationForVipWhichNeedBuyerId
                || type == InvoiceRequestValidatorType.ValidationForVipWhichNeedEmbassyBuyerIdBuyerCostCenterId
                || type == InvoiceRequestValidatorType.ValidationForAllFiscalizationConditions
                || type == InvoiceRequestValidatorType.EmployeeDiscount

                || type == InvoiceRequestValidatorType.Symposium
                || type == InvoiceRequestValidatorType.DerogatingDiscount
                || type == InvoiceRequestValidatorType.DerogatingPromotions
                || type == InvoiceRequestValidatorType.Review
             )
            {
                this.getPRedefinedList.Add(10, "PIB KUPCA");
                this.getPRedefinedList.Add(11, "JMBG (DOMAĆE FIZIČKO LICE)");
            }

            // These are separate if statements, but each type appears in only one of them, so
            // Dictionary.Add never meets a duplicate key.
            if (type == InvoiceRequestValidatorType.ValidationForDiplomaticWhichNeedDiplomaticBuyerIdBuyerCostCenterId
                || type == InvoiceRequestValidatorType.Embassies
                || type == InvoiceRequestValidatorType.ValidationForEmbassyWhichNeedBuyerIdBuyerCostCenterId)
            {
                this.getPRedefinedList.Add(31, "BROJ DIPLOMATSKE LEGITIMACIJE");
            }

            // The gift voucher type offers a foreign passport and five identity card kinds.
            if (type == InvoiceRequestValidatorType.ValidationForAuslGiftVoucher)
            {
                this.getPRedefinedList.Add(30, "BROJ PASOŠA (STRANO FIZIČKO LICE)");
                this.getPRedefinedList.Add(32, "BROJ LIČNE KARTE MDK");
                this.getPRedefinedList.Add(33, "BROJ LIČNE KARTE MNE");
                this.getPRedefinedList.Add(34, "BROJ LIČNE KARTE ALB");
                this.getPRedefinedList.Add(35, "BROJ LIČNE KARTE BIH");
                this.getPRedefinedList.Add(36, "BROJ LIČNE KARTE PO ODLUCI");
            }

            // The tourism type offers four kinds: identity card, refugee card, EBS, and domestic
            // passport.
            if (type == InvoiceRequestValidatorType.StatTourism)
            {
                this.getPRedefinedList.Add(20, "BROJ LIČNE KARTE");
                this.getPRedefinedList.Add(21, "BROJ IZBEGLIČKE LEGITIMACIJE");
                this.getPRedefinedList.Add(22, "EBS (STRANO FIZIČKO LICE SA BORAVKOM U RS)");
                this.getPRedefinedList.Add(23, "BROJ PASOŠA (DOMAĆE FIZIČKO LICE)");
            }
        }
        /// <summary>
        /// Context data dependent
        /// </summary>
        public IDictionary<int, string> GetPRedefinedList
        {
            // Returns the live dictionary rather than a copy, so a caller that changes it changes
            // this instance's list.
            get { return getPRedefinedList; }
            
        }
        /// <summary>
        /// Context data dependent
        /// </summary>
        public bool Mandatory
        {
            // Always true, so the form rejects an empty value unless its two-argument constructor
            // overrides this.
            get { return true; }
        }
        /// <summary>
        /// Context data dependent
        /// </summary>
        public string FormatString
        {
            // Joins the code and the typed value with a colon; for example, 31 and 12345 become
            // "31:12345".
            get { return "{0}:{1}"; }
        }
    }
}
