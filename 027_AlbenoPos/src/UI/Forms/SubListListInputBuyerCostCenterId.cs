/*
 * Supplies the optional cost-center document kinds for a given invoice validator type. Embassy and
 * diplomatic types get nine document numbers, the gift voucher type gets the first two, and every
 * other type gets an empty list. The codes reuse numbers that also appear in the buyer id lists,
 * but they live in their own dictionary. Because Mandatory is false, the input form returns an
 * empty Buffer when nothing is typed.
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
    internal class SubListListInputBuyerCostCenterId : IPredefinedListInput
    {
        IDictionary<int, string> getPRedefinedList;

        /// <summary>
        /// Used only by Populate.
        /// </summary>
        InvoiceRequestValidatorType type;

        internal SubListListInputBuyerCostCenterId(InvoiceRequestValidatorType type)
        {
            this.getPRedefinedList = new Dictionary<int, string>();

            this.type = type;

            Populate();
        }
        /// <summary>
        ///  Default property setter and getter values to user's desires 
        /// </summary>
        private void Populate()
        {
            if (type == InvoiceRequestValidatorType.ValidationForDiplomaticWhichNeedDiplomaticBuyerIdBuyerCostCenterId
                || type == InvoiceRequestValidatorType.Embassies
                || type == InvoiceRequestValidatorType.ValidationForEmbassyWhichNeedBuyerIdBuyerCostCenterId)
            {
                this.getPRedefinedList.Add(10, "Broj ZPPPDV");
                this.getPRedefinedList.Add(11, "Broj obrasca operatera za refakciju");

                this.getPRedefinedList.Add(20, "Broj SNPDV");
                this.getPRedefinedList.Add(21, "Broj LNPDV");

                this.getPRedefinedList.Add(30, "Broj PPO-PDV");
                this.getPRedefinedList.Add(31, "Broj ZPPO-PDV");
                this.getPRedefinedList.Add(32, "Broj MPPO-PDV");
                this.getPRedefinedList.Add(33, "Broj IPPO-PDV");

                this.getPRedefinedList.Add(40, "Broj jednonamenskog vaučera (ukoliko ima broj)");
            }
            // This is a separate if from the block above, but the types do not overlap, so codes
            // 10 and 11 are never added twice.
            if (type == InvoiceRequestValidatorType.ValidationForAuslGiftVoucher)
            {
                this.getPRedefinedList.Add(10, "Broj ZPPPDV");
                this.getPRedefinedList.Add(11, "Broj obrasca operatera za refakciju");
            }
        }
        /// <summary>
        /// Context data dependent
        /// </summary>
        public IDictionary<int, string> GetPRedefinedList
        {
            // Returns the live dictionary rather than a copy.
            get { return getPRedefinedList; }

        }
        /// <summary>
        /// Context data dependent
        /// </summary>
        public bool Mandatory
        {
            // False lets the operator leave the cost center empty.
            get { return false; }
        }
        /// <summary>
        /// Context data dependent
        /// </summary>
        public string FormatString
        {
            // Uses the same code:value format as the buyer id list; for example, 20 and 777 give
            // "20:777".
            get { return "{0}:{1}"; }
        }
    }
}
