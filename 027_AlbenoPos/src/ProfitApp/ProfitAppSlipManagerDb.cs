/*
 * Builds the ProfitApp slip text from values the host reads from the database. The constructor
 * asks the host to fill two helpers, one for the receipt and one for a voided receipt, and keeps
 * any error. Slip then returns 32-column lines: an optional location header, an optional void
 * block, the main block and a footer.
 */
using System;
using System.Collections.Specialized;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.ProfitApp
{
    internal class ProfitAppSlipManagerDb : IProfitAppSlipManager
    {
        private Host host;
        private readonly decimal totals;
        /// <summary>
        /// Filled by the host for the current receipt; its Error also records the load result for
        /// the whole slip.
        /// </summary>
        private BacksLocalHelperProfitAppBase backsHelper;
        /// <summary>
        /// Filled for the receipt identified by voidReceiptGuid; a Pk_Id above zero switches on the
        /// void block.
        /// </summary>
        private BacksLocalHelperProfitAppBase backsVoidHelper;

        internal ProfitAppSlipManagerDb(Draft draft, Host host, Guid voidReceiptGuid)
        {
            this.host = host;
            backsHelper = new BacksLocalHelperProfitAppBase();
            backsVoidHelper = new BacksLocalHelperProfitAppBase();
            // Both helpers are loaded in one call; the returned error is not thrown but parked on
            // backsHelper so Slip can refuse to print.
            Errors errors =  host.GetRacunZaglavljeProfitAppOnBacks(draft.GuidHeaderReceipt, backsHelper, voidReceiptGuid, backsVoidHelper);

            // The bill amount comes from the draft items, not from the loaded records.
            totals = draft.Items.Total;
            backsHelper.Error = errors;
        }

        #region FormatoveStampeProfitApp 
        public StringCollection Slip()
        {
            // A load failure yields null rather than a partial slip, so callers must handle a null
            // collection.
            if (backsHelper.Error != null)
            {
                Logger.Log.Error(backsHelper.Error.Message);
                return null;
            }

            StringCollection slip = new StringCollection();
            if (host != null)
            {
                slip.Add(host.User.Point.Sector.Unit.Name);
                slip.Add(host.User.Point.Sector.Name);
                slip.Add(host.User.Point.Name);
            }

            if (backsVoidHelper.Pk_Id > 0)
            {
                // A failure while formatting the void block is logged and swallowed, so the main
                // ProfitApp block still prints.
                try
                {
                    slip.Add(new string('=', 32));

                    slip.Add(new string('*', 32));
                    slip.Add(new string(' ', 6) + "PROFIT  APP" + " - STORNO" + new string(' ', 6));
                    slip.Add(new string('*', 32));

                    // Label and value widths add up to 32, here 19 left-aligned plus 13
                    // right-aligned, matching the 32-character rules.
                    slip.Add(String.Format("{0,-19}{1,13}", "ProfitApp osnovica:", backsVoidHelper.CashBackBase_ProfitApp.ToString("N2", Formats.Digits.LocalFull)));

                    slip.Add(new string('*', 32));
                    slip.Add(new string(' ', 1) + "CASHBACK SREDSTVA" + " - STORNO" + new string(' ', 1));
                    slip.Add(new string('*', 32));

                    slip.Add(String.Format("{0,-20}{1,12}", "Storno povratom:", backsVoidHelper.CashBack_ProfitApp.ToString("N2", Formats.Digits.LocalFull)));

                    // The points line appears only for Payment transactions, here and in the main
                    // block.
                    if (backsVoidHelper.TransactionFlag_ProfitApp == ProfitAppRequestType.Payment)
                        slip.Add(String.Format("{0,-20}{1,12}", "Povrat bodova:", backsVoidHelper.ProfitAppAmount.ToString("N2", Formats.Digits.LocalFull)));

                    slip.Add(new string('=', 32));
                    slip.Add(new string(' ', 32));
                    slip.Add(new string(' ', 32));
                }
                catch (Exception ex)
                {
                    Logger.Log.Error("ProfitAppSlipManagerDb.Slip() ... Partial void (voided profitApp info) ... Exception.Error: ", ex);
                }
            }

            slip.Add(new string('*', 32));
            slip.Add(new string(' ', 11) + "PROFIT APP" + new string(' ', 11));
            slip.Add(new string('*', 32));
            
            string idCode1 = string.Empty;
            string idCode2 = string.Empty;
            // ID codes of up to 28 characters fit right-aligned on the "ID:" line; longer ones
            // leave that line blank and print on their own line, cut to 32 characters. A
            // 30-character code prints whole on the next line, while a 40-character code prints
            // only its first 32.
            if (backsHelper.ID_Code_ProfitApp.Length > 28)
            {
                idCode1 = string.Empty;
                idCode2 = backsHelper.ID_Code_ProfitApp.Length > 32 ? backsHelper.ID_Code_ProfitApp.Substring(0,32) : backsHelper.ID_Code_ProfitApp;
            }
            else
            {
                idCode1 = backsHelper.ID_Code_ProfitApp;
                idCode2 = string.Empty;
            }

            slip.Add(String.Format("{0,-3}{1,29}", "ID:", idCode1));
            if (!string.IsNullOrEmpty(idCode2))
                slip.Add(idCode2);

            slip.Add(String.Format("{0,-13}{1,19}", "Transakcija:", backsHelper.TransactionId_ProfitApp));
            slip.Add(new string(' ', 32));

            slip.Add(String.Format("{0,-16}{1,16}", "Iznos racuna:", totals.ToString("N2", Formats.Digits.LocalFull)));
            slip.Add(String.Format("{0,-19}{1,13}", "ProfitApp osnovica:", backsHelper.CashBackBase_ProfitApp.ToString("N2", Formats.Digits.LocalFull)));

            slip.Add(new string('*', 32));
            slip.Add(new string(' ', 6) + "CASHBACK  SREDSTVA" + new string(' ', 6));
            slip.Add(new string('*', 32));

            slip.Add(String.Format("{0,-20}{1,12}", "Prikupljeno racunom:", backsHelper.CashBack_ProfitApp.ToString("N2", Formats.Digits.LocalFull)));

            if (backsHelper.TransactionFlag_ProfitApp == ProfitAppRequestType.Payment)
                slip.Add(String.Format("{0,-20}{1,12}", "Utroseno placanjem:", backsHelper.ProfitAppAmount.ToString("N2", Formats.Digits.LocalFull)));

            if (host != null)
            {
                slip.Add(new string('*', 32));

                // Prints the point number below its current Receipt value, e.g. PosNumber 3 and
                // Receipt 125 give "[3-124]".
                string posNoReceiptNo = "[" + host.PosNumber + "-" + (host.User.Point.Receipt - 1) + "]";
                slip.Add(posNoReceiptNo);

                slip.Add(host.User.Name);
                // Stamped with the time of printing, not of the transaction.
                slip.Add(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
            }

            return slip;
        }

        #endregion

        public System.Collections.Generic.IList<StringCollection> GenerateSlip()
        {
            return null;
        }

    }//class

}//ns
