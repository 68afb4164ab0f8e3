/*
 * Carries the results of fraud-management calls back to the caller. ErrorsMScanItems adds a list
 * of item codes to an Errors. In ErrorsFraudManagementScanResponse, the error constructor leaves
 * RescanFault false and Differences empty. The rescan constructors set Error to null, so a null
 * Error tells a rescan result apart from a failure.
 */
using System.Collections.Generic;

namespace Albeno.Pos.LoyaltyWeb {
    internal class ErrorsMScanItems : Errors {
        /// <summary>
        /// A plain error gets an empty list, so Items is never null on this path.
        /// </summary>
        internal ErrorsMScanItems(string error) : base(error) {
            Items = new List<string>();
        }

        /// <summary>
        /// An item list comes with empty error text.
        /// </summary>
        internal ErrorsMScanItems(IList<string> items) : base(string.Empty) {
            Items = items;
        }

        internal IList<string> Items { get; set; }
    }

    internal class ErrorsFraudManagementScanResponse {
        IList<ItemPreview> differences = new List<ItemPreview>();

        internal ErrorsFraudManagementScanResponse(string error) {
            RescanFault = false;
            Error = new Errors(error);
        }

        /// <summary>
        /// Chains to the two-argument constructor with a new empty list, so Differences is not null
        /// here.
        /// </summary>
        internal ErrorsFraudManagementScanResponse(bool rescanFault) : this(rescanFault, new List<ItemPreview>()) { }

        internal ErrorsFraudManagementScanResponse(bool rescanFault, IList<ItemPreview> differences) {
            this.RescanFault = rescanFault;
            this.differences = differences;
            Error = null;
        }
        
        internal bool RescanFault { get; set; }

        internal Errors Error { get; set; }

        internal IList<ItemPreview> Differences { get { return differences; } }
    }
}
