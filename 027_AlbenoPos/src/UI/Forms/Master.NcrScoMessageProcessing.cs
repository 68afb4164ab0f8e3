/*
 * Handles one XML request from a self-checkout lane: processNCRCore parses the message, changes
 * the shared receipt and lane state, and writes one or more replies back on the same
 * NetworkStream. Each reply is built as an XML message, turned into bytes by NCR_SCO.PrepareBytes,
 * stored in bytesSent and written only while the stream reports CanWrite. Most requests that
 * change the receipt end by sending a fresh Totals message from TotalsNcrSco. State kept between
 * requests lives in Master fields: ncrScoItemCollection (the lane's items, payments and
 * transaction id), loyaltyCardValidator and the lookup outputs filled by AddItemSCO. A result
 * string from the POS helpers counts as success when it is empty or starts with "*".
 */
namespace Albeno.Pos.UI.Forms
{
    using ESIR_API;
    using Albeno.Displays.Ocd.Client;
    using Albeno.Fiscal.Common;
    using Albeno.Fiscal.Hubie;
    using Albeno.HypercomAsseco;
    using Albeno.IngenicoBull;
    using Albeno.Licensing;
    using Albeno.Pos;
    using Albeno.Pos.Configuration;
    using Albeno.Pos.Devices;
    using Albeno.Pos.Discounts;
    using Albeno.Pos.Formats;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.SCO;
    using Albeno.Pos.UI;
    using Albeno.Pos.UI.Controls;
    using MITAVEL;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Permissions;
    using System.ServiceProcess;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using Digits = Albeno.Pos.Formats.Digits;
    using Errors = Albeno.Pos.Errors;

