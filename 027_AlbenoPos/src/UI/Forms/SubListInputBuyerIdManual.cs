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
    internal class SubListInputBuyerIdManual : IPredefinedListInput
    {
        IDictionary<int, string> getPRedefinedList;

        /// <summary>
        /// Unlike SubListInputBuyerId, this list does not depend on a validator type and always
        /// offers every code.
        /// </summary>
        internal SubListInputBuyerIdManual()
        {
            this.getPRedefinedList = new Dictionary<int, string>();

            Populate();
        }
        /// <summary>
        ///  Default property setter and getter values to user's desires 
        /// </summary>
        private void Populate()
        {
            // domestic
            getPRedefinedList.Add(11, "JMBG (DOMAĆE FIZIČKO LICE)");
            // Codes 14 to 16 appear only in this manual list; the type-based list offers 10 for
            // the tax number instead.
            getPRedefinedList.Add(14, "PRAVNO LICE ILI PREDUZETNIK (PIB)");
            getPRedefinedList.Add(15, "FIZIČKO LICE U PDV-u (JMBG)");
            getPRedefinedList.Add(16, "FIZIČKO LICE - NOSILAC PORODIČNOG POLJOPRIVREDNOG GAZDINSTVA");

            // foreign 
            getPRedefinedList.Add(20, "BROJ LIČNE KARTE");
            getPRedefinedList.Add(21, "BROJ IZBEGLIČKE LEGITIMACIJE");
            getPRedefinedList.Add(22, "EBS (STRANO FIZIČKO LICE SA BORAVKOM U RS)");
            getPRedefinedList.Add(23, "BROJ PASOŠA (DOMAĆE FIZIČKO LICE)");

            // Codes 30 to 36 are grouped like the foreign-person codes in SubListInputBuyerId.
            getPRedefinedList.Add(30, "BROJ PASOŠA (STRANO FIZIČKO LICE)");
            getPRedefinedList.Add(31, "BROJ DIPLOMATSKE LEGITIMACIJE");

            getPRedefinedList.Add(32, "BROJ LIČNE KARTE MDK");
            getPRedefinedList.Add(33, "BROJ LIČNE KARTE MNE");
            getPRedefinedList.Add(34, "BROJ LIČNE KARTE ALB");
            getPRedefinedList.Add(35, "BROJ LIČNE KARTE BIH");
            getPRedefinedList.Add(36, "BROJ LIČNE KARTE PO ODLUCI");

            //embassies
            getPRedefinedList.Add(40, "PIB (STRANI)");
        }
        /// <summary>
        /// Context data dependent
        /// </summary>
        public IDictionary<int, string> GetPRedefinedList
        {
            // Entries keep the order they were added in, which is the order shown in the dialog.
            get { return getPRedefinedList; }

        }
        /// <summary>
        /// Context data dependent
        /// </summary>
        public bool Mandatory
        {
            get { return true; }
        }
        /// <summary>
        /// Context data dependent
        /// </summary>
        public string FormatString
        {
            // A key of 20 and a value of AB123 give "20:AB123".
            get { return "{0}:{1}"; }
        }
    }
}
