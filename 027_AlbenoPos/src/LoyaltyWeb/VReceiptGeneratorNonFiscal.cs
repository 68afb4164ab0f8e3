/*
 * Prints a cash-account slip as a non-fiscal receipt on the fiscal device. Generate builds the
 * receipt model from the draft and formats it through PrepareStringCollection. That method lays
 * out a header block, the partner rows from PartnersCashAccount grouped by flagGroup in the order
 * 1, 2, 4, then the items, VAT and total, and group 3 last. If printing reports an error, an open
 * document on the device is closed so the next job can start.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.Formats;

using VR_API.CLASS_OBJECT;


namespace Albeno.Pos.LoyaltyWeb
{
    class VReceiptGeneratorNonFiscal: IVReceiptGenerator
    {
        private IFiscal fiscal;
        private IFormatStringPad formatStringPad;
        private PartnersCashAccount partnersCashAccount;

        internal VReceiptGeneratorNonFiscal(IFiscal fiscal, PartnersCashAccount partnersCashAccount)
        {
            this.fiscal = fiscal;
            formatStringPad = new FormatStringPad();
            this.partnersCashAccount = partnersCashAccount;
        }

        /// <summary>
        /// Reads the current transaction state into the device before checking HasDocument, so the
        /// check reflects the device rather than a stale value.
        /// </summary>
        private void SkipDocument()
        {
            Logger.Log.Info("Skipping document if necessary.");
            var transactionState = new FiscalTransactionState();
            fiscal.GetFiscalTransactionState(transactionState);
            if (fiscal.HasDocument)
            {
                Logger.Log.Debug("Opened document has been found. Skipping document.");
                fiscal.CloseNonFiscalReceipt();
            }
        }

        public void Generate(Draft draft, Host host)
        {
            // A draft with a zero total prints nothing.
            if (draft.Items.Total == 0)
            {
                return;
            }
            var vAdditional = new PDFVReceiptAdditionalInfo();

            //dodatne informacije GUID(LOYALTY ID-OVI) SI LOYALTY CARD
            vAdditional.SectorId = host.User.Point.Sector.Id.ToString();
            vAdditional.SectorName = host.User.Point.Sector.Name;
            vAdditional.ReceiptTotal = draft.Items.Total;
            // The loyalty points are always sent as "0" from this path.
            vAdditional.LoyaltyPoint = "0";
            vAdditional.GUIDReceipt = draft.GuidHeaderReceipt;
            var generatorString = new GenerateReceiptStringCollection();
            var receipt = generatorString.SetStringCollection(draft, host);

            receipt.AdditionalInfo = vAdditional;

            var receiptsStatistics = new ReceiptsStatistics();
            var collection = PrepareStringCollection(receipt);
            // Only a non-null error triggers the cleanup of an open document.
            var error = fiscal.PrintNonFiscalReceipt(receiptsStatistics, collection);
            if (error != null)
            {
                SkipDocument();
            }
        }

        /// <summary>
        /// Every line width comes from the device cast to FiscalBase, so a fiscal object of any
        /// other type throws InvalidCastException here. The title "* GOTOVINSKI RAČUN *" is 20
        /// characters, so on 30-column paper it gets 5 spaces on each side.
        /// </summary>
        internal StringCollection PrepareStringCollection(PDFVReceipt vReceipt)
        {
            var collection = new StringCollection();
            collection.Add(new String('*', ((FiscalBase)fiscal).PaperWidth));
            collection.Add(formatStringPad.CenterString("* GOTOVINSKI RAČUN *", ((FiscalBase)fiscal).PaperWidth));
            collection.Add(new String('*', ((FiscalBase)fiscal).PaperWidth));
            // Z1
            try
            {
                // Each group loop is wrapped in a catch-all. A missing column or a null table ends
                // that group quietly, and the rest of the slip still prints.
                foreach (DataRow row in partnersCashAccount.GETDATA.Rows)
                {
                    String data = row["podatak"].ToString();
                    // Rows of other groups and rows with empty text are skipped. Long text is
                    // wrapped to the paper width, so one row can become several lines.
                    if (row["flagGroup"].ToString() != "1" || String.IsNullOrEmpty(data))
                    {
                        continue;
                    }
                    var lines = WordWrapper.TextSplitter(data, ((FiscalBase)fiscal).PaperWidth);
                    foreach (String item in lines)
                    {
                        collection.Add(item);
                    }
                }
            }
            catch
            {

            }
            collection.Add(new String('*', ((FiscalBase)fiscal).PaperWidth));
           
            // Z2
            try
            {
                foreach (DataRow row in partnersCashAccount.GETDATA.Rows)
                {
                    String data = row["podatak"].ToString();
                    if (row["flagGroup"].ToString() != "2" || String.IsNullOrEmpty(data))
                    {
                        continue;
                    }
                    var lines = WordWrapper.TextSplitter(data, ((FiscalBase)fiscal).PaperWidth);
                    foreach (String item in lines)
                    {
                        collection.Add(item);
                    }
                }
            }
            catch
            {

            }

             

            collection.Add(new String('*', ((FiscalBase)fiscal).PaperWidth));

            // Z4
            try
            {
                foreach (DataRow row in partnersCashAccount.GETDATA.Rows)
                {
                    String data = row["podatak"].ToString();
                    if (row["flagGroup"].ToString() != "4" || String.IsNullOrEmpty(data))
                    {
                        continue;
                    }
                    var lines = WordWrapper.TextSplitter(data, ((FiscalBase)fiscal).PaperWidth);
                    foreach (String item in lines)
                    {
                        collection.Add(item);
                    }
                }
            }
            catch
            {

            }
            //end zaglavlje
            collection.Add(String.Format("{0,-14}{1,16}", "račun broj:", partnersCashAccount.BrojRacuna));
            // The two-column formats on this line and the one above it are fixed at 14+16 and
            // 10+20, giving 30 characters each whatever the paper width is.
            collection.Add(String.Format("{0,-10}{1,20}", "kasa:", partnersCashAccount.BrojKase));
            collection.Add(new string('-', ((FiscalBase)fiscal).PaperWidth));

            foreach (PDFVReceiptItem item in vReceipt.ReceiptItems)
            {
                collection.Add(item.Name);
                // The left column shows "quantity x price". The right column shows quantity times
                // price, rounded away from zero with the configured decimals, followed by the
                // tariff flag, so 2 x 1.25 shows 2.50. The flag can push the line past 30
                // characters.
                collection.Add(
                    String.Format("{0,-15}{1,15}",
                        item.Quantity.ToString(Albeno.Pos.Formats.Digits.Local) + "x " + item.Price.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull),
                        Decimal.Round(item.Quantity * item.Price, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero).ToString(Devices.ThermalPrinter.RoundDecimalsConfiguration.StringFormatter, Albeno.Pos.Formats.Digits.LocalFull) + " " + item.TarrifFlag
                        )
                );
            }
            collection.Add(new string('=', ((FiscalBase)fiscal).PaperWidth));
            foreach (PDFVReceiptVAT item in vReceipt.VATS)
            {
                collection.Add(
                    String.Format("{0,-15}{1,15}",
                        item.DisplayNear,
                        item.DisplayFar
                        )
                );

            }

            collection.Add(new string('=', ((FiscalBase)fiscal).PaperWidth));
            // The total is formatted with the default formatting of its Amount value, not with the
            // local digit formats used for the items.
            collection.Add(
                String.Format("{0,-16}{1,14}", 
                    "za fakturisanje:", 
                    vReceipt.Total.Amount
                    )
            ); 
            collection.Add(new string('=', ((FiscalBase)fiscal).PaperWidth));
            //Z3
            try
            {
                // The receipt-reference and signature rows of group 3 are placed after the total,
                // at the very end of the slip.
                foreach (DataRow row in partnersCashAccount.GETDATA.Rows)
                {
                    String data = row["podatak"].ToString();
                    if (row["flagGroup"].ToString() != "3" || String.IsNullOrEmpty(data))
                    {
                        continue;
                    }
                    var lines = WordWrapper.TextSplitter(data, ((FiscalBase)fiscal).PaperWidth);
                    foreach (String item in lines)
                    {
                        collection.Add(item);
                    }
                }
            }
            catch
            {

            }
           
            return collection;
        }
    }
}
