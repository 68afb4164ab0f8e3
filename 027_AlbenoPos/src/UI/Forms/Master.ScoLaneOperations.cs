/*
 * Handles self-checkout lane requests on the master form: adding items from plain or scale
 * barcodes, recording or splitting quantities, voiding and re-adding items, building the item and
 * text entries the lane shows, logging the cashier off, fiscal report commands, logon, cash
 * payment, bill void and loyalty card activation. A scanned barcode is decoded into an item code
 * and quantity, looked up through host.Record and recorded on receiptsMaster. A void finds the
 * matching receipt item, deletes it and re-adds any remaining quantity through AddItemCountSCO.
 * Item listing applies the receipt modifiers to a draft, reads the result and then reverses the
 * modifiers. Work that touches controls or the fiscal device runs inside Invoke, which blocks
 * until the UI thread is done, so values set inside the delegate reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Security;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web.Services;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Albeno.Commons.Threading;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Fiscal;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.UI.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Media;
using Albeno.Ixnenor.Cs300.Core;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        /// <summary>
        /// Looks up a scanned barcode and fills the lane's item details without recording anything;
        /// InsertItemSCO does the recording. All out parameters are created before any early
        /// return, so callers always get non-null objects. A non-empty result is an error text and
        /// the outputs then carry no item.
        /// </summary>
        private string AddItemSCO(string barkod, decimal countAdd, out Albeno.Pos.SCO.ItemDetails addItem, out Albeno.Pos.SCO.getItemsDetailsResponceData getItemsDetailsResponceData,
            out ReceiptRecord record, out ReceiptItem receiptItem)
        {
            // Lookup mode handed to host.Record; the 19-digit branch switches it to 4.
            short pair = 2;
            string retval = string.Empty;
            bool checkBarcodeForScales = false;
            // Regular scale barcode: characters 2-6 are the item code and 7-11 the quantity. For
            // "2100123004567" the code is 123 and the raw quantity is 456.
            if (System.Text.RegularExpressions.Regex.IsMatch(barkod, host.Scales.Regular))
            {
                int codeRegular = int.Parse(barkod.Substring(2, 5));
                int qtyRegular = int.Parse(barkod.Substring(7, 5));
                barkod = codeRegular.ToString();
                countAdd = qtyRegular;
                checkBarcodeForScales = true;
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(barkod, host.Scales.RegularSpecial))
            {
                // Special scale barcode: characters 0-6 are the item code and 7-11 the quantity.
                int codeSpecial = int.Parse(barkod.Substring(0, 7));
                int qtySpecial = int.Parse(barkod.Substring(7, 5));
                barkod = codeSpecial.ToString();
                countAdd = qtySpecial;
                checkBarcodeForScales = true;
            }
            else if (Regex.IsMatch(barkod, @"^8[0-9]{18}$"))  // 19 digit barcode
            {
                // The only effect here is pair = 4, so the catch below does not fire.
                try
                {
                    pair = 4;
                }
                catch (ArgumentException)
                {
                    retval = Strings.List[431];
                }
                checkBarcodeForScales = true;
            }

            // Fresh outputs for each call; the record and item are filled by host.Record below.
            addItem = new Albeno.Pos.SCO.ItemDetails();
            getItemsDetailsResponceData = new Albeno.Pos.SCO.getItemsDetailsResponceData();
            record = ReceiptObjectsFactory.Instance.CreateRecord();
            receiptItem = ReceiptObjectsFactory.Instance.CreateItem();
            // retval is only set by the catch above; an early return leaves the outputs empty.
            if (retval.Length > 0)
            {
                return retval;
            }


            // With no quantity from the barcode the shorter overload is used; otherwise the
            // decoded quantity is passed to the host.
            Errors errors = countAdd == 0 ? host.Record(record, receiptItem, pair, 0, barkod, 0) : host.Record(record, receiptItem, pair, 0, barkod, 0, countAdd, 0, 0);
            // For 19-digit barcodes the full scanned code is kept on the item, and countAdd is
            // cleared so the quantity branches below use the prompt count instead.
            if (pair == 4)
            {
                receiptItem.BarcodeOriginal = barkod;
                countAdd = 0;
            }


            // Bit 2 of Flags marks a quantity item. Rescaling only happens for barcodes that
            // carried a quantity (or the 19-digit form); plain barcodes keep the count set by
            // host.Record.
            if ((record.Flags & 2) == 2 /*Flags.Quantity*/ && checkBarcodeForScales)
            {
                // Bit 4 (K flag): the embedded quantity is in thousandths, so 1250 becomes 1.25.
                // Without one, the host count is multiplied by the prompt count and rounded to 3
                // decimals.
                if ((record.Flags & 4) == 4)
                {
                    // K flag
                    receiptItem.Count = countAdd == 0 ? decimal.Round(receiptItem.Count * promptMaster.Count, 3, MidpointRounding.AwayFromZero) : countAdd / 1000;
                }
                else if (posConfiguration.QuantityWeightBarcodes == QuantityWeightBarcodeType.Quantity)
                {
                    // In quantity mode the embedded number is already the piece count.
                    receiptItem.Count = countAdd;
                }
                else if (countAdd == 0)
                {
                    // No embedded number: scale the host count by the prompt count, 3 decimals,
                    // midpoint away from zero.
                    receiptItem.Count = decimal.Round(receiptItem.Count * promptMaster.Count, 3, MidpointRounding.AwayFromZero);
                }
                else
                {
                    // Otherwise the barcode holds an amount, and dividing by price times 10^Digits
                    // gives the quantity. Price 2.50, Digits 2 and raw 500 give 500 / 250 = 2.
                    receiptItem.Count = countAdd / (record.Price * (decimal)Math.Pow(10, host.Scales.Digits));
                }
            }

            // The quantity must be positive and its Fiscals.Count text shorter than six
            // characters; this check is only enforced when the Split setting is on.
            var isQuantityValid = receiptItem.Count > 0 && Fiscals.Count(receiptItem.Count).Length < 6;
            if (!isQuantityValid && posConfiguration.Split == SplitType.Split)
            {
                return "Prodaja artikla nije moguca. Neregularna tezina";
            }


            // errors is null when host.Record found the item. Amounts are sent to the lane as
            // integer cents.
            if (errors == null)
            {
                decimal dCounter = receiptItem.Count;
                // The amount is formatted with two decimals in the local full digit format.
                addItem.itemAmount = receiptItem.Count.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull);
                addItem.itemDescription = record.Fiscal.Name;
                addItem.itemId = record.Ptr.ToString();
                decimal unitCents = (record.Price) * 100;
                // Line total is price times count rounded to 2 decimals away from zero, then taken
                // to cents: 1.235 x 2 = 2.47, giving 247.
                decimal itemCents = (decimal.Round(record.Price * dCounter, 2, MidpointRounding.AwayFromZero)) * 100;
                addItem.itemPrice = (int)itemCents;
                addItem.optionalAmountInfo = "KG";
                addItem.referencePricePerUnit = (int)unitCents;
                // Only a Flags value of exactly 1 reports KG; every other flag combination,
                // including quantity items with more bits set, reports KO.
                addItem.referenceUnit = record.Flags == 1 ? "KG" : "KO";
                // Second rounding pass on the cents. For the line total it changes nothing, since
                // itemCents already came from a 2-decimal value.
                decimal roundedCents = itemCents / 100;
                roundedCents = decimal.Round(roundedCents, 2) * 100;
                addItem.itemPrice = (int)(roundedCents);

                // For the unit price the pass matters: a price of 1.235 first gives (int)123.5 =
                // 123, then banker's rounding to 1.24 gives 124.
                roundedCents = unitCents / 100;
                roundedCents = decimal.Round(roundedCents, 2) * 100;
                addItem.referencePricePerUnit = (int)roundedCents;


                if (record.IsMeasurable == true)
                {
                    // Security weight is the count times 1000, truncated to an int; 0.4567 gives
                    // 456.
                    decimal weight_ = receiptItem.Count * 1000;
                    addItem.securityWeight = (int)weight_;
                }

                if (record.Item18Plus == true)
                {
                    addItem.minimumCustomerAge = 18;
                }

                // Empty string signals a successful lookup to the caller.
                return string.Empty;
            }
            // The host's error text has its diacritics stripped before being joined to the fixed
            // prefix.
            return "Prodaja artikla nije moguca." + getCleanStringNonDiacritics(errors.Message);
        }


        /// <summary>
        /// Records a looked-up item on the receipt. Large quantities with a long fraction are split
        /// into two paired items; everything else goes through OnRecord_SCO. A non-empty result is
        /// the Strings.List text for the error code.
        /// </summary>
        private string InsertItemSCO(decimal countAdd, ReceiptRecord record, ReceiptItem receiptItem, short pair)
        {
            string retval = string.Empty;
            // Replaces the form's shared details object, so earlier detail data is dropped on
            // every insert.
            getItemsDetailsResponceData = new Albeno.Pos.SCO.getItemsDetailsResponceData();

            int error = 0;

            decimal decimalValueOfQuantityChange = countAdd;
            // Casting to int drops the fraction: 12.34567 gives whole part 12 and fraction
            // 0.34567.
            decimal decimalValueWholeNumber = (int)decimalValueOfQuantityChange;
            decimal decimalValueFraction = decimalValueOfQuantityChange - decimalValueWholeNumber;
            // Splitting needs the Split setting and at least 10 units, plus a fraction whose
            // Fiscals.Count text is longer than four characters.
            bool splitAfterTenPieces = posConfiguration.Split == SplitType.Split && decimalValueOfQuantityChange >= 10;
            bool hasFiveDecimals = Fiscals.Count(decimalValueFraction).Length > 4;
            if (splitAfterTenPieces && hasFiveDecimals)
            {
                // Two receipt slots are needed; with capacity 1 or less the insert is refused with
                // error 139.
                if (receiptsMaster.Capacity > 1)
                {
                    // Each half gets the index the other is expected to take: the whole-number
                    // part at Items.Count and the fraction at Items.Count + 1, if OnRecord appends
                    // each in turn. VoidItemSCO follows Pair to find the partner.
                    var item_1 = receiptItem.Copy();
                    receiptItem.Pair = receiptsMaster.Receipt.Items.Count + 1;
                    item_1.Pair = receiptsMaster.Receipt.Items.Count;
                    OnRecord(record, receiptItem, decimalValueWholeNumber, false);
                    OnRecord(record, item_1, countAdd - decimalValueWholeNumber, false);
                }
                else
                {
                    error = 139;
                }
            }
            else
            {
                // The last argument is true only for pair == -1.
                error = OnRecord_SCO(record, receiptItem, countAdd, pair == -1);
            }
            return error > 0 ? Strings.List[error] : string.Empty;
        }


        /// <summary>
        /// Voids a scanned item from the current bill. The first matching item is deleted, and if
        /// the voided quantity is smaller than the item's count, the remainder is recorded again as
        /// a new item. Nothing happens when the bill total is zero or less, and the result is empty
        /// then.
        /// </summary>
        public string VoidItemSCO(string barkod, string amount)
        {
            string retval = string.Empty;
            // Throws on text that is not a decimal in the current culture.
            decimal amountDecimal = Decimal.Parse(amount);
            bool checkBarcodeForScales = false;
            if (receiptsMaster.Receipt.Total > 0)
            {
                //prvo nadji stavku na racunu sa barkodom, ako je merljiva provjeri u koljinu iz poruke barkod+kolicina
                string barkodValue = barkod;
                int billItemsIndex = -1;
                decimal count = 0;

                // The barcode is decoded again on each pass. The scale branches reset
                // amountDecimal from the raw barcode first, so the rescaling below never stacks
                // across items.
                foreach (ReceiptItem item in receiptsMaster.Receipt.Items)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(barkod, host.Scales.Regular))
                    {
                        int codeRegular = int.Parse(barkod.Substring(2, 5));
                        int qtyRegular = int.Parse(barkod.Substring(7, 5));
                        barkodValue = codeRegular.ToString();
                        amountDecimal = qtyRegular;
                        checkBarcodeForScales = true;
                    }
                    else if (System.Text.RegularExpressions.Regex.IsMatch(barkod, host.Scales.RegularSpecial))
                    {
                        int codeSpecial = int.Parse(barkod.Substring(0, 7));
                        int qtySpecial = int.Parse(barkod.Substring(7, 5));
                        barkodValue = codeSpecial.ToString();
                        amountDecimal = qtySpecial;
                        checkBarcodeForScales = true;
                    }

                    // Rescaling mirrors AddItemSCO but uses the receipt item's own count and
                    // price. Only items whose record barcode equals the decoded code and that
                    // carry the quantity flag take part.
                    if (checkBarcodeForScales && item.Record.Barcode == barkodValue && (item.Record.Flags & 2) == 2 /*Flags.Quantity*/)
                    {
                        if ((item.Record.Flags & 4) == 4)
                        {
                            // K flag
                            amountDecimal = amountDecimal == 0 ? decimal.Round(item.Count * promptMaster.Count, 3, MidpointRounding.AwayFromZero) : amountDecimal / 1000;
                        }
                        else if (posConfiguration.QuantityWeightBarcodes != QuantityWeightBarcodeType.Quantity)
                        {
                            amountDecimal = amountDecimal / (item.Record.Price * (decimal)Math.Pow(10, host.Scales.Digits));
                        }
                    }

                    // Tracks the foreach position so the same item can be fetched by index below.
                    billItemsIndex = billItemsIndex + 1;

                    if (item.Record.Barcode == barkodValue)
                    {
                        //da li stavka u bode tekuceg racuna ili je povratnica
                        if (item.DateUser.Year < 2000)
                        {
                            // A whole-number void not larger than the count, or an exact match, is
                            // accepted. Voiding 2 from a count of 5 deletes the item and leaves
                            // count = 3 to be re-added.
                            if ((amountDecimal <= item.Count && Math.Round(amountDecimal) == amountDecimal) || amountDecimal == item.Count)
                            {
                                // ostaje stavka na originalnom racunu
                                count = item.Count - amountDecimal;
                                barkodValue = item.Record.Barcode;

                                ReceiptItem itemVoidSCO = receiptsMaster.Receipt.Items[billItemsIndex];
                                this.Refresh();
                                // 2 when the item has a valid paired index, otherwise 1. If
                                // AddsFree is below this, the controls are reset and nothing is
                                // deleted.
                                int pair = itemVoidSCO.Pair > -1 && itemVoidSCO.Pair < receiptsMaster.Receipt.Items.Count ? 2 : 1;
                                int user = host.User.Ptr;
                                if (receiptsMaster.AddsFree < pair)
                                {
                                    ResetControls();
                                }
                                else
                                {
                                    retval = receiptsMaster.Delete(user, item, true);
                                }

                                // Modifiers are reversed after every delete attempt, successful or
                                // not, before the loop stops.
                                receiptModifiersManager.Reverse();
                                break;
                            }
                            else if ((int)amountDecimal == item.Count)
                            {
                                //two pieces in 1 is recorded
                                int xz = item.Pair;
                                if (xz > -1 && xz < receiptsMaster.Receipt.Items.Count)
                                {
                                    ReceiptItem itemPair = receiptsMaster.Receipt.Items[xz];
                                    this.Refresh();
                                    if (itemPair.Count + item.Count == amountDecimal)
                                    {
                                        int pair = itemPair.Pair > -1 && itemPair.Pair < receiptsMaster.Receipt.Items.Count ? 2 : 1;
                                        int user = host.User.Ptr;
                                        if (receiptsMaster.AddsFree < pair)
                                        {
                                            ResetControls();
                                        }
                                        else
                                        {
                                            retval = receiptsMaster.Delete(user, item, true);
                                        }
                                        receiptModifiersManager.Reverse();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // count stays 0 for an exact void or when nothing matched, so only a partial void
                // re-adds stock.
                if (count > 0)
                {
                    // The remainder is recorded through the normal barcode lookup. Its error text,
                    // if any, replaces the delete result, and the modifiers are re-run after.
                    string retvalAdd = AddItemCountSCO(barkodValue, count, out getItemsDetailsResponceData);
                    if (retvalAdd.Length > 0)
                    {
                        retval = retvalAdd;
                    }
                    ModifierSCO();
                }
            }
            return retval;
        }


        /// <summary>
        /// Records the given item first and then deletes the first current-bill item with the same
        /// barcode. When recover is set with a negative amount, items whose count differs from its
        /// absolute value are skipped.
        /// </summary>
        public string VoidItemRecover(string barkod, string amount, ReceiptRecord record, ReceiptItem receiptitem, bool recover)
        {
            string retval = string.Empty;
            decimal amountDecimal = Decimal.Parse(amount);
            bool checkBarcodeForScales = false;
            string barkodValue = barkod;

            // Runs before the bill total check, so the record happens even when the loop below is
            // skipped.
            OnRecord_SCO(record, receiptitem, amountDecimal, false);

            if (receiptsMaster.Receipt.Total > 0)
            {
                //prvo nadji stavku na racunu sa barkodom, ako je merljiva provjeri u koljinu iz poruke barkod+kolicina
                int billItemsIndex = -1;

                foreach (ReceiptItem item in receiptsMaster.Receipt.Items)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(barkod, host.Scales.Regular))
                    {
                        int codeRegular = int.Parse(barkod.Substring(2, 5));
                        int qtyRegular = int.Parse(barkod.Substring(7, 5));
                        barkodValue = codeRegular.ToString();
                        amountDecimal = qtyRegular;
                        checkBarcodeForScales = true;
                    }
                    else if (System.Text.RegularExpressions.Regex.IsMatch(barkod, host.Scales.RegularSpecial))
                    {
                        int codeSpecial = int.Parse(barkod.Substring(0, 7));
                        int qtySpecial = int.Parse(barkod.Substring(7, 5));
                        barkodValue = codeSpecial.ToString();
                        amountDecimal = qtySpecial;
                        checkBarcodeForScales = true;
                    }

                    if (checkBarcodeForScales && item.Record.Barcode == barkodValue && (item.Record.Flags & 2) == 2 /*Flags.Quantity*/)
                    {
                        if ((item.Record.Flags & 4) == 4)
                        {
                            // K flag
                            amountDecimal = amountDecimal == 0 ? decimal.Round(item.Count * promptMaster.Count, 3, MidpointRounding.AwayFromZero) : amountDecimal / 1000;
                        }
                        else if (posConfiguration.QuantityWeightBarcodes != QuantityWeightBarcodeType.Quantity)
                        {
                            amountDecimal = amountDecimal / (item.Record.Price * (decimal)Math.Pow(10, host.Scales.Digits));
                        }
                    }

                    billItemsIndex = billItemsIndex + 1;

                    if (item.Record.Barcode == barkodValue)
                    {
                        //da li stavka u bode tekuceg racuna ili je povratnica
                        if (item.DateUser.Year < 2000)
                        {
                            // In recover mode only an item whose count equals the amount's
                            // magnitude is deleted: -3 matches a count of 3.
                            if (recover && amountDecimal < 0 && item.Count != Math.Abs(amountDecimal))
                                continue;

                            barkodValue = item.Record.Barcode;

                            ReceiptItem itemVoidSCO = receiptsMaster.Receipt.Items[billItemsIndex];
                            this.Refresh();
                            // Same free-slot check as in VoidItemSCO: 2 for a valid pair index,
                            // otherwise 1.
                            int pair = itemVoidSCO.Pair > -1 && itemVoidSCO.Pair < receiptsMaster.Receipt.Items.Count ? 2 : 1;
                            int user = host.User.Ptr;
                            if (receiptsMaster.AddsFree < pair)
                            {
                                ResetControls();
                            }
                            else
                            {
                                retval = receiptsMaster.Delete(user, item, true);
                            }

                            receiptModifiersManager.Reverse();

                            break;
                        }
                    }
                }
            }
            return retval;
        }


        /// <summary>
        /// Records a quantity of an item by barcode with lookup mode 2. Host lookup errors get
        /// Strings.List[74] on the first line and the host message on the next.
        /// </summary>
        private string AddItemCountSCO(string barkod, decimal count, out Albeno.Pos.SCO.getItemsDetailsResponceData getItemsDetailsResponceData)
        {
            string retval = string.Empty;
            int error = 0;

            getItemsDetailsResponceData = new Albeno.Pos.SCO.getItemsDetailsResponceData();

            ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
            ReceiptItem receiptItem = ReceiptObjectsFactory.Instance.CreateItem();
            Errors errors = host.Record(record, receiptItem, 2, 0, barkod, 0, count, 0, 0);

            if (errors == null)
            {
                // true is passed as the last flag, unlike the pair == -1 test in InsertItemSCO.
                error = OnRecord_SCO(record, receiptItem, count, true);

                return error > 0 ? Strings.List[error] : string.Empty;
            }
            else
            {
                return Strings.List[74] + '\n' + errors.Message;
            }
        }


        /// <summary>
        /// Logs the cashier off from the lane. Refused while the receipt has items or holds;
        /// otherwise the work runs on the UI thread, and the result is empty unless a step reported
        /// a problem.
        /// </summary>
        public string SessionOffSCO()
        {
            string retval = string.Empty;
            if (receiptsMaster.Receipt.Items.Count == 0 && receiptsMaster.Holds == 0)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    if (host.User != null)
                    {
                        Errors errors;
                        // Every step below depends on the host accepting the session close;
                        // otherwise the host's message is returned.
                        if ((errors = host.Sessoff(host.User.Session.Ptr)) == null)
                        {
                            bool success = true;
                            if (host.Server != null)
                            {
                                // When a server is configured, the on-demand request is sent; a
                                // failure is reported but logoff continues, and only the "success"
                                // line on the slip is left out.
                                IRequestOnDemand requestOnDemand = new RequestOnDemandFactory().Create(host, agentIp);
                                if (!requestOnDemand.Request())
                                {
                                    retval = Strings.List[106] + " - " + Strings.List[108];
                                    success = false;
                                }
                            }
                            // Any close mode other than None opens the drawer.
                            // OpenDrawerAndPrintDocument also prints a non-fiscal slip.
                            if (posConfiguration.SessionClose != SessionCloseType.None)
                            {
                                fiscal.Drawer();
                                SkipDocument();


                                if (posConfiguration.SessionClose == SessionCloseType.OpenDrawerAndPrintDocument)
                                {
                                    StringCollection text = new StringCollection();
                                    text.Add(host.User.Point.Sector.Unit.Name);
                                    text.Add(host.User.Point.Sector.Name);
                                    text.Add(host.User.Point.Name);
                                    text.Add(Strings.List[185]);
                                    text.Add(Strings.List[52].ToUpper());
                                    text.Add(Strings.List[185]);
                                    string sessionId = host.User.Session.Id.ToString().ToUpper();
                                    // The session id is printed over two lines of 30 and 6
                                    // characters, so its text must be at least 36 characters long.
                                    text.Add(sessionId.Substring(0, 30));
                                    text.Add(sessionId.Substring(30, 6));
                                    text.Add(string.Empty);
                                    if (success)
                                    {
                                        text.Add(Strings.List[202]);
                                    }
                                    text.Add(DateTime.Now.ToString("dd.MM.yyyy-HH:mm"));
                                    text.Add(Strings.List[185]);
                                    text.Add("[" + host.PosNumber.ToString(CultureInfo.InvariantCulture) + "]");
                                    text.Add(host.User.Name);

                                    // A non-null result from printing leads to another
                                    // SkipDocument call.
                                    if (fiscal.PrintNonFiscalReceipt(null, text) != null)
                                    {
                                        SkipDocument();
                                    }
                                }
                            }
                            // With the temporary-local flag set, every session listed since 1 Jan
                            // 1800 is closed. The flag is then cleared unconditionally.
                            if (Setup.Get("pos.temporaryLocal", 0) == 1)
                            {
                                Finish sessions = new Finish();
                                if ((host.Finish(sessions, new DateTime(1800, 1, 1))) == null)
                                {
                                    foreach (Finish.Session boo in sessions.Sessions)
                                    {
                                        host.Sessoff(boo.Ptr);
                                    }
                                }
                            }
                            Setup.Set("pos.temporaryLocal", 0);
                            buttonLocal.Enabled = true;
                            digitsStart.OnDelete();
                            Ptr = 0;
                            fiscal.Display(Strings.List[117]);
                            secondaryDisplay.Display(Strings.List[117], string.Empty, string.Empty, string.Empty,
                                string.Empty, string.Empty, string.Empty);
                            groupsMaster.List = null;
                            IdleManagerContext.Current.Stop();
                            pageStart.BringToFront();
                            host.User.Groups.Clear();
                            EftLogoff();
                            EftCloseDay();
                            // host.User is cleared last because the lines above still read from
                            // it.
                            host.User = null;
                        }
                        else
                        {
                            retval = errors.Message;
                        }
                    }
                    else
                    {
                        retval = "Ne postoji kasir za odjavu";
                    }
                }));



            }
            else
            {
                // Returned without touching the session when items or holds exist.
                retval = "Postoje stavke računa. Opcija nije dostupa.";
            }

            return retval;
        }

        /// <summary>
        /// Checks credentials against right 12 and returns the rights helper's text unchanged.
        /// </summary>
        public string ValidateFiscalCommandsSCO(string credentials)
        {
            string retval = string.Empty;
            retval = Albeno.Pos.UI.Forms.Rights.ValidateRightsSCO(host, 12, Strings.List[53], credentials);
            return retval;
        }

        /// <summary>
        /// Runs a fiscal command from the lane: X and Z reports, KV timed reports behind right 19,
        /// PZ logoff and PI period report. Matching ignores case, and an unknown command returns an
        /// empty string.
        /// </summary>
        public string ValidateFiscalSCO(string credentials, string commandFiscal, string dateFrom, string dateTo)
        {
            string retval = string.Empty;
            int companyDepartmentId = 0;

            try
            {
                // Company data is loaded only when missing or without a positive department. Any
                // failure, including a null company after the call, leaves the department at 0.
                if (company == null || company.DepartmentId <= 0)
                {
                    company = new CompanyData();
                    host.GetCompanyData(posConfiguration.PosNumber, company);
                }

                companyDepartmentId = company.DepartmentId;

            }
            catch
            {
                companyDepartmentId = 0;
            }

            retval = string.Empty;
            if (commandFiscal.ToUpper() == "X")
            {
                retval = Albeno.Pos.UI.Forms.Reports.OnReportsSCO_X(host, fiscal, agentIp);
            }
            else if (commandFiscal.ToUpper() == "Z")
            {
                retval = Albeno.Pos.UI.Forms.Reports.OnReportsSCO_Z(host, fiscal, agentIp, companyDepartmentId, posConfiguration.Printer.Name);
            }
            else if (commandFiscal.ToUpper().StartsWith("KV"))
            {
                retval = Albeno.Pos.UI.Forms.Rights.ValidateRightsSCO(host, 19, Strings.List[218], credentials);
                // The timed report runs only when the rights check returns text beginning with
                // "#". "KV-" passes true to the report; any other KV command passes false.
                if (retval.Length > 0 && retval.StartsWith("#"))
                {
                    retval = Albeno.Pos.UI.Forms.Reports.OnReportsSCO_OnTimes(host, fiscal, agentIp, commandFiscal.ToUpper() == "KV-");
                }
            }
            else if (commandFiscal.ToUpper() == "PZ")
            {
                // Reuses SessionOffSCO, so the same item and hold checks apply.
                retval = this.SessionOffSCO();
            }
            else if (commandFiscal.ToUpper() == "PI")
            {
                retval = Albeno.Pos.UI.Forms.Reports.OnReportsSCO_Period(fiscal, dateFrom, dateTo);
            }

            return retval;
        }

        /// <summary>
        /// Feeds each password character into the start keypad as if typed, then logs on. Both
        /// steps run on the UI thread, and the call blocks until they finish.
        /// </summary>
        public string LogonSCO(string password)
        {
            string retval = string.Empty;
            this.Invoke(new MethodInvoker(delegate ()
            {
                foreach (char c in password)
                {
                    digitsStart.OnDigit(c);
                }
                retval = passwordStartSCO(password);
            }));
            return retval;
        }

        /// <summary>
        /// Builds the lane's item and text entries from a modified draft of the receipt. When a
        /// barcode matches a receipt record, one matching draft line is set aside as the voided
        /// entry and placed last. totalOriginal sums every line including that one. Any exception
        /// gives "ERROR".
        /// </summary>
        private string OnGetItemsSCO(decimal Storno, string barkod, out Albeno.Pos.SCO.ItemEntry[] itementry, out decimal totalOriginal, out Albeno.Pos.SCO.TextEntry[] textentry)
        {
            string retval = string.Empty;
            itementry = null;
            textentry = null;
            string textStorno = "POPUST/STORNO";
            Albeno.Pos.SCO.TextEntry tt = new Albeno.Pos.SCO.TextEntry();
            totalOriginal = 0;

            try
            {
                // Loyalty coupons and receipt modifiers are applied before drafting so the draft
                // shows discounted prices; ReverseReceipt below undoes the modifiers.
                AddLoyaltyCardValidatorCoupons();


                BillClosingType closingType = BillClosingType.Normal;

                receiptModifiersManager.ModifyReceipt(closingType, receiptsMaster.Receipt);

                Draft draft = receiptsMaster.Draft();

                int eanArtikla = -1;
                try
                {
                    // Finds the EAN of the scanned item. Scale barcodes are matched by their
                    // numeric code part against short record barcodes; other barcodes by exact
                    // text. A failed int.Parse is caught and leaves -1, so no line is set aside.
                    foreach (ReceiptRecord receiptRecord in receiptsMaster.Receipt.Records)
                    {
                        string recordBarcode = receiptRecord.Barcode;
                        if (Regex.IsMatch(barkod, host.Scales.Regular) && recordBarcode.Length < 6 && int.Parse(barkod.Substring(2, 5)) == int.Parse(recordBarcode))
                        {
                            eanArtikla = receiptRecord.Ean;
                            break;
                        }
                        if (Regex.IsMatch(barkod, host.Scales.RegularSpecial) && recordBarcode.Length < 8 && int.Parse(barkod.Substring(0, 7)) == int.Parse(recordBarcode))
                        {
                            eanArtikla = receiptRecord.Ean;
                            break;
                        }
                        if (recordBarcode == barkod)
                        {
                            eanArtikla = receiptRecord.Ean;
                            break;
                        }
                    }
                }
                catch
                {
                    eanArtikla = -1;
                }

                int countsectionText = -1;
                Albeno.Pos.SCO.ItemEntry vi = null;
                bool eansame = false;

                Errors errors = null;
                errors = ModifyDraft(draft, closingType);
                // Error 207 is tolerated: its message is kept with a "#MSG207#" marker and listing
                // goes on. Any other error stops with Strings.List[894] and the message.
                if (errors != null)
                {
                    if (errors.Ptr != 207)
                    {
                        return Strings.List[894] + ": " + errors.Message;
                    }
                    retval = errors.Message + "#MSG207#";
                }


                int intCounter = 0;
                int itemEntryCount = 0;

                // One slot per draft line. When a voided entry is set aside, the other lines fill
                // all but the last slot and the voided entry takes the last.
                itementry = new Albeno.Pos.SCO.ItemEntry[draft.Items.Count];
                Albeno.Pos.SCO.TextEntry[] aaa = new Albeno.Pos.SCO.TextEntry[draft.Items.Count];


                // For a storno, checks whether the scanned EAN is on the current bill (DateUser
                // year before 2000). If not, the line whose count equals minus the storno amount
                // is picked instead.
                if (Storno > 0)
                {
                    for (int i = 0; i < draft.Items.Count; i++)
                    {

                        if (draft.Items[i].Ean == eanArtikla)
                        {
                            DateTime dt = draft.Items[i].DateUser;

                            if (dt.Year < 2000)
                            {
                                eansame = true;
                                break;
                            }
                        }

                    }
                }


                for (int i = 0; i < draft.Items.Count; i++)
                {

                    // Only the first qualifying line becomes the voided entry; later lines with
                    // the same EAN are listed normally.
                    if ((draft.Items[i].Ean == eanArtikla) && vi == null)
                    {
                        // Storno 2 with no current-bill match picks a line with count -2;
                        // otherwise the first current-bill line with that EAN is picked.
                        if ((Storno > 0 && !eansame) ? draft.Items[i].Count == Storno * (-1) : draft.Items[i].DateUser.Year < 2000)
                        {
                            vi = new Albeno.Pos.SCO.ItemEntry();
                            vi.entryId = itemEntryCount.ToString();
                            vi.itemAmount = draft.Items[i].Count.ToString();
                            vi.itemDescription = draft.Items[i].Fiscal.Name;
                            vi.itemId = draft.Items[i].Ptr.ToString();
                            decimal voidedUnitCents = (draft.Items[i].Fiscal.Price) * 100;
                            decimal voidedItemCents = (decimal.Round(draft.Items[i].Fiscal.Price * draft.Items[i].Count, 2, MidpointRounding.AwayFromZero)) * 100;
                            vi.itemPrice = (int)voidedItemCents;
                            vi.referencePricePerUnit = (int)voidedUnitCents;
                            vi.referenceUnit = draft.Items[i].Flags == 1 ? "KG" : "KO";
                            vi.isVoidable = true;
                            decimal voidedRoundedCents = voidedItemCents / 100;
                            voidedRoundedCents = decimal.Round(voidedRoundedCents, 2) * 100;
                            vi.itemPrice = (int)(voidedRoundedCents);

                            voidedRoundedCents = voidedUnitCents / 100;
                            voidedRoundedCents = decimal.Round(voidedRoundedCents, 2) * 100;
                            vi.referencePricePerUnit = (int)voidedRoundedCents;

                            //ukupan iznos racuna za neobradjene artikle
                            totalOriginal = totalOriginal + decimal.Round(draft.Items[i].Count * draft.Items[i].Fiscal.Price, Albeno.Pos.Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                            // The voided line is left out of the normal sequence and numbering but
                            // still counted in totalOriginal.
                            continue;
                        }

                    }

                    intCounter = intCounter + 1;
                    itemEntryCount = itemEntryCount + 1;

                    Albeno.Pos.SCO.ItemEntry ie = new Albeno.Pos.SCO.ItemEntry();
                    ie.entryId = itemEntryCount.ToString();
                    ie.itemAmount = draft.Items[i].Count.ToString();
                    ie.itemDescription = draft.Items[i].Fiscal.Name;
                    ie.itemId = draft.Items[i].Ptr.ToString();
                    decimal unitCents = (draft.Items[i].Fiscal.Price) * 100;
                    decimal itemCents = (decimal.Round(draft.Items[i].Fiscal.Price * draft.Items[i].Count, 2, MidpointRounding.AwayFromZero)) * 100;
                    ie.itemPrice = (int)itemCents;
                    ie.referencePricePerUnit = (int)unitCents;
                    ie.referenceUnit = draft.Items[i].Flags == 1 ? "KG" : "KO";
                    ie.isVoidable = true;
                    decimal roundedCents = itemCents / 100;
                    roundedCents = decimal.Round(roundedCents, 2) * 100;
                    ie.itemPrice = (int)(roundedCents);

                    roundedCents = unitCents / 100;
                    roundedCents = decimal.Round(roundedCents, 2) * 100;
                    ie.referencePricePerUnit = (int)roundedCents;


                    // Negative lines get a STORNO text entry and can't be voided. Lines priced
                    // differently from a non-zero original price get a POPUST text entry.
                    if (draft.Items[i].Count < 0)
                    {
                        countsectionText = countsectionText + 1;
                        textStorno = "STORNO";
                        tt = new Albeno.Pos.SCO.TextEntry();
                        Albeno.Pos.SCO.MessageJSON ms = new Albeno.Pos.SCO.MessageJSON();
                        ms.translatableTextParams = emptystringJSON;
                        ms.untranslatableText = textStorno;
                        ms.translatableTextKey = string.Empty;
                        tt.message = ms;
                        tt.position = "2";
                        // The text entry takes the current sequence number and the counter moves
                        // on, so the item follows its text. A first line that is negative gets
                        // entryId 1, its text seqNr 1 and its own seqNr 2.
                        tt.seqNr = itemEntryCount;
                        itemEntryCount = itemEntryCount + 1;
                        aaa[countsectionText] = tt;
                        ie.isVoidable = false;
                    }
                    else if (draft.Items[i].Fiscal.Price != draft.Items[i].Fiscal.OriginalPrice && draft.Items[i].Fiscal.OriginalPrice != 0)
                    {
                        countsectionText = countsectionText + 1;
                        textStorno = "POPUST";
                        tt = new Albeno.Pos.SCO.TextEntry();
                        Albeno.Pos.SCO.MessageJSON ms = new Albeno.Pos.SCO.MessageJSON();
                        ms.translatableTextParams = emptystringJSON;
                        ms.untranslatableText = textStorno;
                        ms.translatableTextKey = string.Empty;
                        tt.message = ms;
                        tt.position = "2";
                        tt.seqNr = itemEntryCount;
                        itemEntryCount = itemEntryCount + 1;
                        aaa[countsectionText] = tt;
                    }
                    ie.seqNr = itemEntryCount;
                    //ukupan iznos racuna za neobradjene artikle
                    totalOriginal = totalOriginal + decimal.Round(draft.Items[i].Count * draft.Items[i].Fiscal.Price, Albeno.Pos.Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                    // intCounter counts only normally listed lines, so they fill the array from
                    // index 0 with no gaps.
                    itementry[intCounter - 1] = ie;

                }
                //need to put last because payments are adjusted toward this entry
                if (vi != null)
                {
                    // The voided entry gets the next sequence number and a matching entryId, after
                    // every other entry.
                    itemEntryCount = itemEntryCount + 1;
                    vi.seqNr = itemEntryCount;
                    vi.entryId = itemEntryCount.ToString();
                    itementry[itementry.Length - 1] = vi;
                }
                // Text entries are copied into an array trimmed to the number actually created,
                // and textentry stays null when there were none.
                if (countsectionText > -1)
                {
                    textentry = new Albeno.Pos.SCO.TextEntry[countsectionText + 1];
                    for (int i = 0; i < countsectionText + 1; i++)
                    {
                        textentry[i] = aaa[i];
                    }
                }
                // Undoes the modifiers applied at the start so the live receipt keeps no modifier
                // changes from this listing.
                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);

                var rmIntegration = receiptModifiersManager as IReceiptModifierError;
                // A modifier error recorded during the run replaces any earlier result text.
                if (rmIntegration != null && rmIntegration.ErrorOccurred != null)
                {
                    retval = rmIntegration.ErrorOccurred.Message;
                }
            }
            catch
            {
                retval = "ERROR";
            }

            return retval;
        }

        /// <summary>
        /// Wraps OnGetItemsSCO and then resets the state the listing touched, namely the
        /// unused-barcode check, the receipt modifiers, point items, coupon discounts and the bill
        /// discount choice, whatever the listing returned.
        /// </summary>
        private string GetItemsSCO(decimal Storno, string barkod, out Albeno.Pos.SCO.ItemEntry[] itementry, out decimal totalOriginal, out Albeno.Pos.SCO.TextEntry[] textentry)
         {
            Albeno.Pos.SCO.ItemEntry[] itemmm;
            decimal totalOriginall;
            Albeno.Pos.SCO.TextEntry[] textt;

            string retval = OnGetItemsSCO(Storno, barkod, out itemmm, out totalOriginall, out textt);

            unusedBarcodesChecked = false;
            receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
            pointItems = null;
            pointItemsCouponDiscount.Clear();
            ResetBillDiscountChoice(false);

            itementry = itemmm;
            totalOriginal = totalOriginall;
            textentry = textt;

            return retval;
        }

        /// <summary>
        /// Starts a cash payment from the lane on the UI thread. Where zero print applies, the
        /// payment goes to PaymentCombineSCO_AAA; otherwise the user's rights are checked and the
        /// receipt is sent to the host as a draft. Any exception is caught and dropped, so the
        /// caller gets no result.
        /// </summary>
        private void CashPaySCO_AAA(string sss)
        {
            try
            {
                this.Invoke(new MethodInvoker(delegate ()
                {
                    List<Albeno.Pos.SCO.PaymentTypeSCO> paym = new List<Albeno.Pos.SCO.PaymentTypeSCO>();


                    // The cash entry is appended to the shared PaymentTypeAmount list before any
                    // rights check, so it stays there even if the payment is abandoned.
                    PaymentTypeAmount.Add(new Albeno.Pos.SCO.PaymentTypeSCO(Albeno.Pos.SCO.PaymentsSCO.Cash, 0, string.Empty));

                    if (!fiscal.FlagZeroPrint || host.User.Point.Sector.ZeroPrint == 0)
                    {
                        // A user holding right 18 must still confirm through Permit; others need
                        // RightsUser to grant right 18, and a result of 0 aborts.
                        if ((bool)host.User.Rights[18])
                        {
                            if (!Permit.Show(this, Strings.List[88], Strings.List[89]))
                            {
                                return;
                            }
                        }
                        else if (RightsUser(18, Strings.List[194]) == 0)
                        {
                            return;
                        }
                        Draft draft = receiptsMaster.Draft();


                        Errors errors = null;
                        // An empty draft is not sent to the host, leaves errors null and goes
                        // straight to OnDraft.
                        if (draft.Items.Count > 0)
                        {
                            // The host draft call gets true for the last flag only in the lite
                            // training mode.
                            errors = host.Draft(draft, false, trainingMode == TrainingModeFiscalType.TrainingLite, null);
                        }
                        if (errors == null)
                        {
                            OnDraft(draft);
                            ResetControls();
                        }

                    }
                    else
                    {
                        // The list passed here is empty; the cash entry was added to
                        // PaymentTypeAmount instead.
                        PaymentCombineSCO_AAA(paym);

                    }
                }));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Voids the whole bill on the UI thread, passing the RightsUser result for right 4 to
        /// Reset. Exceptions are caught and dropped.
        /// </summary>
        private void VoidBillSCO_AAA()
        {
            try
            {
                this.Invoke(new MethodInvoker(delegate ()
                {
                    int keyword = RightsUser(4, Strings.List[54]);
                    receiptsMaster.Reset(keyword);
                }));
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Switches the receipt to a new loyalty card: existing validator coupons are removed
        /// first, then the identifier is set and loyalty activated, and the loyalty button takes
        /// the given id.
        /// </summary>
        public void RegisterLoyaltyCardId(string idCard, int buttonId)
        {
            RemoveLoyaltyCardValidatorCoupons();
            receiptsMaster.LoyaltyCustomerIdentifier = idCard;
            ActivateLoyalty(receiptsMaster.LoyaltyCustomerIdentifier);
            buttonLoyalty.Ptr = buttonId;
        }

        /// <summary>
        /// Sets the cash-account flag from the fiscal string helper; a manual tax-number helper
        /// uses the overload without the host. The cash-account button then shows pushed whenever
        /// the flag is not None.
        /// </summary>
        public void SetBottomRightTags(IReceiptFiscalStringHelper receiptStringHelper, string tagString)
        {
            if (receiptStringHelper is ReceiptFiscalParameterPibManual)
            {
                flagCashAccount.SetFlagCashAccount(this, receiptStringHelper);
            }
            else
            {
                flagCashAccount.SetFlagCashAccount(this, host, receiptStringHelper);
            }
            buttonsController.GetButton(AdditionalButtonType.CashAccount).Pushed = flagCashAccount.FlagCashAccount != FlagCashAccountType.None;

            shortcutsMaster.SetBottomRightTag(new SetBottomRightTagHelper(flagCashAccount, tagString));
        }

        /// <summary>
        /// Clears the cash-account flag and the bottom-right tag together.
        /// </summary>
        public void ResetBottomRightTags()
        {
            flagCashAccount.ResetFlagCashAccount();
            shortcutsMaster.ResetBottomRightTag();
        }


        /// <summary>
        /// Turns loyalty off and gives the loyalty button back the id kept by the button choice
        /// modifier.
        /// </summary>
        public void loyaltySCO_1()
        {
            DeactivateLoyalty();
            buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
        }
        public void loyaltySCO_2(string idCard)
        {
            receiptsMaster.LoyaltyCustomerIdentifier = idCard;
            // A SuperCard or GarraNor validator holds the card it identified; the other sectors' lane cards are checked by
            // their number (CheckLoyaltyCardNumberSCO) and leave the validator without one.
            ActivateLoyalty(loyaltyCardValidator.CardNumber ?? idCard);
            buttonLoyalty.Ptr = 427;
        }

        /// <summary>
        /// Identifies a scanned loyalty card and activates it on the receipt. Two sector card types
        /// go through the card validator; the rest check the number in modes 1, 2 and 3, stopping
        /// at the first non-empty answer.
        /// </summary>
        public string loyaltySCO(IScanInputOnPromptSpecial idCard)
        {
            string retval = string.Empty;

            // An already active modifier set is turned off first, so the new card replaces the old
            // one.
            if (receiptModifiersManager.IsActive)
            {
                loyaltySCO_1();
            }

            if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard || host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor)
            {
                retval = getCleanStringNonDiacritics(loyaltyCardValidator.IdentifyReceiptRecover(idCard));
            }
            else
            {
                retval = host.CheckLoyaltyCardNumberSCO(idCard.Buffer, 1);
                if (retval.Length == 0)
                {
                    retval = host.CheckLoyaltyCardNumberSCO(idCard.Buffer, 2);
                }
                if (retval.Length == 0)
                {
                    retval = host.CheckLoyaltyCardNumberSCO(idCard.Buffer, 3);
                }
            }

            // An empty answer, or one starting with "*", activates the card; any other text is
            // returned to the lane without activation.
            if (retval.Length == 0 || retval.StartsWith("*"))
            {
                loyaltySCO_2(idCard.Buffer);
            }

            return retval;
        }

    }
}
