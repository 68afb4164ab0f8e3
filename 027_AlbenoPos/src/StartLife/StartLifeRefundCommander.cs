/*
 * Creates a refund receipt for a Start Life amount tied to an earlier receipt.
 * ExecuteDraftOnRefund loads every returnable line of that receipt from the host. It locates the
 * line whose Ptr equals the configured Start Life item and sets its quantity to the refund amount.
 * It then copies the lines with a positive count, along with the original header data, into a new
 * collection. That collection is inserted through host.Back together with a BacksOnInsertStartLife
 * hook. Skipped cases return null just like success, and only host failures return an Errors
 * object.
 */
using System;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.StartLife
{
    internal class StartLifeRefundCommander: IDraftRefundCommander
    {
        private readonly Host host;
        private readonly long receiptNo;
        private readonly string referenceDocumentFiscal;
        private readonly DateTime referenceDocumentDateFiscal;
        private readonly decimal startLifeAmountRefund;

        /// <summary>
        /// Read once from the point's static items in the constructor and used to recognise the
        /// Start Life line among the returned items.
        /// </summary>
        private readonly int startLifeIdUsluga;

        internal StartLifeRefundCommander(Host host,long receiptNo,string referenceDocumentFiscal,DateTime referenceDocumentDateFiscal, decimal startLifeAmountRefund)
        {
            this.host = host;
            this.receiptNo = receiptNo;
            this.referenceDocumentFiscal = referenceDocumentFiscal;
            this.referenceDocumentDateFiscal = referenceDocumentDateFiscal;
            // Stored as an absolute value, so a negative amount from the caller still produces a
            // positive refund quantity.
            this.startLifeAmountRefund = Math.Abs(startLifeAmountRefund);
            this.startLifeIdUsluga = host.User.Point.StaticItems.GetInteger(StaticItemType.StartLifeIdUsluga);
        }

        public Errors ExecuteDraftOnRefund(IFiscal fiscal)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Start Life transaction returned partial ok. Refund is required: RefundAmount = {0}",
                    startLifeAmountRefund);

                Logger.Log.InfoFormat(
                    "Receipt backs will be generated (reference):  referenceDocumentFiscal: {0},referenceDocumentDateFiscal: {1},receiptNo: {2}",
                    referenceDocumentFiscal, referenceDocumentDateFiscal, receiptNo);
            }

            // No refund and no host call when the amount is zero.
            if (startLifeAmountRefund == 0M)
            {
                return null;
            }

            // Missing fiscal reference or a date before the year 2000 means no refund. Null is
            // returned, so the caller sees no error.
            if (String.IsNullOrEmpty(referenceDocumentFiscal) == true)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Receipt backs is not allowed. Reference document fiscal parameter is required (null or empty)");
                }

                return null;
            }

            if (referenceDocumentDateFiscal.Date.Year < 2000)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Receipt backs is not allowed. Reference document datetime fiscal parameter is required (year is less than 2000)");
                }
                return null;
            }


            var backs = new BackCollection();
            // Load failures are wrapped in a new Errors with Ptr 100. Insert failures below are
            // returned unchanged.
            var errors = host.Back(backs, receiptNo, HostReceiptDraftType.ReceiptBacksAll);

            if (errors != null)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Calling host.Back (get backs all) method generated error: {0}", errors.Message);
                }

                return new Errors(errors.Message) {Ptr = 100};
            }

            bool isStartLifeFound = false;
            // Only the first matching line is changed. The collection total is set to the refund
            // amount itself, not recomputed from the lines.
            foreach (Back back in backs)
            {
                if (back.Ptr == startLifeIdUsluga)
                {
                    back.Count = startLifeAmountRefund;
                    backs.Total = startLifeAmountRefund;

                    isStartLifeFound = true;
                    
                    if (Logger.Log.IsInfoEnabled)
                    {
                        Logger.Log.InfoFormat("Count (quantity) is applied on Back item. Count = {0}", startLifeAmountRefund);
                    }
                    break;
                }
            }

            if (isStartLifeFound == false)
            {
                if (Logger.Log.IsErrorEnabled)
                {
                    Logger.Log.Error(String.Format("There is no item in back collection with ptr = {0}", startLifeIdUsluga));
                }
                // If the receipt has no Start Life line, nothing is refunded and null is returned.
                return null; //THIS REFUND IS WITHOUT START LIFE ITEM IN THE RECEIPT!!!!!
            }




            //collection dustFixer
            var backsDustFixer = new BackCollection();

            // Only lines with a positive count are copied. The new total is the refund amount set
            // in the loop above.
            if (backs.Total > 0M)
            {
                foreach (Back back in backs)
                {
                    if (back.Count > 0)
                    {
                        if (Logger.Log.IsDebugEnabled)
                        {
                            Logger.Log.Debug(String.Format("Backs on partialOk StartLife: id = {0}, item = {1}, count = {2}", back.IdItem,back.Name, back.Count));
                        }

                        backsDustFixer.Add(back);
                    }
                }
                backsDustFixer.Total = backs.Total;
            }

            

            if (backsDustFixer.Total <= 0M)
            {
                return null;
            }

            // Passed to the insert call as the timestamp for the new refund receipt.
            DateTime broker = DateTime.Now; //START LIFE - use with care.
            // These header values are copied from the loaded collection so the inserted refund
            // stays linked to the original receipt.
            backsDustFixer.GuidReceiptHeader = backs.GuidReceiptHeader; //IMPORTANT!
            backsDustFixer.AgentForced = backs.AgentForced; //IMPORTANT!

            backsDustFixer.IKOF = backs.IKOF;

            backsDustFixer.JIKR = backs.JIKR;
            backsDustFixer.PIB = backs.PIB;

            // The Start Life code buffer is left empty on the refund collection.
            backsDustFixer.BufferCodeStartLife = String.Empty;

            backsDustFixer.DatumVremeRef = backs.DatumVremeRef; //IMPORTANT DATUM_CAS kuponaZadrzane polje DT_REF

            backsDustFixer.Datum_ZatvaranjaRacuna = backs.Datum_ZatvaranjaRacuna;              //import for BACKS header

            backsDustFixer.BacksNotAllowedOnReceipt = backs.BacksNotAllowedOnReceipt;
            backsDustFixer.ProfitAppOnBacks = backs.ProfitAppOnBacks;

            // The Start Life hook receives the fiscal device, the filtered collection and the
            // original receipt references. It is registered under StartLifeRefunds so host.Back
            // can invoke it during the insert.
            var backsOnInsertApiItems = new BacksOnInsertApiItemCollection();

            backsOnInsertApiItems.Add(BacksOnInsertApiType.StartLifeRefunds,
                new BacksOnInsertApiItem(BacksOnInsertApiType.StartLifeRefunds,
                    new BacksOnInsertStartLife(fiscal, backsDustFixer, host, receiptNo, referenceDocumentFiscal,
                        referenceDocumentDateFiscal)));

            errors = host.Back(backsDustFixer, broker, backsOnInsertApiItems);

            if (errors != null)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Calling host.Back (insert backs receipt) method generated error: {0}", errors.Message);
                }

                return errors;
            }

            return null;
        }
    }
}
