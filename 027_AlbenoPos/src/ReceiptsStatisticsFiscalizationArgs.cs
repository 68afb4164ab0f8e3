/*
 * Captures receipt details from a draft, a partner proxy and a loyalty card at construction, then
 * copies them into a ReceiptsStatistics through Set.
 */
using System;

using Albeno.Pos.UI.Forms;

using Albeno.Pos.Devices;
namespace Albeno.Pos
{
    internal class ReceiptsStatisticsFiscalizationArgs : IReceiptsStatisticsArgs
    {
        #region Data Members
        private Albeno.Pos.UI.Forms.PartnerInfo partnerInfoOnDocument;
        private Guid pkGuidReceipt = Guid.Empty;
        private DateTime racunZapocet = DateTime.MinValue;
        private string loyaltyCard = string.Empty;
        #endregion
        #region Constructors
        /// <summary>
        /// With a null draft every field keeps its default: empty GUID, DateTime.MinValue and no
        /// partner. A non-null draft must contain at least one item, since Items[0] is read.
        /// </summary>
        internal ReceiptsStatisticsFiscalizationArgs(
            Draft draft,
            string _loyaltyCard,
            PartnersProxy partnersProxy)
        {
            if (draft != null)
            {
                pkGuidReceipt = draft.GuidHeaderReceipt;
                
                // The start time is the earlier of the draft creation time and the first item's
                // date, and a finalize time with a year below 9999 replaces it. Example: created
                // 10:05, first item 10:00 and a finalize year of 9999 give 10:00; a finalize time
                // of 10:12 gives 10:12.
                racunZapocet = draft.DateTimeReceiptCreated < draft.Items[0].Date ? draft.DateTimeReceiptCreated : draft.Items[0].Date; ;
                if (draft.DateTimeReceiptFinalize.Year < 9999 ) racunZapocet = draft.DateTimeReceiptFinalize;
                
                if (partnersProxy!=null)
                {
                    try
                    {
                        // Any exception from the proxy is swallowed and leaves the partner unset.
                        if (partnersProxy.PartnersResultProxy.Result != null)
                        {
                            this.partnerInfoOnDocument = new UI.Forms.PartnerInfo(partnersProxy);
                        } 
                    }
                    catch 
                    {
                    }
                }
                // Partner info stored on the draft takes priority over the proxy's.
                if (draft.PartnerInfoOnDocument != null)
                {
                    partnerInfoOnDocument = draft.PartnerInfoOnDocument;
                }
            }
            
            // A null or empty card keeps string.Empty, so Set never writes null.
            if (!string.IsNullOrEmpty(_loyaltyCard))
            {
                loyaltyCard = _loyaltyCard;
            }
        }
        #endregion
        #region IReceiptsStatistics Members
        public void Set(ReceiptsStatistics receiptsStatistics)
        {
            receiptsStatistics.PK_GUID_RECEIPT = pkGuidReceipt;
            receiptsStatistics.ReceiptCreated = racunZapocet;
            receiptsStatistics.LoyaltyCard = loyaltyCard;
            receiptsStatistics.PartnerInfoOnDocument = partnerInfoOnDocument;
        }
        #endregion
    }
}