    internal partial class Master : Base, IManualBillDiscountPerformer, Albeno.Pos.Discounts.IDiscountReporter, Albeno.Pos.Discounts.IDiscountPointItemsExtension, Albeno.Pos.Discounts.IGetCountDiscountPerformer, Albeno.Pos.Discounts.IGetBufferDiscountPerformer
    {
        /// <summary>
        /// The message name is tested by a series of ifs. The first group, from Initialize to
        /// LoyaltyCard, only fills msgNCR or writes its own replies and does not return. Item
        /// always returns. The rest form one if/else-if chain whose last else writes whatever
        /// msgNCR holds at that point, so replies prepared by the first group go out there.
        /// tcpClient is used only to close the connection when the stream can no longer be written.
        /// </summary>
        private void processNCRCore(NetworkStream stream, string message, TcpClient tcpClient)
        {
            try
            {
                // msgNCR starts as an empty message, so the final else still has something to send
                // for a name that fills nothing, such as AdditionalIdentification.
                NcrXmlMessage msgNCR = new NcrXmlMessage();
                NcrXmlParser ncrParser = new NcrXmlParser(message);
                // values holds the XML of an accepted tender. It is built as soon as the payment
                // step succeeds, but it is written only on the success paths near the end of the
                // tender branch.
                string values = string.Empty;
                // Nothing is logged when the parser reports the empty message name.
                if (!ncrParser.isMessage(""))
                {
                    // SignOn and ValidateUserId carry credentials, so their XML is replaced by a
                    // placeholder before it reaches the log. Every other message is logged as
                    // parsed.
                    string receivedXml = (ncrParser.isMessage("SignOn") || ncrParser.isMessage("ValidateUserId")) ? "<credentials omitted>" : ncrParser.GetXML();
                    Albeno.Pos.Logger.Log.InfoFormat("#<<BYNCR >> ({0})", new object[] { "received = " + receivedXml });
                }
                if (ncrParser.isMessage("Initialize"))
                {
                    // The InitializationComplete reply is only prepared here; the final else sends
                    // it. NscScoReseter runs first, so lane state is reset before the lane gets
                    // the answer.
                    msgNCR = MITAVEL.NcrMessages.InitializationCompleteB2("1.0", "LN101", 30000);
                    NscScoReseter();
                }
                if (ncrParser.isMessage("RequestPosState"))
                {
                    // The POS state is always reported as "inactive", whatever the receipt holds.
                    msgNCR = MITAVEL.NcrMessages.PosStateB2("inactive");
                }
                if (ncrParser.isMessage("ValidateUserId"))
                {
                    msgNCR = MITAVEL.NcrMessages.ValidateUserIdB2(ncrParser);
                }
                if (ncrParser.isMessage("AdditionalIdentification"))
                {
                    // The buyer id is stored only when a lane collection exists. No reply is
                    // built, so the final else sends the empty starting message. The Item branch
                    // keeps this id when it clears the collection for a new transaction.
                    string id = ncrParser.GetFieldData("Data", string.Empty);
                    if (ncrScoItemCollection != null)
                    {
                        ncrScoItemCollection.SetBuyerId(id);
                    }
                }
                if (ncrParser.isMessage("SignOn"))
                {
                    // A configured PASSWORD_SCO wins over the request. When it is empty, the
                    // request's Password field is used, or "10" if that field is absent. The
                    // string LogonSCO returns is echoed in the SignOn reply.
                    string password = LogonSCO(this.PASSWORD_SCO.Length > 0 ? this.PASSWORD_SCO : ncrParser.GetFieldData("Password", "10"));
                    msgNCR = MITAVEL.NcrMessages.SignOnOffB2("SignOn", "LN101", password);
                }
                if (ncrParser.isMessage("SignOff"))
                {
                    // Whatever LogOff_SCO returns becomes the password field of the SignOff reply.
                    string password = LogOff_SCO();
                    msgNCR = MITAVEL.NcrMessages.SignOnOffB2("SignOff", "LN101", password);
                }
                if (ncrParser.isMessage("ShuttingDown"))
                {
                    // ShutdownComplete is only prepared here. The final else sends it, sends a
                    // second ShutdownComplete and then calls ShutDownSelf.
                    msgNCR = MITAVEL.NcrMessages.ShutdownCompleteB2();
                }
                if (ncrParser.isMessage("ShutdownRequested"))
                {
                    // ShutdownRequested is answered with ShutDownRequested and the argument "0".
                    // Nothing else happens on the POS side.
                    msgNCR = MITAVEL.NcrMessages.ShutDownRequestedB2("0");
                }
                if (ncrParser.isMessage("LoyaltyCard"))
                {
                    // The account number defaults to empty when the field is missing. It is run
                    // through the same special-input prompt used for item scans.
                    string loyaltyNum = ncrParser.GetFieldData("AccountNumber", "");
                    Albeno.Pos.UI.Paths.ScoPromptOnTextFactory scoOnTextFatory = new Albeno.Pos.UI.Paths.ScoPromptOnTextFactory();
                    IScanInputOnPromptSpecial scanInputLayout = scoOnTextFatory.Create(loyaltyNum, host);
                    // When the prompt answers Yes, its Buffer replaces the scanned number, and the
                    // reply echoes that replacement.
                    if (scanInputLayout.DoPromptLoyaltyRegister() == PromptSpecialRegistration.Yes)
                    {
                        loyaltyNum = scanInputLayout.Buffer;
                    }
                    // loyaltySCO applies the card and returns error text, which the reply carries.
                    // ModifierSCO runs next so the receipt modifiers already include the card when
                    // TotalsNcrSco computes the totals sent two writes later.
                    string errorMessage = loyaltySCO(scanInputLayout);
                    ModifierSCO();
                    msgNCR = MITAVEL.NcrMessages.LoyaltyCardB2(loyaltyNum, errorMessage);
                    // The LoyaltyCard reply and the totals are written here. The message then
                    // falls through the chain to the final else, which writes msgNCR, still the
                    // LoyaltyCard reply, once more.
                    this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "LoyaltyCard");
                    if (stream.CanWrite)
                    {
                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                    }
                    int leftToPay;
                    // leftToPay is not used here; only the bytes of the totals message are sent.
                    this.bytesSent = TotalsNcrSco(out leftToPay, 0).ByteAllMessage;
                    if (stream.CanWrite)
                    {
                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                    }
                }
                // An Item request covers vouchers, coupons, loyalty cards scanned as items and
                // normal articles. Each path writes its own replies, and the branch always returns
                // before the rest of the chain.
                if (ncrParser.isMessage("Item"))
                {
                    bool isCoupon = false;
                    // The lookup fields shared with AddItemSCO, InsertItemSCO and the cover
                    // handling are reset first, so nothing from the previous scan can be read by
                    // this one.
                    this.ItemDetails = new Albeno.Pos.SCO.ItemDetails();
                    this.getItemsDetailsResponceData = new Albeno.Pos.SCO.getItemsDetailsResponceData();
                    this.recordgetItemDetails = null;
                    this.receiptItemgetItemDetails = null;
                    this.errorCoverSCO = string.Empty;
                    string barCodeOnScreen = ncrParser.GetFieldData("UPC", "");
                    int quantityOnScreen;
                    try
                    {
                        string quantityOnScreenString = ncrParser.GetFieldData("Quantity", "");
                        // A quantity of 1 is passed on as 0, the same as a missing or unparsable
                        // quantity. AddItemSCO therefore gets 0 for both, and gets the number
                        // itself only for other values, for example 3.
                        quantityOnScreen = Albeno.Pos.SCO.Converter.Convert2Int(quantityOnScreenString);
                        if (quantityOnScreen == 1)
                        {
                            quantityOnScreen = 0;
                        }
                    }
                    catch
                    {
                        quantityOnScreen = 0;
                    }
                    string errMsg = string.Empty;
                    // Barcodes that start with "6" and are 28 characters long are refused during
                    // item entry. The ItemException numbers the line as Count + 1, or "1" when
                    // there is no collection. The same pattern is accepted later as a Voucher
                    // tender.
                    if (barCodeOnScreen.StartsWith("6") && barCodeOnScreen.Length == 28)
                    {
                        errMsg = "VAUCER je moguce skenirati kada udjete u placanje.";
                        msgNCR = MITAVEL.NcrMessages.ItemExceptionB2(barCodeOnScreen, (ncrScoItemCollection == null) ? "1" : Convert.ToString((int)(ncrScoItemCollection.Count + 1)), errMsg, "1");
                        this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ItemException");
                        if (stream.CanWrite)
                        {
                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                        }
                    }
                    else
                    {
                        // Loyalty-card coupons are added before the coupon test, so KUPONI and the
                        // later totals can see them.
                        this.AddLoyaltyCardValidatorCoupons();
                        // Three barcode shapes count as coupons: starts with "9" and 28
                        // characters, starts with "32" and 28 characters, or starts with "29" and
                        // 13 characters. VoidItem tests the same shapes. KUPONI returns error text
                        // that is empty when the coupon is accepted, and transactionCollectionSCO
                        // is replaced just before the call.
                        if ((barCodeOnScreen.StartsWith("9") && (barCodeOnScreen.Length == 28)) || ((barCodeOnScreen.StartsWith("32") && (barCodeOnScreen.Length == 28)) || ((barCodeOnScreen.Length == 13) && barCodeOnScreen.StartsWith("29"))))
                        {
                            this.transactionCollectionSCO = new Albeno.Pos.SCO.TransactionCollectionSCO();
                            isCoupon = true;
                            errMsg = this.KUPONI(barCodeOnScreen);
                        }
                        // An empty collection with an empty TRANSACTIONID marks the first scan of
                        // a new transaction. The collection, the last expected card amounts and
                        // the rejected online coupons are cleared. A buyer id set by
                        // AdditionalIdentification survives the clear. The transaction id is the
                        // current receipt number, and StartTransaction is written before any item
                        // reply.
                        if (((this.ncrScoItemCollection != null) && (this.ncrScoItemCollection.Count == 0)) && (this.ncrScoItemCollection.TRANSACTIONID == string.Empty))
                        {
                            string buyerId = this.ncrScoItemCollection.BuyerId;
                            this.ncrScoItemCollection.Clear();
                            this.lastTotalsExpectedCardAmounts.Clear();
                            this.rejectedOnlineCoupons.Clear();
                            this.ncrScoItemCollection.SetTransactionId(this.host.User.Point.Receipt.ToString());
                            if (!string.IsNullOrEmpty(buyerId))
                            {
                                this.ncrScoItemCollection.SetBuyerId(buyerId);
                            }
                            msgNCR = MITAVEL.NcrMessages.StartTransactionB2("normal", this.ncrScoItemCollection.TRANSACTIONID);
                            this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "StartTransaction");
                            if (stream.CanWrite)
                            {
                                stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                            }
                        }
                        if (isCoupon)
                        {
                            int numLeftToPay;
                            // A coupon scanned while the lane list is still empty is refused, even
                            // as the first scan of a transaction. Its barcode is also taken off
                            // the receipt's barcode coupons, and any failure of that removal is
                            // ignored.
                            if ((this.ncrScoItemCollection != null) && (this.ncrScoItemCollection.Count == 0))
                            {
                                errMsg = "Skeniranje kupona izvrsite nakon skeniranja artikala, pre naplate";
                                try
                                {
                                    if (barCodeOnScreen.Length > 0)
                                    {
                                        Albeno.Pos.SCO.NCR_SCO.RemoveBarCodeCoupon(this.receiptModifiersManager, this.receiptsMaster.Receipt.BarcodeCoupons, barCodeOnScreen);
                                    }
                                }
                                catch
                                {
                                }
                            }
                            // errMsg comes either from KUPONI or from the empty-list rule above.
                            // In both cases the text is stripped of diacritics and the line is
                            // numbered Count + 1.
                            if (errMsg.Length > 0)
                            {
                                msgNCR = MITAVEL.NcrMessages.ItemExceptionB2(barCodeOnScreen, (this.ncrScoItemCollection.Count + 1).ToString(), getCleanStringNonDiacritics(errMsg), "1");
                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ItemException");
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                            }
                            else
                            {
                                // An accepted coupon is stored twice: as the collection's barcode
                                // coupon and as a zero-price line of quantity 1 numbered Count +
                                // 1. The Coupon reply then uses the new Count as the line number
                                // and is followed by the totals.
                                this.ncrScoItemCollection.SetBarcodeCoupon(barCodeOnScreen);
                                this.ncrScoItemCollection.Add(new Albeno.Pos.SCO.NcrScoItem(barCodeOnScreen, 0, 1M, (this.ncrScoItemCollection.Count + 1)));
                                msgNCR = Albeno.Pos.SCO.NcrMessagesOnClient.CouponB2(barCodeOnScreen, (this.ncrScoItemCollection == null) ? "1" : this.ncrScoItemCollection.Count.ToString(), "0", "Skenirali ste kupon\n" + barCodeOnScreen);
                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "Coupon");
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                                this.bytesSent = TotalsNcrSco(out numLeftToPay, 0).ByteAllMessage;
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                            }
                            // Coupon handling ends here, so a coupon barcode never reaches the
                            // article lookup below.
                            return;
                        }
                        Albeno.Pos.UI.Paths.ScoPromptOnTextFactory scoOnTextFatory = new Albeno.Pos.UI.Paths.ScoPromptOnTextFactory();
                        // Non-coupon barcodes go through the same special-input prompt. A Yes
                        // answer replaces the barcode with the prompt's Buffer before the lookup.
                        IScanInputOnPromptSpecial scanInputLayout = scoOnTextFatory.Create(barCodeOnScreen, host);
                        if (scanInputLayout.DoPromptLoyaltyRegister() == PromptSpecialRegistration.Yes)
                        {
                            barCodeOnScreen = scanInputLayout.Buffer;
                        }
                        // AddItemSCO returns error text, empty when the article is found, and
                        // fills the four shared lookup fields through its out parameters. Every
                        // later step of this branch reads those fields.
                        this.returnValue = AddItemSCO(barCodeOnScreen, quantityOnScreen, out this.ItemDetails, out this.getItemsDetailsResponceData, out this.recordgetItemDetails, out this.receiptItemgetItemDetails);
                        if (this.returnValue.Length > 0)
                        {
                            // A failed lookup is tested as a loyalty card only when there was no
                            // coupon error and no item id came back.
                            // RegexRegisterLoyaltyCheckSco.Validate returning null means the
                            // barcode fits the loyalty pattern.
                            if ((errMsg.Length == 0) && ((this.ItemDetails == null) || (this.ItemDetails.itemId == null)))
                            {
                                Errors error = RegexRegisterLoyaltyCheckSco.Validate(this.host, barCodeOnScreen);
                                if (error == null)
                                {
                                    string errorMessage = loyaltySCO(scanInputLayout);
                                    ModifierSCO();
                                    // An empty result or one starting with "*" is treated as
                                    // success. The text is cleared and the barcode is stored as
                                    // the collection's super card.
                                    if ((errorMessage.Length == 0) || errorMessage.StartsWith("*"))
                                    {
                                        errorMessage = string.Empty;
                                        this.ncrScoItemCollection.SetSuperCard(barCodeOnScreen);
                                    }
                                    // Whenever a super card is already set, loyalty and modifiers
                                    // are applied a second time, even if the first attempt
                                    // returned an error.
                                    if (this.ncrScoItemCollection.SUPER_CARD.Length > 0)
                                    {
                                        loyaltySCO(scanInputLayout);
                                        ModifierSCO();
                                    }
                                    if ((errorMessage.Length == 0) || errorMessage.StartsWith("*"))
                                    {
                                        int numLeftToPay;
                                        // The last argument of LoyaltyCardB2 is true when
                                        // NCR_SCO.RedemptionPoints reports zero points for the
                                        // current validator.
                                        decimal redemptionpoints = NCR_SCO.RedemptionPoints(this.loyaltyCardValidator);
                                        msgNCR = NCR_SCO.LoyaltyCardB2(barCodeOnScreen, errorMessage, redemptionpoints == Decimal.Zero);
                                        this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "LoyaltyCard");
                                        if (stream.CanWrite)
                                        {
                                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                        }
                                        this.bytesSent = TotalsNcrSco(out numLeftToPay, 0).ByteAllMessage;
                                        if (stream.CanWrite)
                                        {
                                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                        }
                                        return;
                                    }
                                    // A loyalty error that starts with "#" is not shown, and the
                                    // lane keeps the AddItemSCO error. Any other loyalty error
                                    // replaces it after its diacritics are removed.
                                    if (!errorMessage.StartsWith("#"))
                                    {
                                        this.returnValue = getCleanStringNonDiacritics(errorMessage);
                                    }
                                }
                            }
                            // A barcode that was not found is refused with line number Count + 1
                            // and flag "1". Refusals of found articles further down use Count and
                            // flag "0".
                            msgNCR = MITAVEL.NcrMessages.ItemExceptionB2(barCodeOnScreen, (this.ncrScoItemCollection.Count + 1).ToString(), this.returnValue, "1");
                            this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ItemException");
                            if (stream.CanWrite)
                            {
                                stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                            }
                        }
                        else
                        {
                            // Quantity is sent in thousandths: a Count of 1.5 becomes 1500, and a
                            // Count of 1 becomes 1000, which ItemSoldQuantity receives as an empty
                            // quantity.
                            int itemPrice = this.ItemDetails.itemPrice;
                            int referencePricePerUnit = Albeno.Pos.SCO.Converter.Convert2Int(this.ItemDetails.referencePricePerUnit);
                            int quantity = (int)(this.receiptItemgetItemDetails.Count * 1000M);
                            // The cover check runs before the insert. Any text it returns blocks
                            // the article and is sent as an ItemException.
                            this.errorCoverSCO = this.OnCoverCheckSCO(this.recordgetItemDetails, this.receiptItemgetItemDetails.Count);
                            if (this.errorCoverSCO.Length > 0)
                            {
                                this.errorCoverSCO = getCleanStringNonDiacritics(this.errorCoverSCO);
                                msgNCR = MITAVEL.NcrMessages.ItemExceptionB2(barCodeOnScreen, this.ncrScoItemCollection.Count.ToString(), this.errorCoverSCO, "0");
                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ItemException");
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                            }
                            else
                            {
                                // InsertItemSCO puts the looked-up record and item on the receipt.
                                // Its result follows the same rule: empty means inserted,
                                // otherwise the text goes to the lane.
                                string insertError = InsertItemSCO(this.receiptItemgetItemDetails.Count, this.recordgetItemDetails, this.receiptItemgetItemDetails, -1);
                                if (insertError.Length > 0)
                                {
                                    insertError = getCleanStringNonDiacritics(insertError);
                                    msgNCR = MITAVEL.NcrMessages.ItemExceptionB2(barCodeOnScreen, this.ncrScoItemCollection.Count.ToString(), insertError, "0");
                                    this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ItemException");
                                    if (stream.CanWrite)
                                    {
                                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                    }
                                }
                                else
                                {
                                    // ModifierSCO runs after a successful insert. The lane line is
                                    // then numbered Count + 1, and the ItemSold message reuses the
                                    // new Count so both sides agree on the line number.
                                    this.ModifierSCO();
                                    this.ncrScoItemCollection.Add(new Albeno.Pos.SCO.NcrScoItem(barCodeOnScreen, itemPrice, this.receiptItemgetItemDetails.Count, (this.ncrScoItemCollection.Count + 1)));
                                    int price = itemPrice;
                                    string itemDescription = MITAVEL.NcrMessages.ConvertUnicodeCharsOver(20, this.ItemDetails.itemDescription);
                                    // The description is passed through
                                    // ConvertUnicodeCharsOver(20, ...). The age-restriction,
                                    // anti-theft and weight-check flags of the record are
                                    // forwarded to the lane unchanged.
                                    this.bytesSent = new Albeno.Pos.SCO.MessageBuilderNCR().ItemSoldQuantity(itemDescription, barCodeOnScreen, referencePricePerUnit.ToString(), this.ncrScoItemCollection.Count.ToString(), this.recordgetItemDetails.Item18Plus, this.recordgetItemDetails.ItemAntiTheftTagSCO, price.ToString(), (quantity == 1000) ? "" : quantity.ToString(), this.recordgetItemDetails.ItemWeightNoCheckSCO);
                                    if (stream.CanWrite)
                                    {
                                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                    }
                                    // When cover handling is enabled and the sold record has a
                                    // Cover, the linked cover article and then an optional
                                    // secondary article are added and announced right after the
                                    // main article. A 100 ms pause comes before each of these
                                    // messages.
                                    if (this.host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableScoCoverHandle) && (this.recordgetItemDetails.Cover != null))
                                    {
                                        Thread.Sleep(100);
                                        // The secondary cover and the cover's pointer and count
                                        // are saved before the shared fields are cleared, because
                                        // the next AddItemSCO overwrites recordgetItemDetails.
                                        Receipt.Cover tmpCoverSaved = this.recordgetItemDetails.CoverSecondary;
                                        int ptr = this.recordgetItemDetails.Cover.Ptr;
                                        // The cast drops any fraction of the cover count: 2.7
                                        // becomes 2.
                                        decimal coverCount = (int)this.recordgetItemDetails.Cover.Count;
                                        this.ItemDetails = new Albeno.Pos.SCO.ItemDetails();
                                        this.getItemsDetailsResponceData = new Albeno.Pos.SCO.getItemsDetailsResponceData();
                                        this.recordgetItemDetails = null;
                                        this.receiptItemgetItemDetails = null;
                                        // These locals share their names with the fields. Names
                                        // without "this." refer to the record loaded by pointer;
                                        // names with "this." refer to what AddItemSCO returns.
                                        ReceiptRecord recordgetItemDetails = ReceiptObjectsFactory.Instance.CreateRecord();
                                        ReceiptItem receiptItemgetItemDetails = ReceiptObjectsFactory.Instance.CreateItem();
                                        // host.Record loads the record that ptr points to into the
                                        // two new objects. A non-null error sends an ItemException
                                        // and returns without a Totals message.
                                        Errors error = this.host.Record(recordgetItemDetails, receiptItemgetItemDetails, 6, ptr, null, 0);
                                        if (error != null)
                                        {
                                            insertError = getCleanStringNonDiacritics(error.Message);
                                            msgNCR = MITAVEL.NcrMessages.ItemExceptionB2(barCodeOnScreen, this.ncrScoItemCollection.Count.ToString(), insertError, "0");
                                            this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ItemException");
                                            if (stream.CanWrite)
                                            {
                                                stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                            }
                                            return;
                                        }
                                        else
                                        {
                                            // The cover article is added by its own barcode with
                                            // the truncated count. CountNotAccepted is set on the
                                            // loaded item before AddItemSCO is called.
                                            receiptItemgetItemDetails.CountNotAccepted = coverCount;
                                            this.returnValue = AddItemSCO(recordgetItemDetails.Barcode, coverCount, out this.ItemDetails, out this.getItemsDetailsResponceData, out this.recordgetItemDetails, out this.receiptItemgetItemDetails);
                                            itemPrice = this.ItemDetails.itemPrice;
                                            referencePricePerUnit = Albeno.Pos.SCO.Converter.Convert2Int(this.ItemDetails.referencePricePerUnit);
                                            quantity = (int)(this.receiptItemgetItemDetails.Count * 1000M);
                                            insertError = InsertItemSCO(this.receiptItemgetItemDetails.Count, this.recordgetItemDetails, this.receiptItemgetItemDetails, -1);
                                            if (insertError.Length > 0)
                                            {
                                                insertError = getCleanStringNonDiacritics(insertError);
                                                msgNCR = MITAVEL.NcrMessages.ItemExceptionB2(barCodeOnScreen, this.ncrScoItemCollection.Count.ToString(), insertError, "0");
                                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ItemException");
                                                if (stream.CanWrite)
                                                {
                                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                                }
                                                return;
                                            }
                                            else
                                            {
                                                this.ModifierSCO();
                                                this.ncrScoItemCollection.Add(new Albeno.Pos.SCO.NcrScoItem(recordgetItemDetails.Barcode, itemPrice, this.receiptItemgetItemDetails.Count, (this.ncrScoItemCollection.Count + 1)));
                                                price = itemPrice;
                                                itemDescription = MITAVEL.NcrMessages.ConvertUnicodeCharsOver(20, this.ItemDetails.itemDescription);
                                                // The cover line is announced with
                                                // ItemSoldQuantityCover and the fixed quantity 1.
                                                // The secondary line below is announced with its
                                                // resolved KOLICINA instead.
                                                this.bytesSent = new Albeno.Pos.SCO.MessageBuilderNCR().ItemSoldQuantityCover(itemDescription, recordgetItemDetails.Barcode, referencePricePerUnit.ToString(), this.ncrScoItemCollection.Count.ToString(), true, this.recordgetItemDetails.ItemAntiTheftTagSCO, 1);
                                                if (stream.CanWrite)
                                                {
                                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                                }
                                                System.Threading.Thread.Sleep(100);
                                                // The secondary article is handled only when the
                                                // sold record had one. Its pointer and truncated
                                                // count replace the cover's values.
                                                if (tmpCoverSaved != null)
                                                {
                                                    ptr = tmpCoverSaved.Ptr;
                                                    coverCount = (int)tmpCoverSaved.Count;
                                                    // The cover's barcode is kept as the parent before
                                                    // the shared fields are cleared. ResolveSecondary
                                                    // receives it together with the secondary barcode
                                                    // and count.
                                                    string barCodeScannedParent = recordgetItemDetails.Barcode;
                                                    this.ItemDetails = new Albeno.Pos.SCO.ItemDetails();
                                                    this.getItemsDetailsResponceData = new Albeno.Pos.SCO.getItemsDetailsResponceData();
                                                    this.recordgetItemDetails = null;
                                                    this.receiptItemgetItemDetails = null;
                                                    recordgetItemDetails = ReceiptObjectsFactory.Instance.CreateRecord();
                                                    receiptItemgetItemDetails = ReceiptObjectsFactory.Instance.CreateItem();
                                                    error = this.host.Record(recordgetItemDetails, receiptItemgetItemDetails, 6, ptr, null, 0);
                                                    if (error != null)
                                                    {
                                                        insertError = getCleanStringNonDiacritics(error.Message);
                                                        msgNCR = MITAVEL.NcrMessages.ItemExceptionB2(barCodeOnScreen, this.ncrScoItemCollection.Count.ToString(), insertError, "0");
                                                        this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ItemException");
                                                        if (stream.CanWrite)
                                                        {
                                                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                                        }
                                                        return;
                                                    }
                                                    else
                                                    {
                                                        // ResolveSecondary returns the lane line to add. A
                                                        // null result, or a KOLICINA of zero or less, skips
                                                        // the secondary without any message.
                                                        Albeno.Pos.SCO.NcrScoItem itemScoNCR = ScoPackagingCoverDecision.ResolveSecondary(this.ncrScoItemCollection, barCodeScannedParent, recordgetItemDetails.Barcode, coverCount);
                                                        if ((itemScoNCR != null) && (itemScoNCR.KOLICINA > Decimal.Zero))
                                                        {
                                                            receiptItemgetItemDetails.CountNotAccepted = itemScoNCR.KOLICINA;
                                                            this.returnValue = AddItemSCO(recordgetItemDetails.Barcode, itemScoNCR.KOLICINA, out this.ItemDetails, out this.getItemsDetailsResponceData, out this.recordgetItemDetails, out this.receiptItemgetItemDetails);
                                                            itemPrice = this.ItemDetails.itemPrice;
                                                            referencePricePerUnit = Albeno.Pos.SCO.Converter.Convert2Int(this.ItemDetails.referencePricePerUnit);
                                                            quantity = (int)(this.receiptItemgetItemDetails.Count * 1000M);
                                                            insertError = InsertItemSCO(this.receiptItemgetItemDetails.Count, this.recordgetItemDetails, this.receiptItemgetItemDetails, -1);
                                                            if (insertError.Length > 0)
                                                            {
                                                                insertError = getCleanStringNonDiacritics(insertError);
                                                                msgNCR = MITAVEL.NcrMessages.ItemExceptionB2(barCodeOnScreen, this.ncrScoItemCollection.Count.ToString(), insertError, "0");
                                                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ItemException");
                                                                if (stream.CanWrite)
                                                                {
                                                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                                                }
                                                                return;
                                                            }
                                                            else
                                                            {
                                                                this.ModifierSCO();
                                                                this.ncrScoItemCollection.Add(new Albeno.Pos.SCO.NcrScoItem(recordgetItemDetails.Barcode, itemPrice, this.receiptItemgetItemDetails.Count, (this.ncrScoItemCollection.Count + 1)));
                                                                price = itemPrice;
                                                                itemDescription = MITAVEL.NcrMessages.ConvertUnicodeCharsOver(20, this.ItemDetails.itemDescription);
                                                                this.bytesSent = new Albeno.Pos.SCO.MessageBuilderNCR().ItemSoldQuantityCover(itemDescription, recordgetItemDetails.Barcode, referencePricePerUnit.ToString(), this.ncrScoItemCollection.Count.ToString(), true, this.recordgetItemDetails.ItemAntiTheftTagSCO, (int)itemScoNCR.KOLICINA);
                                                                if (stream.CanWrite)
                                                                {
                                                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                                                }
                                                                System.Threading.Thread.Sleep(100);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // The totals follow the whole cover sequence. They are
                                        // also sent when no secondary existed or ResolveSecondary
                                        // returned nothing, but not after the error returns above.
                                        int leftToPay = 0;
                                        this.bytesSent = TotalsNcrSco(out leftToPay, 0).ByteAllMessage;
                                        if (stream.CanWrite)
                                        {
                                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                        }
                                    }
                                    else
                                    {
                                        // Without cover handling, or without a Cover on the
                                        // record, the totals follow the ItemSold message directly.
                                        int leftToPay;
                                        this.bytesSent = TotalsNcrSco(out leftToPay, 0).ByteAllMessage;
                                        if (stream.CanWrite)
                                        {
                                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Every Item path ends here or returns earlier, so an Item request never
                    // reaches the final else.
                    return;
                }
                // 2> ChangeItemQuant
                if (ncrParser.isMessage("ChangeItemQuantity"))
                {
                    // UPC identifies the receipt item, and ItemNumber is the lane's line number,
                    // which is only used to update the lane list.
                    string barcodeOnScreen = ncrParser.GetFieldData("UPC", "");
                    string barCodeItemNo = ncrParser.GetFieldData("ItemNumber", "");
                    string quantity = ncrParser.GetFieldData("Quantity", "");
                    string errMsg = string.Empty;
                    decimal itemPrice = Decimal.Zero;
                    decimal itemQuantity = Decimal.Zero;
                    int intItemQuantity = 0;
                    Receipt.Cover cover = null;
                    Receipt.Cover secondItem = null;
                    int ptrForParent = 0;

                    try
                    {
                        // int.Parse allows only whole numbers. "1.5" or an empty field throws,
                        // turns into 0 and is refused by the test below, so the quantity must be a
                        // positive integer.
                        intItemQuantity = int.Parse(quantity);
                        itemQuantity = intItemQuantity;
                    }
                    catch
                    {
                        intItemQuantity = 0;
                        itemQuantity = Decimal.Zero;
                    }
                    if (itemQuantity <= Decimal.Zero)
                    {
                        errMsg = "Kolicina nije dozvoljena (nema vrednost).";
                    }
                    if (errMsg.Length == 0)
                    {
                        bool finded = false;
                        // Only the first receipt item that has Accumulate set, a DateUser year
                        // below 2000, the same barcode and Pair equal to -1 is changed. Later
                        // items with the same barcode are left alone.
                        foreach (ReceiptItem itemRI in this.receiptsMaster.Receipt.Items)
                        {
                            DateTime dt;
                            if (itemRI.Accumulate)
                            {
                                dt = itemRI.DateUser;
                                if (((dt.Year < 2000) && (itemRI.Record.Barcode == barcodeOnScreen)) && (itemRI.Pair == -1))
                                {
                                    // Both the receipt item and its record get the new count.
                                    // Refresh redraws the form, and the record's Ptr is kept to
                                    // find covers linked to it.
                                    itemRI.Count = itemQuantity;
                                    itemRI.Record.Count = itemQuantity;
                                    itemPrice = itemRI.Record.Price;
                                    ptrForParent = itemRI.Record.Ptr;
                                    this.Refresh();
                                    finded = true;
                                    break;
                                }
                            }
                        }
                        if (!finded)
                        {
                            errMsg = "kolicina nije izmenjena, artikal nije pronadjen u listi.";
                        }
                    }
                    // Prices go to the lane in hundredths: a price of 1.99 with quantity 3 gives
                    // 199 and 597. When the item was not found, the price stays zero and both
                    // values are 0.
                    int itemPriceInt = (int)(itemPrice * 100M);
                    int itemTotalPriceInt = (int)((itemPrice * itemQuantity) * 100M);
                    // The reply is sent even on failure, carrying the error text, and it is always
                    // followed by the totals.
                    msgNCR = MITAVEL.NcrMessages.ItemQuantityChangedB2(barcodeOnScreen, barCodeItemNo, intItemQuantity.ToString(), itemPriceInt.ToString(), itemTotalPriceInt.ToString(), errMsg);
                    this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ChangeItemQuantity");
                    if (stream.CanWrite)
                    {
                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                    }
                    int leftToPay;
                    this.bytesSent = TotalsNcrSco(out leftToPay, 0).ByteAllMessage;
                    if (stream.CanWrite)
                    {
                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                    }
                    // This runs after the reply and the totals have been sent, and only when the
                    // receipt item was changed above. The lane list is updated by item
                    // number and barcode.
                    if (errMsg.Length == 0)
                    {
                        this.ncrScoItemCollection.ModifyQuantity(Albeno.Pos.SCO.Converter.Convert2Int(barCodeItemNo), itemQuantity, barcodeOnScreen);
                    }
                    // This scan finds the first receipt item whose Cover pointer equals the
                    // changed record's pointer, and takes that cover and its secondary. When the
                    // quantity change failed, ptrForParent is still 0.
                    foreach (ReceiptItem itemRI in this.receiptsMaster.Receipt.Items)
                    {
                        DateTime dt;
                        if (itemRI.Accumulate)
                        {
                            dt = itemRI.DateUser;
                            if ((((dt.Year < 2000) && (itemRI.Record.Cover != null)) && (itemRI.Record.Cover.Ptr == ptrForParent)) && (itemRI.Pair == -1))
                            {
                                cover = itemRI.Record.Cover;
                                secondItem = itemRI.Record.CoverSecondary;
                                break;
                            }
                        }
                    }
                    // The secondary is added again only when cover handling is enabled and both a
                    // cover and a secondary were found.
                    if ((this.host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableScoCoverHandle) && (secondItem != null)) && (cover != null))
                    {
                        // The receipt is searched for the barcodes at the cover's pointer and at
                        // the secondary's pointer, using the same Accumulate, year and Pair filter
                        // as above.
                        string code_parent_ = string.Empty;
                        string code_secondOne = string.Empty;
                        foreach (ReceiptItem itemRI in this.receiptsMaster.Receipt.Items)
                        {
                            DateTime dt;
                            if (itemRI.Accumulate)
                            {
                                dt = itemRI.DateUser;
                                if (((dt.Year < 2000) && (itemRI.Record.Ptr == cover.Ptr)) && (itemRI.Pair == -1))
                                {
                                    code_parent_ = itemRI.Record.Barcode;
                                    break;
                                }
                            }
                        }
                        foreach (ReceiptItem itemRI in this.receiptsMaster.Receipt.Items)
                        {
                            DateTime dt;
                            if (itemRI.Accumulate)
                            {
                                dt = itemRI.DateUser;
                                if (((dt.Year < 2000) && (itemRI.Record.Ptr == secondItem.Ptr)) && (itemRI.Pair == -1))
                                {
                                    code_secondOne = itemRI.Record.Barcode;
                                    break;
                                }
                            }
                        }
                        // Only the case where the parent is on the receipt but the secondary is
                        // not is repaired here. When both are present, nothing more is sent.
                        if ((!string.IsNullOrEmpty(code_parent_) && string.IsNullOrEmpty(code_secondOne)))
                        {
                            int ptr = secondItem.Ptr;
                            // As in the Item branch, the cast drops any fraction of the
                            // secondary's count before ResolveSecondary uses it.
                            decimal coverCount = (int)secondItem.Count;
                            this.ItemDetails = new Albeno.Pos.SCO.ItemDetails();
                            this.getItemsDetailsResponceData = new Albeno.Pos.SCO.getItemsDetailsResponceData();
                            this.recordgetItemDetails = null;
                            this.receiptItemgetItemDetails = null;
                            ReceiptRecord recordgetItemDetails = ReceiptObjectsFactory.Instance.CreateRecord();
                            ReceiptItem receiptItemgetItemDetails = ReceiptObjectsFactory.Instance.CreateItem();
                            // The secondary record is loaded by pointer. On failure the
                            // ItemException carries the host's message and no extra totals are
                            // sent.
                            Errors error = this.host.Record(recordgetItemDetails, receiptItemgetItemDetails, 6, ptr, null, 0);
                            if (error != null)
                            {
                                errMsg = getCleanStringNonDiacritics(error.Message);
                                msgNCR = MITAVEL.NcrMessages.ItemExceptionB2(barcodeOnScreen, this.ncrScoItemCollection.Count.ToString(), errMsg, "0");
                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ItemException");
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                            }
                            else
                            {
                                // ResolveSecondary gets the changed item's scanned barcode as the
                                // parent. A null or non-positive KOLICINA means nothing is added.
                                Albeno.Pos.SCO.NcrScoItem itemScoNCR = ScoPackagingCoverDecision.ResolveSecondary(this.ncrScoItemCollection, barcodeOnScreen, recordgetItemDetails.Barcode, coverCount);
                                if ((itemScoNCR != null) && (itemScoNCR.KOLICINA > Decimal.Zero))
                                {
                                    receiptItemgetItemDetails.CountNotAccepted = itemScoNCR.KOLICINA;
                                    this.returnValue = AddItemSCO(recordgetItemDetails.Barcode, itemScoNCR.KOLICINA, out this.ItemDetails, out this.getItemsDetailsResponceData, out this.recordgetItemDetails, out this.receiptItemgetItemDetails);
                                    int itemPriceInteger = this.ItemDetails.itemPrice;
                                    int referencePricePerUnit = Albeno.Pos.SCO.Converter.Convert2Int(this.ItemDetails.referencePricePerUnit);
                                    // The insert result is kept in errMsg. On failure the lane
                                    // gets an ItemException numbered with the current Count.
                                    errMsg = InsertItemSCO(this.receiptItemgetItemDetails.Count, this.recordgetItemDetails, this.receiptItemgetItemDetails, -1);
                                    if (errMsg.Length > 0)
                                    {
                                        errMsg = getCleanStringNonDiacritics(errMsg);
                                        msgNCR = MITAVEL.NcrMessages.ItemExceptionB2(barcodeOnScreen, this.ncrScoItemCollection.Count.ToString(), errMsg, "0");
                                        this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ItemException");
                                        if (stream.CanWrite)
                                        {
                                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                        }
                                    }
                                    else
                                    {
                                        this.ModifierSCO();
                                        this.ncrScoItemCollection.Add(new Albeno.Pos.SCO.NcrScoItem(recordgetItemDetails.Barcode, itemPriceInteger, this.receiptItemgetItemDetails.Count, (this.ncrScoItemCollection.Count + 1)));
                                        string itemDescription = MITAVEL.NcrMessages.ConvertUnicodeCharsOver(20, this.ItemDetails.itemDescription);
                                        // The added secondary is announced with its resolved
                                        // KOLICINA, as in the Item branch.
                                        this.bytesSent = new Albeno.Pos.SCO.MessageBuilderNCR().ItemSoldQuantityCover(itemDescription, recordgetItemDetails.Barcode, referencePricePerUnit.ToString(), this.ncrScoItemCollection.Count.ToString(), true, this.recordgetItemDetails.ItemAntiTheftTagSCO, (int)itemScoNCR.KOLICINA);
                                        if (stream.CanWrite)
                                        {
                                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                        }
                                        System.Threading.Thread.Sleep(100);
                                        // The second totals message goes out only after a
                                        // secondary was added. In every other case the totals sent
                                        // right after the quantity reply stay current.
                                        leftToPay = 0;
                                        this.bytesSent = TotalsNcrSco(out leftToPay, 0).ByteAllMessage;
                                        if (stream.CanWrite)
                                        {
                                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (ncrParser.isMessage("EnterTenderMode") || ncrParser.isMessage("ExitTenderMode"))
                {
                    // Both tender-mode messages first add loyalty-card coupons and send the
                    // totals. The result of that totals call decides what follows.
                    this.AddLoyaltyCardValidatorCoupons();
                    int numLeftToPay;
                    Albeno.Pos.SCO.OnTotalsNcrScoResult onTotalsNcrScoResult = TotalsNcrSco(out numLeftToPay, 0);
                    this.bytesSent = onTotalsNcrScoResult.ByteAllMessage;
                    if (stream.CanWrite)
                    {
                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                    }
                    // When entering tender mode and the totals report ScoBenefitPayment, the lane
                    // gets a super card payment exception. RedeemOfferCheck runs and recomputed
                    // totals are sent. The coupon and cover checks below are skipped in that case.
                    if (ncrParser.isMessage("EnterTenderMode") && (onTotalsNcrScoResult.NcrScoErrorType == Albeno.Pos.SCO.OnTotalsNcrScoError.ScoBenefitPayment))
                    {
                        msgNCR = Albeno.Pos.SCO.NCR_SCO.TransactionExceptionSuperCardPaymentExceptionB2(getCleanStringNonDiacritics(onTotalsNcrScoResult.Error));
                        this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "TransactionException");
                        if (stream.CanWrite)
                        {
                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                        }
                        Albeno.Pos.SCO.OnLogger.OnDebugLog("EnterTenderMode on SCO. Entering RedeemOfferCheck --> OnTotalsNcrScoError.ScoBenefitPayment");
                        this.RedeemOfferCheck();
                        onTotalsNcrScoResult = TotalsNcrSco(out numLeftToPay, 0);
                        this.bytesSent = onTotalsNcrScoResult.ByteAllMessage;
                        if (stream.CanWrite)
                        {
                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                        }
                    }
                    else
                    {
                        if (ncrParser.isMessage("EnterTenderMode"))
                        {
                            // The names of barcode coupons not yet used come from
                            // UnUsedBarCodeCouponsNCR. When there are any, an instruction line
                            // marked with "#" is added after them.
                            string unUsedBarCodeCharges = string.Empty;
                            unUsedBarCodeCharges = UnUsedBarCodeCouponsNCR();
                            if (unUsedBarCodeCharges.Length > 0)
                            {
                                unUsedBarCodeCharges = unUsedBarCodeCharges + "#UKONITE KUPONE PRE PLACANJA...\n";
                            }
                            // CoverSCO returns cover-related error text. The coupon text comes
                            // first in the combined message, and one TransactionException carries
                            // both when either is non-empty.
                            string errMsg = this.CoverSCO();
                            string messageOnError = unUsedBarCodeCharges + errMsg;
                            if (messageOnError.Length > 0)
                            {
                                msgNCR = MITAVEL.NcrMessages.TransactionExceptionB2(getCleanStringNonDiacritics(messageOnError), "1");
                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "TransactionException");
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                            }
                            Albeno.Pos.SCO.OnLogger.OnDebugLog("EnterTenderMode on SCO. Entering RedeemOfferCheck");
                            // RedeemOfferCheck runs whether or not an exception was sent. The
                            // totals are then recomputed, so the lane sees the state after
                            // redemption.
                            this.RedeemOfferCheck();
                            onTotalsNcrScoResult = TotalsNcrSco(out numLeftToPay, 0);
                            this.bytesSent = onTotalsNcrScoResult.ByteAllMessage;
                            if (stream.CanWrite)
                            {
                                stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                            }
                            Albeno.Pos.SCO.OnLogger.OnDebugLog("EnterTenderMode on SCO. Leaving RedeemOfferCheck");
                        }
                        else
                        {
                            if (ncrParser.isMessage("ExitTenderMode"))
                            {
                                // Leaving tender mode only deactivates the redeem offer, when one
                                // exists. Apart from the totals already sent, no reply follows.
                                Albeno.Pos.SCO.OnLogger.OnDebugLog(string.Format("ExitTenderMode on SCO. Calling ILoyaltySuperCardRedeemOffer.Deactivate = {0}", (this.ILoyaltySuperCardRedeemOffer != null)));
                                if (this.ILoyaltySuperCardRedeemOffer != null)
                                {
                                    this.ILoyaltySuperCardRedeemOffer.Deactivate(true);
                                }
                                Albeno.Pos.SCO.OnLogger.OnDebugLog("ExitTenderMode on SCO. Entering RedeemOfferCheck");
                            }
                        }
                    }
                }
                else if (ncrParser.isMessage("VoidTransaction") || (ncrParser.isMessage("Device") && (ncrParser.GetFieldData("Key", "") == "Void")))
                {
                    // The transaction id comes from the request's Id field. When that field is
                    // empty, the collection's TRANSACTIONID is used instead.
                    string transactionId = ncrParser.GetFieldData("Id", "");
                    if ((transactionId == string.Empty) && (this.ncrScoItemCollection != null))
                    {
                        transactionId = this.ncrScoItemCollection.TRANSACTIONID;
                    }
                    string errMess = string.Empty;
                    try
                    {
                        if (transactionId != string.Empty)
                        {
                            // The bill is voided first and CashPaySCO_AAA("") runs after it. An
                            // exception from either becomes the error text of the reply instead of
                            // leaving the handler.
                            VoidBillSCO_AAA();
                            CashPaySCO_AAA("");
                        }
                        else
                        {
                            errMess = "Nepoznat id transakcije/storniranje nije moguce";
                        }
                    }
                    catch (Exception exx)
                    {
                        errMess = exx.Message;
                    }
                    // VoidTransaction is always sent with the id that was used, even when it is
                    // empty, together with any error text stripped of diacritics.
                    msgNCR = MITAVEL.NcrMessages.VoidTransactionB2(transactionId, getCleanStringNonDiacritics(errMess));
                    this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "VoidTransaction");
                    if (stream.CanWrite)
                    {
                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                    }
                    // EndTransaction follows VoidTransaction only when the bill was voided.
                    if (errMess.Length == 0)
                    {
                        this.bytesSent = EndTransactionNcrSco(transactionId);
                        if (stream.CanWrite)
                        {
                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                        }
                    }
                }
                else
                {
                    // TenderExceptionReply is read once here. The IDEAPoints case gets its own
                    // branch, and every other reply is handled together with Tender.
                    bool isTenderExceptionReply = ncrParser.isMessage("TenderExceptionReply");
                    if (ncrParser.isMessage("VoidItem"))
                    {
                        string errorMessage = string.Empty;
                        string barcodeOnScreen = ncrParser.GetFieldData("UPC", string.Empty);
                        string barCodeItemNo = ncrParser.GetFieldData("ItemNumber", string.Empty);
                        // Missing-field errors are appended in turn. When both are missing, the
                        // text is "nepoznat barkod, nepoznat redni broj stavke".
                        if (barcodeOnScreen == string.Empty)
                        {
                            errorMessage = errorMessage + "nepoznat barkod";
                        }
                        if ((barCodeItemNo == string.Empty) || (Albeno.Pos.SCO.Converter.Convert2Int(barCodeItemNo) == 0))
                        {
                            errorMessage = errorMessage + ", nepoznat redni broj stavke";
                        }
                        // Coupon barcodes, with the same three shapes as in the Item branch, are
                        // voided even when a field error was recorded. The error is cleared, the
                        // coupon is taken off the receipt and out of the lane list, and
                        // OnDeactivateCoupon is called.
                        if ((barcodeOnScreen.StartsWith("9") && (barcodeOnScreen.Length == 28)) || ((barcodeOnScreen.StartsWith("32") && (barcodeOnScreen.Length == 28)) || ((barcodeOnScreen.Length == 13) && barcodeOnScreen.StartsWith("29"))))
                        {
                            Albeno.Pos.SCO.NCR_SCO.RemoveBarCodeCoupon(this.receiptModifiersManager, this.receiptsMaster.Receipt.BarcodeCoupons, barcodeOnScreen);
                            errorMessage = string.Empty;
                            this.ncrScoItemCollection.Void(Albeno.Pos.SCO.Converter.Convert2Int(barCodeItemNo));
                            OnDeactivateCoupon(barcodeOnScreen, ReceiptItemStatusType.Coupon);
                        }
                        else if (errorMessage.Length == 0)
                        {
                            // The count to void is the quantity held on that lane line, passed to
                            // VoidItemSCO as text. Only on success is the line voided in the
                            // collection and the receipt preview rebuilt.
                            decimal numberOfArticlesToVoid = this.ncrScoItemCollection.GetCount(Albeno.Pos.SCO.Converter.Convert2Int(barCodeItemNo));
                            errorMessage = VoidItemSCO(barcodeOnScreen, numberOfArticlesToVoid.ToString());
                            if (errorMessage.Length == 0)
                            {
                                this.ncrScoItemCollection.Void(Albeno.Pos.SCO.Converter.Convert2Int(barCodeItemNo));
                                this.ReceiptDraftBuilder(BillClosingType.NormalPreview, true, true);
                            }
                        }
                        // ItemVoided is always sent, with the error text when there was one. After
                        // a 100 ms pause the totals follow.
                        msgNCR = MITAVEL.NcrMessages.ItemVoidedB2(barcodeOnScreen, barCodeItemNo, errorMessage);
                        this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ItemVoided");
                        if (stream.CanWrite)
                        {
                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                        }
                        Thread.Sleep(100);
                        int leftToPay;
                        this.bytesSent = TotalsNcrSco(out leftToPay, 0).ByteAllMessage;
                        if (stream.CanWrite)
                        {
                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                        }
                    }
                    else if (isTenderExceptionReply && ncrParser.FieldEqual("TenderType", "IDEAPoints"))
                    {
                        // Points are allowed only when a card was validated and a card-info
                        // response is present. The maximum is scaled to hundredths, so 12.34
                        // becomes 1234.
                        bool scoRedemptionAllowed = false;
                        int maxRedemptionAllowedPoints = 0;
                        if ((this.loyaltyCardValidator != null) && (this.loyaltyCardValidator.LoyaltyCardInfoResponse != null))
                        {
                            scoRedemptionAllowed = true;
                            maxRedemptionAllowedPoints = (int)(this.loyaltyCardValidator.LoyaltyCardInfoResponse.MaximumRedemptionAllowed * 100M);
                        }
                        // Points are redeemed only when the maximum is above zero and the lane's
                        // Confirmation field is "1". Every other answer sends the IDEAPoints
                        // cancel message below.
                        if ((scoRedemptionAllowed && (maxRedemptionAllowedPoints > 0)) && ncrParser.FieldEqual("Confirmation", "1"))
                        {
                            this.loyaltyCardValidator.LoyaltyCardInfoResponse.ScoRedemptionAllowed = true;
                            this.ModifierSCO();
                            // The bonus redemption value, also in hundredths, is passed to
                            // TotalsNcrSco, while the TenderAccepted reply carries the maximum
                            // points. The text of the reply shows the maximum with two decimals.
                            int redemptionValue = (int)(this.loyaltyCardValidator.LoyaltyCardInfoResponse.BonusRedemptionValue * 100M);
                            msgNCR = MITAVEL.NcrMessages.TenderAcceptedB2("IDEAPoints", maxRedemptionAllowedPoints.ToString(), "Iskorisceno bodova: " + this.loyaltyCardValidator.LoyaltyCardInfoResponse.MaximumRedemptionAllowed.ToString("N2", Digits.Neutral));
                            values = msgNCR.GetXML();
                            this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(values, "Tender");
                            if (stream.CanWrite)
                            {
                                stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                            }
                            int leftToPay = 0;
                            Albeno.Pos.SCO.OnTotalsNcrScoResult onTotalsNcrScoResult = this.TotalsNcrSco(out leftToPay, redemptionValue);
                            this.bytesSent = onTotalsNcrScoResult.ByteAllMessage;
                            if (stream.CanWrite)
                            {
                                stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                            }
                            // When the totals report ScoBenefitPayment after redemption, loyalty
                            // is deactivated. The super card exception is then sent, and the
                            // totals are recomputed without redemption, with 500 ms pauses before
                            // each of the two messages.
                            if (onTotalsNcrScoResult.NcrScoErrorType == Albeno.Pos.SCO.OnTotalsNcrScoError.ScoBenefitPayment)
                            {
                                this.DeactivateLoyalty();
                                Thread.Sleep(500);
                                msgNCR = Albeno.Pos.SCO.NCR_SCO.TransactionExceptionSuperCardPaymentExceptionB2(getCleanStringNonDiacritics(onTotalsNcrScoResult.Error));
                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "TransactionException");
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                                Thread.Sleep(500);
                                onTotalsNcrScoResult = this.TotalsNcrSco(out leftToPay, 0);
                                this.bytesSent = onTotalsNcrScoResult.ByteAllMessage;
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                            }
                            return;
                        }
                        msgNCR = Albeno.Pos.SCO.NCR_SCO.TenderExceptionIdeaPointsCancelB2("IDEAPoints");
                        this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "IDEAPoints");
                        if (stream.CanWrite)
                        {
                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                        }
                        return;
                    }
                    else if (ncrParser.isMessage("Tender") || isTenderExceptionReply)
                    {
                        // Every tender starts with a "not supported by configuration" exception
                        // ready to send. Each tender type this code knows clears it, so an unknown
                        // TenderType is answered with that exception.
                        string voucher = string.Empty;
                        string messageAuthOrAbortRequired = string.Empty;
                        int itemId = 0;
                        int itemPrice = 0;
                        string paymentType = string.Empty;
                        Albeno.Pos.SCO.PaymentsSCO payment = Albeno.Pos.SCO.PaymentsSCO.Cash;
                        string amount = ncrParser.GetFieldData("Amount", "0");
                        TenderExceptionData dataForException = new MITAVEL.TenderExceptionData(NCR_SCO.PaymentTypeScoConverter(payment), amount, itemId, itemPrice, "vrsta placanja nije podrzana konfiguracijom", paymentType);
                        try
                        {
                            if (isTenderExceptionReply)
                            {
                                dataForException = null;
                                paymentType = "Credit";
                                payment = Albeno.Pos.SCO.PaymentsSCO.Card;
                                // For a tender exception reply, the current items and payable
                                // amount are read again through GetItemsSCO, which fills
                                // amountAddItems and the other out fields.
                                string errorMessageItemEntry = GetItemsSCO(Decimal.Zero, string.Empty, out this.itemEntryAddItems, out this.amountAddItems, out this.textEntryAddItems);
                                // An error ending in "#MSG207#" deactivates loyalty. It is then
                                // reported as a super card payment exception, followed by the
                                // totals, and no card payment is tried.
                                if ((errorMessageItemEntry.Length > 0) && errorMessageItemEntry.EndsWith("#MSG207#"))
                                {
                                    if (errorMessageItemEntry.EndsWith("#MSG207#"))
                                    {
                                        this.DeactivateLoyalty();
                                    }
                                    msgNCR = Albeno.Pos.SCO.NCR_SCO.TransactionExceptionSuperCardPaymentExceptionB2(getCleanStringNonDiacritics(errorMessageItemEntry));
                                    this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "TransactionException");
                                    if (stream.CanWrite)
                                    {
                                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                    }
                                    int leftToPay = 0;
                                    this.bytesSent = TotalsNcrSco(out leftToPay, 0).ByteAllMessage;
                                    if (stream.CanWrite)
                                    {
                                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                    }
                                    return;
                                }
                                else
                                {
                                    // The card amount is what is still unpaid, in hundredths. For
                                    // example, a total of 100.00 with 30.00 already paid gives
                                    // 10000 - 3000 = 7000. This recomputed value replaces the
                                    // Amount field in the reply.
                                    int amountCash = (int)(this.amountAddItems * 100M);
                                    if ((this.ncrScoItemCollection != null) && (this.ncrScoItemCollection.Count != 0))
                                    {
                                        amountCash -= this.ncrScoItemCollection.TotalTenderPayed();
                                    }
                                    List<Albeno.Pos.SCO.PaymentTypeSCO> payments = new List<Albeno.Pos.SCO.PaymentTypeSCO>();
                                    payments.Add(new Albeno.Pos.SCO.PaymentTypeSCO(Albeno.Pos.SCO.PaymentsSCO.Card, Albeno.Pos.SCO.Converter.Convert2Int(amountCash), string.Empty));
                                    bool cancelReply = ncrParser.GetFieldData("Cancel", "0") == "1";
                                    // The payment goes through PaymentCardSCO with the second
                                    // argument true, as for AssistTender. A successful card result
                                    // is attached to the transaction.
                                    Paids paidCard = cancelReply ? null : PaymentCardSCO(payments, true);
                                    string errorMessage = cancelReply ? string.Empty : paidCard.ERROR_SCO;
                                    amount = amountCash.ToString();
                                    // A reply with Cancel "1" is refused without calling the card
                                    // terminal.
                                    if (!cancelReply && ((errorMessage.Length == 0) || errorMessage.StartsWith("*")))
                                    {
                                        if (this.ncrScoItemCollection != null)
                                        {
                                            this.ncrScoItemCollection.SetPaidsCardToTransaction(paidCard);
                                        }
                                        msgNCR = MITAVEL.NcrMessages.TenderAcceptedB2("AssistTender", amount, "Placanje karticom - rucno");
                                        values = msgNCR.GetXML();
                                    }
                                    else
                                    {
                                        dataForException = new MITAVEL.TenderExceptionData(NCR_SCO.PaymentTypeScoConverter(payment), amount, itemId, itemPrice, errorMessage, paymentType);
                                    }
                                }
                            }
                            else
                            {
                                // Cash is accepted as sent, with no check against the amount due.
                                // The real check happens when the totals show whether anything is
                                // left to pay.
                                if (ncrParser.FieldEqual("TenderType", "Cash"))
                                {
                                    dataForException = null;
                                    paymentType = "Cash";
                                    payment = Albeno.Pos.SCO.PaymentsSCO.Cash;
                                    msgNCR = MITAVEL.NcrMessages.TenderAcceptedB2("Cash", amount, "Gotovina");
                                    values = msgNCR.GetXML();
                                }
                                if (ncrParser.FieldEqual("TenderType", "Credit"))
                                {
                                    dataForException = null;
                                    paymentType = "Credit";
                                    payment = Albeno.Pos.SCO.PaymentsSCO.Card;
                                    // The card amount is checked before the terminal is used. A
                                    // mismatch is refused and sets
                                    // resendTotalsAfterTenderException, so the current totals
                                    // follow the exception.
                                    string errAmount = ValidateCardTenderAmount(Albeno.Pos.SCO.Converter.Convert2Int(amount));
                                    if (errAmount.Length > 0)
                                    {
                                        dataForException = new MITAVEL.TenderExceptionData(NCR_SCO.PaymentTypeScoConverter(payment), amount, itemId, itemPrice, errAmount, paymentType);
                                        resendTotalsAfterTenderException = true;
                                    }
                                    else
                                    {
                                        List<Albeno.Pos.SCO.PaymentTypeSCO> payments = new List<Albeno.Pos.SCO.PaymentTypeSCO>();
                                        payments.Add(new Albeno.Pos.SCO.PaymentTypeSCO(Albeno.Pos.SCO.PaymentsSCO.Card, Albeno.Pos.SCO.Converter.Convert2Int(amount), string.Empty));
                                        // A normal card tender calls PaymentCardSCO with false,
                                        // and AssistTender below calls it with true. In both,
                                        // ERROR_SCO follows the empty-or-"*" success rule.
                                        Paids paidCard = PaymentCardSCO(payments, false);
                                        messageAuthOrAbortRequired = paidCard.ERROR_SCO;
                                        if ((messageAuthOrAbortRequired.Length == 0) || messageAuthOrAbortRequired.StartsWith("*"))
                                        {
                                            if (this.ncrScoItemCollection != null)
                                            {
                                                this.ncrScoItemCollection.SetPaidsCardToTransaction(paidCard);
                                            }
                                            msgNCR = MITAVEL.NcrMessages.TenderAcceptedB2("Credit", amount, "Placanje karticom");
                                            values = msgNCR.GetXML();
                                        }
                                        else
                                        {
                                            dataForException = new MITAVEL.TenderExceptionData(NCR_SCO.PaymentTypeScoConverter(payment), amount, itemId, itemPrice, messageAuthOrAbortRequired, paymentType);
                                        }
                                    }
                                }
                                if (ncrParser.FieldEqual("TenderType", "AssistTender"))
                                {
                                    dataForException = null;
                                    paymentType = "Credit";
                                    payment = Albeno.Pos.SCO.PaymentsSCO.Card;
                                    List<Albeno.Pos.SCO.PaymentTypeSCO> payments = new List<Albeno.Pos.SCO.PaymentTypeSCO>();
                                    payments.Add(new Albeno.Pos.SCO.PaymentTypeSCO(Albeno.Pos.SCO.PaymentsSCO.Card, Albeno.Pos.SCO.Converter.Convert2Int(amount), string.Empty));
                                    Paids paidCard = PaymentCardSCO(payments, true);
                                    messageAuthOrAbortRequired = paidCard.ERROR_SCO;
                                    if ((messageAuthOrAbortRequired.Length == 0) || messageAuthOrAbortRequired.StartsWith("*"))
                                    {
                                        if (this.ncrScoItemCollection != null)
                                        {
                                            this.ncrScoItemCollection.SetPaidsCardToTransaction(paidCard);
                                        }
                                        msgNCR = MITAVEL.NcrMessages.TenderAcceptedB2("AssistTender", amount, "Placanje karticom - rucno");
                                        values = msgNCR.GetXML();
                                    }
                                    else
                                    {
                                        dataForException = new MITAVEL.TenderExceptionData(NCR_SCO.PaymentTypeScoConverter(payment), amount, itemId, itemPrice, messageAuthOrAbortRequired, paymentType);
                                    }
                                }
                                // The first IDEAPoints tender only opens a dialog on the lane. A
                                // zero maximum sends an abort message. Otherwise a dialog shows
                                // the maximum with two decimals and the unit's short currency
                                // name. The lane's TenderExceptionReply is handled by the earlier
                                // IDEAPoints branch.
                                if (ncrParser.FieldEqual("TenderType", "IDEAPoints"))
                                {
                                    decimal maximumRedemptionAllowed = Decimal.Zero;
                                    if ((this.loyaltyCardValidator != null) && (this.loyaltyCardValidator.LoyaltyCardInfoResponse != null))
                                    {
                                        maximumRedemptionAllowed = this.loyaltyCardValidator.LoyaltyCardInfoResponse.MaximumRedemptionAllowed;
                                    }
                                    if (maximumRedemptionAllowed == Decimal.Zero)
                                    {
                                        msgNCR = Albeno.Pos.SCO.NCR_SCO.TenderExceptionIdeaPointsAbortB2("IDEAPoints", getCleanStringNonDiacritics("Placanje bodovima nije dozvoljeno"));
                                    }
                                    else
                                    {
                                        msgNCR = Albeno.Pos.SCO.NCR_SCO.TenderExceptionIdeaPointsDialogB2("IDEAPoints", string.Format("{0} {1}", maximumRedemptionAllowed.ToString("N2", Digits.Neutral), this.host.User.Point.Sector.Unit.CurrencyDisplayShortName));
                                    }
                                    this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "IDEAPoints");
                                    if (stream.CanWrite)
                                    {
                                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                    }
                                    return;
                                }
                                else
                                {
                                    // IDEAManualTender only sends the manual-tender exception and
                                    // returns. No payment is recorded and no totals are sent.
                                    if (ncrParser.FieldEqual("TenderType", "IDEAManualTender"))
                                    {
                                        msgNCR = Albeno.Pos.SCO.NCR_SCO.TenderExceptionManualTenderB2();
                                        this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "IDEAManualTender");
                                        if (stream.CanWrite)
                                        {
                                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                        }
                                        return;
                                    }
                                    else if (ncrParser.FieldEqual("TenderType", "Voucher"))
                                    {
                                        voucher = ncrParser.GetFieldData("UPC", string.Empty);
                                        paymentType = "Cash";
                                        dataForException = null;
                                        // The structure error is the default. It stays in place
                                        // unless the barcode starts with "6" and is 28 characters
                                        // long.
                                        string errorMessage = "Skenirani kupon nije odgovarajuce strukture.";
                                        payment = Albeno.Pos.SCO.PaymentsSCO.Cheque;
                                        int amountVaucher = 0;
                                        if ((voucher.StartsWith("6") && (voucher.Length == 28)))
                                        {
                                            // The limit comes from ChangeRounder, applied to the
                                            // payable amount in hundredths and to what the lane
                                            // already holds as paid. A voucher above that limit is
                                            // refused.
                                            decimal paymentDecimalSelected = this.amountAddItems * 100M;
                                            int valueForPayment = this.ncrScoItemCollection.TotalTenderPayed();
                                            int amountVaucherOk = MITAVEL.NcrMessages.ChangeRounder((int)paymentDecimalSelected, valueForPayment);
                                            try
                                            {
                                                // The voucher value is the four characters at
                                                // positions 9 to 12, times 100. For example "0500"
                                                // gives 50000. Characters that are not digits give
                                                // 0, which is refused as an invalid amount.
                                                amountVaucher = (int.Parse(voucher.Substring(9, 4)) * 100);
                                            }
                                            catch
                                            {
                                                amountVaucher = 0;
                                            }
                                            amount = amountVaucher.ToString();
                                            if (amountVaucher <= 0)
                                            {
                                                dataForException = new MITAVEL.TenderExceptionData(NCR_SCO.PaymentTypeScoConverter(payment), amount, itemId, itemPrice, "Iznos sa vaucera nije validan", paymentType);
                                            }
                                            if (dataForException == null)
                                            {
                                                bool voucherFinded = false;
                                                if (this.ncrScoItemCollection != null)
                                                {
                                                    // A voucher already recorded as a Cheque payment
                                                    // with the same barcode is refused as a duplicate
                                                    // before VAUCER is called.
                                                    foreach (Albeno.Pos.SCO.PaymentTypeSCO pts in this.ncrScoItemCollection.Payments)
                                                    {
                                                        if ((pts.Name == Albeno.Pos.SCO.PaymentsSCO.Cheque) && (pts.Voucher == voucher))
                                                        {
                                                            voucherFinded = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                List<Albeno.Pos.SCO.PaymentTypeSCO> paymentsSco = new List<Albeno.Pos.SCO.PaymentTypeSCO>();
                                                paymentsSco.Add(new Albeno.Pos.SCO.PaymentTypeSCO(Albeno.Pos.SCO.PaymentsSCO.Cheque, amountVaucher, voucher));
                                                if (!voucherFinded)
                                                {
                                                    if (amountVaucher > amountVaucherOk)
                                                    {
                                                        errorMessage = "Iznos vaucera premasuje preostali iznos za placanje";
                                                    }
                                                    else
                                                    {
                                                        // VAUCER applies the voucher on the POS side and
                                                        // returns error text, empty when it succeeds.
                                                        errorMessage = VAUCER(paymentsSco, voucher);
                                                    }
                                                }
                                                else
                                                {
                                                    errorMessage = "Kupon vaucer vec skeniran! (" + voucher + ")";
                                                }
                                                if (errorMessage.Length == 0)
                                                {
                                                    msgNCR = MITAVEL.NcrMessages.TenderAcceptedB2("Voucher", amount, "Placanje vaucerom (" + voucher + ")");
                                                    values = msgNCR.GetXML();
                                                }
                                            }
                                        }
                                        if (errorMessage.Length > 0)
                                        {
                                            dataForException = new MITAVEL.TenderExceptionData(NCR_SCO.PaymentTypeScoConverter(payment), amount, itemId, itemPrice, errorMessage, paymentType);
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // Any exception thrown while a tender is processed becomes a generic
                            // payment-error TenderException. The amount and type known at that
                            // point are kept.
                            dataForException = new MITAVEL.TenderExceptionData(NCR_SCO.PaymentTypeScoConverter(payment), amount, itemId, itemPrice, "greska placanja", paymentType);
                        }
                        if (dataForException != null)
                        {
                            msgNCR = MITAVEL.NcrMessages.TenderExceptionB2(dataForException);
                            this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "TenderException");
                            if (stream.CanWrite)
                            {
                                stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                            }
                            // The totals that were sent last are re-sent only after the card
                            // amount mismatch, and only when they exist. The flag is cleared after
                            // every tender exception, so it cannot carry over to another tender.
                            if (this.resendTotalsAfterTenderException && ((this.lastTotalsMessageBytes != null) && stream.CanWrite))
                            {
                                stream.Write(this.lastTotalsMessageBytes, 0, this.lastTotalsMessageBytes.Length);
                                Albeno.Pos.Logger.Log.Info("Current Totals re-sent after card tender amount mismatch.");
                            }
                            this.resendTotalsAfterTenderException = false;
                        }
                        else
                        {
                            if (this.ncrScoItemCollection != null)
                            {
                                // An accepted tender is added to the lane's payments before the
                                // totals are computed, so leftTotalToPay2 already includes it.
                                this.ncrScoItemCollection.AddPayments(new Albeno.Pos.SCO.PaymentTypeSCO(payment, Albeno.Pos.SCO.Converter.Convert2Int(amount), voucher));
                            }
                            int leftTotalToPay2;
                            byte[] byteTotalNcrSCO = TotalsNcrSco(out leftTotalToPay2, 0).ByteAllMessage;
                            // When nothing is left to pay, the bill is closed at once with the
                            // non-empty payments and any card result stored on the collection.
                            if (leftTotalToPay2 <= 0)
                            {
                                string retAutoEndBill = string.Empty;
                                try
                                {
                                    retAutoEndBill = PaymentCombineSCONew(this.ncrScoItemCollection.RemoveEmptyPayments(), ((this.ncrScoItemCollection != null) && (this.ncrScoItemCollection.PAIDS_CARD != null)) ? this.ncrScoItemCollection.PAIDS_CARD : null);
                                    Albeno.Pos.SCO.OnLogger.OnDebugLog(string.Format("#DEBUG# ENDTRANSACTION on leftToPay <= 0...leftToPay = {0}, error = {1}", leftTotalToPay2, retAutoEndBill));
                                }
                                catch (Exception exx)
                                {
                                    retAutoEndBill = exx.Message;
                                }
                                // A failed close undoes the accepted tender. The payment is
                                // removed, corrected totals are sent, and a TransactionException
                                // says the transaction will be voided automatically after 3
                                // seconds.
                                bool endingTransactionFine = ((retAutoEndBill.Length == 0) || retAutoEndBill.StartsWith("*")) ? true : false;
                                if (!endingTransactionFine)
                                {
                                    dataForException = new MITAVEL.TenderExceptionData(NCR_SCO.PaymentTypeScoConverter(payment), amount, itemId, itemPrice, getCleanStringNonDiacritics(retAutoEndBill), paymentType);
                                    if (this.ncrScoItemCollection != null)
                                    {
                                        this.ncrScoItemCollection.RemovePayments(new Albeno.Pos.SCO.PaymentTypeSCO(payment, Albeno.Pos.SCO.Converter.Convert2Int(amount), voucher));
                                    }
                                    this.bytesSent = TotalsNcrSco(out leftTotalToPay2, 0).ByteAllMessage;
                                    if (stream.CanWrite)
                                    {
                                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                    }
                                    msgNCR = MITAVEL.NcrMessages.TransactionExceptionB2(dataForException.Message + "\nTRANSAKCIJA CE BITI STORNIRANA AUTOMATSKI NAKON 3 SEKUNDE !!!!", "1");
                                    this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "TransactionException");
                                    if (stream.CanWrite)
                                    {
                                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                    }
                                    if (this.ncrScoItemCollection != null)
                                    {
                                        // SetForcedVoid marks the transaction. The next
                                        // ValidateUserId, handled in the final else, voids the
                                        // bill and ends the transaction.
                                        this.ncrScoItemCollection.SetForcedVoid();
                                    }
                                }
                                else
                                {
                                    // On a successful close the tender reply, the totals computed
                                    // before closing and EndTransaction are sent in that order.
                                    this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(values, "Tender");
                                    if (stream.CanWrite)
                                    {
                                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                    }
                                    if (stream.CanWrite)
                                    {
                                        stream.Write(byteTotalNcrSCO, 0, byteTotalNcrSCO.Length);
                                        Albeno.Pos.Logger.Log.InfoFormat("#<<BYPOS >> ({0}) Totals_OnClose", new object[] { "sent = " + Encoding.UTF8.GetString(byteTotalNcrSCO) });
                                    }
                                    this.bytesSent = EndTransactionNcrSco(this.ncrScoItemCollection.TRANSACTIONID);
                                    if (stream.CanWrite)
                                    {
                                        stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                    }
                                }
                            }
                            else
                            {
                                // While money is still due, the tender reply is sent and the
                                // totals are recomputed. The totals computed earlier are not used.
                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(values, "Tender");
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                                this.bytesSent = TotalsNcrSco(out leftTotalToPay2, 0).ByteAllMessage;
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                            }
                        }
                        return;
                    }
                    else if (ncrParser.isMessage("DataNeededReply"))
                    {
                        // "StartFPMsg" in Data.1 asks for the fiscal menu, which is answered with
                        // DataNeededFiscal.
                        if (ncrParser.GetFieldData("Data.1", string.Empty) == "StartFPMsg")
                        {
                            this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(Albeno.Pos.SCO.NCR_SCO.DataNeededFiscalB2().GetXML(), "DataNeededFiscal");
                            if (stream.CanWrite)
                            {
                                stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                            }
                        }
                        string command = ncrParser.GetFieldData("Data.1", string.Empty);
                        // X, Z, KV+, KV- and PZ go to ValidateFiscalSCO with the configured lane
                        // password and no dates. Its text, stripped of diacritics, is the result.
                        if ((((command == "X") || (command == "Z")) || ((command == "KV+") || (command == "KV-"))) || (command == "PZ"))
                        {
                            string fiscalMessage = this.ValidateFiscalSCO(this.PASSWORD_SCO, command, "", "");
                            string errMessage = this.getCleanStringNonDiacritics(fiscalMessage);
                            // A successful PZ also logs the cashier off on the POS. SignOff is
                            // sent to the lane, followed by a warning that the lane must be closed
                            // manually.
                            if ((command == "PZ") && (errMessage.Length == 0))
                            {
                                string password = this.LogOff_SCO();
                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(MITAVEL.NcrMessages.SignOnOffB2("SignOff", "LN101", password).GetXML(), "signOffAfterPZ");
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(Albeno.Pos.SCO.NCR_SCO.DataNeededOkB2("KASIR JE ODJAVLJEN NA POS-u.\nMORATE URADITI RUCNO ZATVARANJE LINIJE - ODJAVU SA SCO", "ODJAVLJEN KASIR - UPOZORENJE").GetXML(), "DataNeededAfterFiscalOk");
                            }
                            else
                            {
                                if (errMessage.Length == 0)
                                {
                                    // An empty fiscal result is shown to the lane as a "function
                                    // finished" notice.
                                    errMessage = "funkcija zavrsena.";
                                }
                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(Albeno.Pos.SCO.NCR_SCO.DataNeededOkB2(errMessage, "Fiskalni printer - poruka").GetXML(), "DataNeededAfterFiscalOk");
                            }
                            if (stream.CanWrite)
                            {
                                stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                            }
                        }
                        if (command == "PI")
                        {
                            // PI starts a period report: a new NcrPeriodicalReport gets id 2, and
                            // the lane is asked for a period as DDMMYYDDMMYY.
                            this.NcrPeriodicalReport = new Albeno.Pos.SCO.NcrPeriodicalReport();
                            int idCommand = 2;
                            this.NcrPeriodicalReport.SetId(idCommand);
                            this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(Albeno.Pos.SCO.NCR_SCO.DataNeededFiscalOnPeriodB2(idCommand.ToString(), "Uneti period(DDMMYYDDMMYY)").GetXML(), "DataNeededFiscalOnPeriodB2");
                            if (stream.CanWrite)
                            {
                                stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                            }
                        }
                        // The reply to that prompt is recognised by its Id matching the report's
                        // ID, which must be above zero. Data.1 then holds the period text.
                        if ((ncrParser.GetFieldData("Id", "") == this.NcrPeriodicalReport.ID.ToString()) && (this.NcrPeriodicalReport.ID > 0))
                        {
                            this.NcrPeriodicalReport.SetPeriod(ncrParser.GetFieldData("Data.1", ""));
                            string periodMessage = string.Empty;
                            string startDateForChecking = string.Empty;
                            string endDateForChecking = string.Empty;
                            // The period must be exactly 12 characters long. Otherwise the format
                            // error is shown and ValidateFiscalSCO is not called.
                            if (this.NcrPeriodicalReport.PERIOD.Length != 12)
                            {
                                periodMessage = "ZADATI PERIOD NIJE U KOREKTNOM FORMATU\n\nDDMMYYDDMMYY";
                            }
                            if (periodMessage == string.Empty)
                            {
                                // Each six-character half ddmmyy becomes ddmm20yy by inserting
                                // "20" before the year. These strings go to ValidateFiscalSCO as
                                // start and end dates.
                                startDateForChecking = this.NcrPeriodicalReport.PERIOD.Substring(0, 6).Insert(4, "20");
                                endDateForChecking = this.NcrPeriodicalReport.PERIOD.Substring(6, 6).Insert(4, "20");
                                periodMessage = ValidateFiscalSCO(this.PASSWORD_SCO, "PI", startDateForChecking, endDateForChecking);
                            }
                            string errMessage = this.getCleanStringNonDiacritics(periodMessage);
                            if (errMessage.Length == 0)
                            {
                                // On success the notice shows both dates with dots added after the
                                // day and the month, in the form dd.mm.20yy-dd.mm.20yy.
                                errMessage = "funkcija zavrsena.\nIzvestaj za period\n" + startDateForChecking.Insert(4, ".").Insert(2, ".") + "-" + endDateForChecking.Insert(4, ".").Insert(2, ".");
                            }
                            this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(Albeno.Pos.SCO.NCR_SCO.DataNeededOkB2(errMessage, "Fiskalni printer - poruka").GetXML(), "DataNeededAfterFiscalOk");
                            if (stream.CanWrite)
                            {
                                stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                            }
                        }
                    }
                    else
                    {
                        // Messages not handled by the chain above reach this else. It sends
                        // whatever msgNCR holds, such as the replies prepared at the top of the
                        // method, or the empty starting message.
                        this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "init");
                        if (stream.CanWrite)
                        {
                            stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                            // After the ShutdownComplete prepared earlier has been sent, a second
                            // ShutdownComplete is written and the POS shuts itself down.
                            if (ncrParser.isMessage("ShuttingDown"))
                            {
                                msgNCR = MITAVEL.NcrMessages.ShutdownCompleteB2();
                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "ShutdownComplete");
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                                this.ShutDownSelf();
                            }
                            // A successful ValidateUserId also carries out a void marked by
                            // SetForcedVoid when a bill could not be closed. The bill is voided,
                            // and after a 3000 ms wait VoidTransaction and EndTransaction are
                            // sent.
                            if (ncrParser.isMessage("ValidateUserId") && ((this.ncrScoItemCollection != null) && this.ncrScoItemCollection.ForcedVoid))
                            {
                                string transactionId = this.ncrScoItemCollection.TRANSACTIONID;
                                string errMess = string.Empty;
                                try
                                {
                                    if (transactionId != string.Empty)
                                    {
                                        this.VoidBillSCO_AAA();
                                        this.CashPaySCO_AAA("");
                                    }
                                    else
                                    {
                                        errMess = "Nepoznat id transakcije/storniranje nije moguce";
                                    }
                                }
                                catch (Exception exx)
                                {
                                    errMess = exx.Message;
                                }
                                Thread.Sleep(3000);
                                msgNCR = MITAVEL.NcrMessages.VoidTransactionB2(transactionId, getCleanStringNonDiacritics(errMess));
                                this.bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(msgNCR.GetXML(), "VoidTransaction");
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                                this.bytesSent = EndTransactionNcrSco(transactionId);
                                if (stream.CanWrite)
                                {
                                    stream.Write(this.bytesSent, 0, this.bytesSent.Length);
                                }
                            }
                        }
                        else
                        {
                            // When the stream can no longer be written, the client and the stream
                            // are closed and nothing is sent.
                            tcpClient.Close();
                            stream.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Control.BeginInvoke posts the log call to the form's thread and returns without
                // waiting. Only the exception message is logged, and the lane gets no reply for
                // this request.
                base.BeginInvoke(new Action<string>(this.LogMeJSON), new object[] { Environment.NewLine + "........................................" + Environment.NewLine + "   JSON SEND>>>:" + Environment.NewLine + ex.Message + Environment.NewLine + "........................................" + Environment.NewLine });
            }
        }
    }
}
