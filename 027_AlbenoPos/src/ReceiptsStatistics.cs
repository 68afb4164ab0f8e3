/*
 * Serializable record of a finished receipt. It holds counters, the void flag, the receipt GUID,
 * the creation time, the loyalty card, the partner, a corrective reference, a copy flag, and the
 * request and response for the newer invoice fiscalization. SetFiscalizationArgs lets an
 * IReceiptsStatisticsArgs fill the receipt-specific fields. ReceiptsStatisticsFiscalizationArgs
 * copies them from a draft, while ReceiptsStatisticsNoneArgs leaves them untouched.
 * CorrectiveReceipt builds the corrective reference assigned to CorrectiveReceipt.
 */
using System;

using ESIR_API;
using Albeno.Pos.Devices;
using Albeno.Fiscal.Common.FiscalServiceCG;

namespace Albeno.Pos
{
    [Serializable]
    internal class ReceiptsStatistics
    {
        #region Constructors
        /// <summary>
        /// Both constructors set the same defaults (empty GUID, empty loyalty card,
        /// DateTime.MinValue, no corrective reference, not a copy) and differ only in the void
        /// flag.
        /// </summary>
        internal ReceiptsStatistics(bool voidReceipt)
        {
            this.voidReceipt = voidReceipt;
            pk_guid_receipt = Guid.Empty;
            loyaltyCard = string.Empty;
            receiptCreated = DateTime.MinValue;
            corrective = null;
            receiptIsCopy = false;
        }
        internal ReceiptsStatistics()
        {
            voidReceipt = false;
            pk_guid_receipt = Guid.Empty;
            loyaltyCard = string.Empty;
            receiptCreated = DateTime.MinValue;
            corrective = null;
            receiptIsCopy = false;
            
        }
        #endregion
        #region Data Members
        private int all;
        private int receipt;
        private int tag;
        private bool voidReceipt;
        private Guid pk_guid_receipt;
        private string loyaltyCard = string.Empty;
        private DateTime receiptCreated = DateTime.MinValue;
        private CorrectiveInvType corrective;
        private bool receiptIsCopy;
        #endregion
        #region Properties
        public int All
        {
            get { return all; }
            set { all = value; }
        }
        public int Receipt
        {
            get { return receipt; }
            set { receipt = value; }
        }
        public int Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        public bool VoidReceipt
        {
            get { return voidReceipt; }
            set { voidReceipt = value; }
        }
        public Guid PK_GUID_RECEIPT
        {
            get { return pk_guid_receipt; }
            set { pk_guid_receipt = value; }
        }
        public Errors ERROR { get; set; }
        public string LoyaltyCard
        {
            get { return loyaltyCard; }
            set { loyaltyCard = value; }
        }
        public DateTime ReceiptCreated
        {
            get { return receiptCreated; }
            set { receiptCreated = value; }
        }

        public CorrectiveInvType CorrectiveReceipt
        {
            get { return corrective; }
            set { corrective = value; }
        }

        public UI.Forms.PartnerInfo PartnerInfoOnDocument { get; set; }
        #endregion

        /// <summary>
        /// The args object writes into this instance, so which fields change depends on the args
        /// type. The fiscalization args overwrite the GUID, the creation time, the loyalty card and
        /// the partner, even with their default values.
        /// </summary>
        public void SetFiscalizationArgs(IReceiptsStatisticsArgs args)
        {
            args.Set(this);
        }

        public bool ReceiptIsCopy
        {
            get
            {
                return receiptIsCopy;
            }

            set
            {
                receiptIsCopy = value;
            }
        }
        #region Data Members FOR NEW F.R.
        /*******
         FOR NEW FISCAL DEVICE -> INVOICE GENERATOR
         *******/
        // invoice request parameters
        public IInvoiceFiscalizationRequestParameters InvoiceRequestParameters { get; set; }
        // invoice response
        public IInvoiceResponse InvoiceResponse { get; set; }

        public ReceiptFiscalParameter ReceiptFiscalParameter { get; set; }
        #endregion
    }

    [Serializable]
    public class CorrectiveReceipt
    {
        /// <summary>
        /// Builds the corrective reference from the original receipt's identifier and its creation
        /// time; the type is always Item0.
        /// </summary>
        public static CorrectiveInvType GetCorrectiveReceipt(string correctiveID, DateTime originalReceiptCreateDateTime)
        {
            return new CorrectiveInvType()
            {
                Type = CorrectiveInvTypeSType.Item0,
                IICRef = correctiveID,
                IssueDateTime = originalReceiptCreateDateTime
            };
        }
    }
}
