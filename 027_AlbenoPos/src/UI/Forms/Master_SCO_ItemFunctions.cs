/*
 * Answers the self-checkout JSON requests getItemDetails, addItem and preparePayment, plus error
 * variants of the first two, each returning the serialized reply prefixed by its character length
 * and a newline. getItemDetails screens the scanned code for coupon shapes, looks the item up with
 * AddItemSCO, and falls back to a loyalty-card check. It also leaves the lookup record and receipt
 * item in fields that addItem later hands to InsertItemSCO, so addItem works from the preceding
 * getItemDetails. addItem and preparePayment refresh the shared itemEntryAddItems,
 * textEntryAddItems and amountAddItems through GetItemsSCO, append pending message, loyalty and
 * coupon text entries, and mirror the results into transactionCollectionSCO. Each reply carries a
 * POSStatus whose open transaction holds these entries and the amount multiplied by 100 and
 * truncated to int; the error variants build the same shape but report IFC_ERROR_OTHER.
 */
using System;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Newtonsoft.Json;
using Albeno.Pos.SCO;



namespace Albeno.Pos.UI.Forms
{
  internal partial class Master 
  {
        // getItemsDetails interface call SCO
        private string JSON_getItemDetails(string jsonString)
        {

            // The typed result is held as dynamic, so member access such as
            // Data.ItemDetailsInfo.itemCode is bound at run time, and a null Data or
            // ItemDetailsInfo fails only when that line is reached.
            dynamic resultObject = JsonConvert.DeserializeObject<getItemDetails>(jsonString);
            // Both lookup fields are reset here and only AddItemSCO refills them, so after a
            // coupon scan they stay null; JSON_addItem reads them when it inserts the item.
            recordgetItemDetails = null;
            receiptItemgetItemDetails = null;

            Logger.Log.InfoFormat("###SCO### >> ({0}) invocation.", "enter getitemdetails");

            string logDebugInfoSCO0 = "";

            logDebugInfoSCO0 = logDebugInfoSCO0 + "      GETTING Deserialized back" + "\n\n" +
                "               password >> " + resultObject.Data.AuthenticationData.password + "\n" +
                "               user >> " + resultObject.Data.AuthenticationData.user + "\n" +
                "               itemCode >> " + resultObject.Data.ItemDetailsInfo.itemCode + "\n" +
                "               request >> " + resultObject.Request;

            // The scanned code is stored before any check, so it is recorded even for coupons;
            // JSON_addItem later copies the collection's barcode into the item-only slot when its
            // add succeeds.
            transactionCollectionSCO.setbarcodeItemDetails(resultObject.Data.ItemDetailsInfo.itemCode);

            //start Coverification
            string errorResult = String.Empty;
            // errorCoverSCO is a shared field; clearing it here keeps a message from an earlier
            // cover check out of this request's state.
            errorCoverSCO=string.Empty;
            // Coupon shapes are a 28-character code starting with 9 or 6, or a 13-character code
            // starting with 29. For example, 2912345678901 has 13 characters and starts with 29,
            // so it is flagged, while 2012345678901 is not. Only length and prefix are tested.
            if (((resultObject.Data.ItemDetailsInfo.itemCode.StartsWith("9") || (resultObject.Data.ItemDetailsInfo.itemCode.StartsWith("6")))
               && resultObject.Data.ItemDetailsInfo.itemCode.Length == 28)
               || ((resultObject.Data.ItemDetailsInfo.itemCode.Length == 13) && resultObject.Data.ItemDetailsInfo.itemCode.StartsWith("29")))
            {
                // Any non-empty errorResult skips the item lookup and the loyalty check, and becomes the
                // reply's Result unchanged.
                errorResult = "IFC_ERROR_IS_COUPON";
            }

            //end coverification

            Logger.Log.InfoFormat("###SCO### >> ({0}) invocation.", "passed coupon structure check");

            // Only non-coupon codes are looked up; on the coupon path, returnValue, ItemDetails
            // and getItemsDetailsResponceData keep the values earlier requests left in these
            // fields.
            if (errorResult.Length == 0) {
                Logger.Log.InfoFormat("###SCO### >> ({0}) invocation.", "entering AddItemSCO...");

                // AddItemSCO returns a message string. An empty string counts below as a
                // successful lookup; any other text counts as a failure and is also shown as the
                // reply's text entry.
                returnValue = AddItemSCO(resultObject.Data.ItemDetailsInfo.itemCode, 0, out ItemDetails, out getItemsDetailsResponceData, out recordgetItemDetails, out receiptItemgetItemDetails);
            // The return value and the out results are copied into transactionCollectionSCO so
            // that other handlers can read them from there.
            transactionCollectionSCO.setReturnValueGetItemDetails(returnValue);
            Logger.Log.InfoFormat("###SCO### >> ({0}) invocation.", "AddItemSCO...return value = " + returnValue);

            // assign getItemDetail values to holders
            transactionCollectionSCO.setItemDetails(ItemDetails);
            transactionCollectionSCO.setItemsDetailsResponceData(getItemsDetailsResponceData);
            }

            // i becomes the item-entry count plus the text-entry count from the last refresh, plus
            // one, and serves as the new message's sequence number.
            int i = 0;
            int existingCount = 0;

            // existingCount counts only the existing text entries; it sizes the array built below.
            if (itemEntryAddItems != null) { i = i + itemEntryAddItems.Length; }
            if (textEntryAddItems != null) { i = i + textEntryAddItems.Length; existingCount = textEntryAddItems.Length; }

            i = i + 1;


            
            TextEntry textEntryitemDetails = new TextEntry();
            MessageJSON messageitemDetails = new MessageJSON();

            // The parameters are the shared empty value and the key is empty, so the message
            // travels only as untranslatable text.
            messageitemDetails.translatableTextParams = emptystringJSON;
            messageitemDetails.untranslatableText = returnValue;



            messageitemDetails.translatableTextKey = string.Empty;

            textEntryitemDetails.message = messageitemDetails;
            textEntryitemDetails.position = "2";

            // For example, with 2 item entries and 1 text entry, i is 4, so the message gets seqNr
            // 4 while the array below holds 2 slots.
            textEntryitemDetails.seqNr = i;


            // The array is sized to the existing text entries plus one slot for the message built
            // above.
            TextEntry[] textEntryAddItemsloc = new TextEntry[existingCount + 1];

            // i is reused as the write index; starting at -1 makes the first pre-increment write
            // slot 0.
            i = -1;

            if (textEntryAddItems != null)
            {
                foreach (TextEntry textEntryAdd in textEntryAddItems)
                {
                    i = i + 1;
                    textEntryAddItemsloc[i] = textEntryAdd;
                }

            }

            i = i + 1;
            // The message always goes last, after the copied entries, even when returnValue is
            // empty.
            textEntryAddItemsloc[i] = textEntryitemDetails;


            TenderEntry[] emptytenderentryJSON = new TenderEntry[0];
            // The open transaction carries only text entries: item entries are the shared empty
            // array, there are no tenders, and every amount is zero.
            Transaction emptyTransaction = new Transaction();

            emptyTransaction.cancelled = false;
            emptyTransaction.change = 0;
            emptyTransaction.itemEntries = emptyItemEntryJSON;
            emptyTransaction.remainingAmount = 0;
            emptyTransaction.tenderEntries = emptytenderentryJSON;
            emptyTransaction.textEntries = textEntryAddItemsloc;
            emptyTransaction.totalWithTax = 0;
            try
            {
                // The transaction id joins the POS number and the current receipt number, so 3 and
                // 125 give 3-125. Any exception while reading them falls back to "0".
                emptyTransaction.transactionId = posConfiguration.PosNumber.ToString() + "-" + host.User.Point.Receipt.ToString();
            }
            catch
            {
                emptyTransaction.transactionId = "0";
            }


            TenderDescriptor emptytenderDescriptorJSON = null;
            // In this reply, addCouponAllowed and preparePaymentAllowed are both false;
            // JSON_addItem sets preparePaymentAllowed to true and JSON_preparePayment makes it
            // depend on the item entries.
            POSStatus POSStatusGetItemDetails = new POSStatus();

            POSStatusGetItemDetails.addCouponAllowed = false;
            POSStatusGetItemDetails.addEtopupAllowed = true;

            POSStatusGetItemDetails.addItemAllowed = true;
            POSStatusGetItemDetails.addVoucherAllowed = true;

            POSStatusGetItemDetails.customerCardAllowed = true;
            POSStatusGetItemDetails.finishedTransaction = null;

            POSStatusGetItemDetails.openTransaction = emptyTransaction;
            POSStatusGetItemDetails.preparePaymentAllowed = false;

            // The status text is taken from the shared collection rather than computed here.
            POSStatusGetItemDetails.status = transactionCollectionSCO.PosStatusStatus;
            POSStatusGetItemDetails.tenderDescriptors = emptytenderDescriptorJSON;

            POSStatusGetItemDetails.unpreparePaymentAllowed = true;
            POSStatusGetItemDetails.voidTransactionAllowed = true;

            // if no item was found, check whether the code is a loyalty card

            string statusLStatus = "";
            // promtLoyaltyInvoked is set only when loyaltySCO returns an empty string, which the
            // result logic reads as an accepted customer card.
            bool promtLoyaltyInvoked = false;
            if (errorResult.Length == 0)
            {
                // A null ItemDetails, or one without an itemId, means no item was found, so the
                // code is tried as a loyalty card instead.
                if (ItemDetails == null || ItemDetails.itemId == null)
                {
                    // line comment: because we don;t have a barcode for loyaty cards
                    Logger.Log.InfoFormat("###SCO### >> ({0}) invocation.", "entering loyaltySCO...");

                    // An empty return means acceptance; any other text, including text starting
                    // with #, is kept in statusLStatus for the result choice below.
                    statusLStatus = loyaltySCO(new LoyaltyRegisterPromptBasic(resultObject.Data.ItemDetailsInfo.itemCode));

                    if (statusLStatus.Length == 0)
                    {
                        promtLoyaltyInvoked = true;

                        // Clearing returnValue routes the result into the else branch below and
                        // also empties the shared text that JSON_addItem later appends to and
                        // shows.
                        returnValue = string.Empty;

                    }

                    Logger.Log.InfoFormat("###SCO### >> ({0}) invocation.", "finished loyaltySCO...return = " + statusLStatus);

                }
            }

            getItemsDetailsResponceData.ItemDetails = ItemDetails;
            getItemsDetailsResponceData.POSStatus = POSStatusGetItemDetails;
            // This is a default value; every branch below overwrites it.
            getItemsDetailsResponceData.Result = "IFC_ERROR_ITEM_UNKNOWN";

            // A coupon returns errorResult. A failed lookup gives IFC_ERROR_ITEM_UNKNOWN or
            // IFC_ERROR_IS_CUSTOMERCARD, depending on the loyalty text. An empty returnValue gives
            // IFC_OK unless the code was accepted as a loyalty card.
            if (errorResult.Length == 0)
            {
                if (returnValue.Length > 0)
                 {
                    // statusLStatus can be empty here only when loyaltySCO was not called, meaning
                    // an item was found but AddItemSCO still returned text, because an empty
                    // loyalty reply would have cleared returnValue.
                    if (statusLStatus.Length == 0 || statusLStatus.StartsWith("#"))
                    {
                        getItemsDetailsResponceData.Result = "IFC_ERROR_ITEM_UNKNOWN";
                    }
                    else
                    {
                        // Non-empty loyalty text that does not start with # is reported as a
                        // customer card.
                        getItemsDetailsResponceData.Result = "IFC_ERROR_IS_CUSTOMERCARD";
                    }

                } else
                {
                    getItemsDetailsResponceData.Result = "IFC_OK";
                    // promtLoyaltyInvoked is only ever true alongside an empty statusLStatus, so a
                    // code accepted as a loyalty card is reported as IFC_ERROR_IS_CUSTOMERCARD
                    // rather than IFC_OK.
                    if ((promtLoyaltyInvoked) && (statusLStatus.Length == 0))
                    {
                        getItemsDetailsResponceData.Result = "IFC_ERROR_IS_CUSTOMERCARD";
                    }
                }
            } else
            {
                getItemsDetailsResponceData.Result = errorResult;
            }

            // This is logged before the cover check, so a later switch to IFC_ERROR_ITEM_UNKNOWN
            // shows only in the errorCoverSCO log line.
            Logger.Log.InfoFormat("###SCO### >> ({0}) invocation.", "RESULT.... = " + getItemsDetailsResponceData.Result);


            // The cover check runs only for a successful lookup and is given the record and the
            // receipt item's Count, both produced by AddItemSCO.
            if (getItemsDetailsResponceData.Result == "IFC_OK")
            {
                Logger.Log.InfoFormat("###SCO### >> ({0}) invocation.", "entering CoverSCO");

                errorCoverSCO = OnCoverCheckSCO(recordgetItemDetails, receiptItemgetItemDetails.Count);
                // Any non-empty cover message turns the reply into IFC_ERROR_ITEM_UNKNOWN; the
                // message is passed through getCleanStringNonDiacritics and kept in the
                // errorCoverSCO field.
                if (errorCoverSCO.Length>0)
                {
                    errorCoverSCO = getCleanStringNonDiacritics(errorCoverSCO);
                    getItemsDetailsResponceData.Result = "IFC_ERROR_ITEM_UNKNOWN";
                }
                Logger.Log.InfoFormat("###SCO### >> ({0}) invocation.", "errorCoverSCO....result = " + errorCoverSCO);

            }

            // The reply object is a shared field, replaced on each call.
            getItemsDetailsResponce = new getItemsDetailsResponce();

                getItemsDetailsResponce.Data = getItemsDetailsResponceData;
                getItemsDetailsResponce.Request = "getItemDetails";

                // The data is stored again once Result, ItemDetails and POSStatus hold their final
                // values.
                transactionCollectionSCO.setItemsDetailsResponceData(getItemsDetailsResponceData);

            string jsonStringResponse = JsonConvert.SerializeObject(getItemsDetailsResponce);

                // Framing is the JSON's character count, a newline, then the JSON, so a
                // 57-character JSON gives 57, a newline, and the JSON. string.Length counts UTF-16
                // chars, not bytes.
                string SCOResponseText = (jsonStringResponse.Length).ToString() + "\n" + jsonStringResponse;

            return SCOResponseText;

        }



        /// <summary>
        /// Builds a getItemDetails reply without any lookup, coupon or loyalty check. It records
        /// the scanned code, rebuilds the text entry from the current returnValue and shared
        /// entries, stores the data in the collection and always reports IFC_ERROR_OTHER.
        /// ItemDetails and the response data object are whatever earlier calls left in those
        /// fields.
        /// </summary>
        private string JSON_getItemDetailsError(string jsonString)
        {

            dynamic resultObject = JsonConvert.DeserializeObject<getItemDetails>(jsonString);
            // Clearing these leaves a following JSON_addItem with no record or receipt item from
            // this request.
            recordgetItemDetails = null;
            receiptItemgetItemDetails = null;

            string logDebugInfoSCO0 = "";

            logDebugInfoSCO0 = logDebugInfoSCO0 + "      GETTING Deserialized back" + "\n\n" +
                "               password >> " + resultObject.Data.AuthenticationData.password + "\n" +
                "               user >> " + resultObject.Data.AuthenticationData.user + "\n" +
                "               itemCode >> " + resultObject.Data.ItemDetailsInfo.itemCode + "\n" +
                "               request >> " + resultObject.Request;

            transactionCollectionSCO.setbarcodeItemDetails(resultObject.Data.ItemDetailsInfo.itemCode);

            // i is the item count plus the text count plus one and becomes the message's seqNr, as
            // in JSON_getItemDetails.
            int i = 0;

            if (itemEntryAddItems != null) { i = i + itemEntryAddItems.Length; }
            if (textEntryAddItems != null) { i = i + textEntryAddItems.Length; }

            i = i + 1;



            TextEntry textEntryitemDetails = new TextEntry();
            MessageJSON messageitemDetails = new MessageJSON();

            messageitemDetails.translatableTextParams = emptystringJSON;
            // returnValue is the shared message field, so the text shown is whatever the last
            // lookup or insert left in it.
            messageitemDetails.untranslatableText = returnValue;



            messageitemDetails.translatableTextKey = string.Empty;

            textEntryitemDetails.message = messageitemDetails;
            textEntryitemDetails.position = "2";

            textEntryitemDetails.seqNr = i;


            TextEntry[] textEntryAddItemsloc = new TextEntry[i + 1];

            i = -1;

            if (textEntryAddItems != null)
            {
                foreach (TextEntry textEntryAdd in textEntryAddItems)
                {
                    i = i + 1;
                    textEntryAddItemsloc[i] = textEntryAdd;
                }

            }

            i = i + 1;
            // The message is appended after the copied entries.
            textEntryAddItemsloc[i] = textEntryitemDetails;


            TenderEntry[] emptytenderentryJSON = new TenderEntry[0];
            // The transaction matches the one in JSON_getItemDetails: only text entries, and all
            // amounts zero.
            Transaction emptyTransaction = new Transaction();

            emptyTransaction.cancelled = false;
            emptyTransaction.change = 0;
            emptyTransaction.itemEntries = emptyItemEntryJSON;
            emptyTransaction.remainingAmount = 0;
            emptyTransaction.tenderEntries = emptytenderentryJSON;
            emptyTransaction.textEntries = textEntryAddItemsloc;
            emptyTransaction.totalWithTax = 0;
            try
            {
                emptyTransaction.transactionId = posConfiguration.PosNumber.ToString() + "-" + host.User.Point.Receipt.ToString();
            }
            catch
            {
                emptyTransaction.transactionId = "0";
            }


            TenderDescriptor emptytenderDescriptorJSON = null;
            POSStatus POSStatusGetItemDetails = new POSStatus();

            POSStatusGetItemDetails.addCouponAllowed = false;
            POSStatusGetItemDetails.addEtopupAllowed = true;

            POSStatusGetItemDetails.addItemAllowed = true;
            POSStatusGetItemDetails.addVoucherAllowed = true;

            POSStatusGetItemDetails.customerCardAllowed = true;
            POSStatusGetItemDetails.finishedTransaction = null;

            POSStatusGetItemDetails.openTransaction = emptyTransaction;
            POSStatusGetItemDetails.preparePaymentAllowed = false;

            POSStatusGetItemDetails.status = transactionCollectionSCO.PosStatusStatus;
            POSStatusGetItemDetails.tenderDescriptors = emptytenderDescriptorJSON;

            POSStatusGetItemDetails.unpreparePaymentAllowed = true;
            POSStatusGetItemDetails.voidTransactionAllowed = true;


            getItemsDetailsResponceData.ItemDetails = ItemDetails;
            getItemsDetailsResponceData.POSStatus = POSStatusGetItemDetails;
            // The result is fixed regardless of the scanned code.
            getItemsDetailsResponceData.Result = "IFC_ERROR_OTHER";



            getItemsDetailsResponce = new getItemsDetailsResponce();

            getItemsDetailsResponce.Data = getItemsDetailsResponceData;
            getItemsDetailsResponce.Request = "getItemDetails";

            // It is stored in the collection like the normal reply, so later reads of the
            // collection see IFC_ERROR_OTHER.
            transactionCollectionSCO.setItemsDetailsResponceData(getItemsDetailsResponceData);

            string jsonStringResponse = JsonConvert.SerializeObject(getItemsDetailsResponce);


            return (jsonStringResponse.Length).ToString() + "\n" + jsonStringResponse;

        }



        // addItems interface (replacement for getICSinfo)
        private string JSON_addItem(string jsonString)
        {

            // The request is parsed as addItem; Data.ItemInfo supplies the itemCode and the
            // quantity string read below.
            dynamic resultObject = JsonConvert.DeserializeObject<addItem>(jsonString);

            // The code is stored first; at the end it is copied to the item-only barcode only when
            // the result is IFC_OK.
            transactionCollectionSCO.setbarcodeItemDetails(resultObject.Data.ItemInfo.itemCode);

            string errorResult=string.Empty;
            //start Coverification
            if (((resultObject.Data.ItemInfo.itemCode.StartsWith("9") || (resultObject.Data.ItemInfo.itemCode.StartsWith("6")))
               && resultObject.Data.ItemInfo.itemCode.Length == 28)
               || ((resultObject.Data.ItemInfo.itemCode.Length == 13) && resultObject.Data.ItemInfo.itemCode.StartsWith("29")))
            {
                // These are the same coupon shapes as in JSON_getItemDetails. A coupon skips the
                // insert and the loyalty check, but GetItemsSCO still refreshes the entries below.
                errorResult = "IFC_ERROR_IS_COUPON";
            }
            //end coverification


            if (errorResult.Length == 0)
            {
                // A quantity of 0 takes the count from the receipt item prepared by the preceding
                // getItemDetails: with quantity "0" and a receipt count of 2, 2 is inserted, while
                // "3" inserts 3. decimal.Parse uses the current culture and throws on non-numeric
                // text.
                string insertValue = InsertItemSCO(((decimal.Parse(resultObject.Data.ItemInfo.quantity) == 0)
                ? receiptItemgetItemDetails.Count : decimal.Parse(resultObject.Data.ItemInfo.quantity)), recordgetItemDetails, receiptItemgetItemDetails, -1);

                ModifierSCO();

                // Insert messages are appended to any text getItemDetails left in returnValue, so
                // both a lookup message and an insert message can reach the text entry.
                returnValue = returnValue + insertValue;
            }

            //another call to get discount buffer
            returnValueAddItems = GetItemsSCO(0, resultObject.Data.ItemInfo.itemCode, out itemEntryAddItems, out amountAddItems, out textEntryAddItems);

            // i starts at 1 and adds the item and text counts, so 3 items and 2 texts give 6 as
            // the message's seqNr. With an empty returnValue, seqNr is 0 and no entry is added.
            int i = 1;

            if (itemEntryAddItems != null) { i = i + itemEntryAddItems.Length; }
            if (textEntryAddItems != null) { i = i + textEntryAddItems.Length; }

            TextEntry textEntryitemDetails = new TextEntry();
            MessageJSON messageitemDetails = new MessageJSON();

            messageitemDetails.translatableTextParams = emptystringJSON;
            messageitemDetails.untranslatableText = returnValue;
            messageitemDetails.translatableTextKey = string.Empty;

            textEntryitemDetails.message = messageitemDetails;
            textEntryitemDetails.position = "2";

            textEntryitemDetails.seqNr = returnValue.Length > 0 ? (i) : 0;

            int entryIndex = i;

            // A non-empty returnValue is appended as a new last text entry by copying into an
            // array one longer and then replacing textEntryAddItems.
            if (returnValue.Length > 0)
            {


                entryIndex = entryIndex + 1;

                // The length is the old count plus one, or 1 when there were no text entries yet.
                TextEntry[] textEntryAddItemsloc = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];

                // entryIndex restarts at -1 so the copy loop writes from slot 0 and the new entry
                // lands at the old length.
                entryIndex = -1;

                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAdd in textEntryAddItems)
                    {
                        entryIndex = entryIndex + 1;
                        textEntryAddItemsloc[entryIndex] = textEntryAdd;
                    }
                }

                entryIndex = entryIndex + 1;
                textEntryAddItemsloc[entryIndex] = textEntryitemDetails;

                textEntryAddItems = textEntryAddItemsloc;

            }


            // A pending loyalty message is appended the same way. The entry object is the shared
            // _TextEntryLoyalty, and only its seqNr is set here.
            if ((messageLoyalty != null) && (messageLoyalty.untranslatableText != null) && (messageLoyalty.untranslatableText.Length > 0))
            {
                entryIndex = entryIndex + 1;

                TextEntry[] textEntryAddItemsloc = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];

                entryIndex = -1;

                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAdd in textEntryAddItems)
                    {
                        entryIndex = entryIndex + 1;
                        textEntryAddItemsloc[entryIndex] = textEntryAdd;
                    }
                }

                entryIndex = entryIndex + 1;

                try
                {
                    // seqNr is the item count plus the current text count plus one, counted before
                    // this append; continuing the example, 3 items and 3 texts give 7. Any
                    // exception here is ignored and the entry is still appended.
                    _TextEntryLoyalty.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) +
                                   (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1;

                }
                catch
                {

                }

                textEntryAddItemsloc[entryIndex] = _TextEntryLoyalty;
                textEntryAddItems = textEntryAddItemsloc;

            }
            // A coupon message is appended last by the same copy; with 3 items and 4 texts, its
            // seqNr is 8.
            if ((messageCoupon != null) && (messageCoupon.untranslatableText != null) && (messageCoupon.untranslatableText.Length > 0))

            {
                entryIndex = entryIndex + 1;

                TextEntry[] textEntryAddItemsloc = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];

                entryIndex = -1;

                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAdd in textEntryAddItems)
                    {
                        entryIndex = entryIndex + 1;
                        textEntryAddItemsloc[entryIndex] = textEntryAdd;
                    }
                }

                entryIndex = entryIndex + 1;

                try
                {
                    _TextEntryCoupon.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) +
                                   (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1;

                }
                catch
                {

                }

                textEntryAddItemsloc[entryIndex] = _TextEntryCoupon;
                textEntryAddItems = textEntryAddItemsloc;

            }

            // Publishes the updated entries and total to the collection; JSON_addItemError and
            // JSON_preparePayment also work from these shared fields.
            transactionCollectionSCO.setitemEntryAddItems(itemEntryAddItems);
            transactionCollectionSCO.settextEntryAddItems(textEntryAddItems);
            transactionCollectionSCO.setamountAddItems(amountAddItems);

            // An empty GetItemsSCO result is replaced by returnValue, so the stored text carries
            // any lookup or insert message.
            if (returnValueAddItems.Length == 0)
            {
                returnValueAddItems = returnValue;
            }

            transactionCollectionSCO.setreturnValueAddItems(returnValueAddItems);


            decimal amountAddItemsTr = amountAddItems;


            #region new empty transaction

            Transaction emptyTransactionAddItems = new Transaction();

            emptyTransactionAddItems.cancelled = false;
            emptyTransactionAddItems.change = 0;
            // Null shared arrays are swapped for the fields emptyItemEntryJSON and
            // emptyTextEntryJSON before the transaction is serialized.
            emptyTransactionAddItems.itemEntries = itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON;
            emptyTransactionAddItems.textEntries = textEntryAddItems != null ? textEntryAddItems : emptyTextEntryJSON;
            emptyTransactionAddItems.tenderEntries = emptyTenderEntryJSON;

            emptyTransactionAddItems.remainingAmount = 0;

            // The amount is multiplied by 100 and cast to int, which truncates toward zero: 12.345
            // becomes 1234.5 and then 1234. A product outside the int range makes the decimal cast
            // throw OverflowException.
            amountAddItemsTr = amountAddItemsTr * (decimal)(10.0 * 10.0);

            emptyTransactionAddItems.totalWithTax = (int)amountAddItemsTr;
            #endregion
            try
            {
                emptyTransactionAddItems.transactionId = posConfiguration.PosNumber.ToString() + "-" + host.User.Point.Receipt.ToString();
            }
            catch
            {
                emptyTransactionAddItems.transactionId = "0";
            }


            POSStatus POSStatusAddItem = new POSStatus();

            POSStatusAddItem.addCouponAllowed = false;
            POSStatusAddItem.addEtopupAllowed = true;

            POSStatusAddItem.addItemAllowed = true;
            POSStatusAddItem.addVoucherAllowed = true;

            POSStatusAddItem.customerCardAllowed = true;
            POSStatusAddItem.finishedTransaction = null;

            POSStatusAddItem.openTransaction = emptyTransactionAddItems;
            // preparePaymentAllowed is true here, unlike in the getItemDetails reply.
            POSStatusAddItem.preparePaymentAllowed = true;

            POSStatusAddItem.status = transactionCollectionSCO.PosStatusStatus;
            POSStatusAddItem.tenderDescriptors = null;

            POSStatusAddItem.unpreparePaymentAllowed = true;
            POSStatusAddItem.voidTransactionAllowed = true;

            // if no item was found, check whether the code is a loyalty card

            string loyaltyStatus = "";
            // The loyalty check runs after the transaction above is built; its status only feeds
            // the result choice below.
            if (errorResult.Length == 0)
            {
                if (ItemDetails == null || ItemDetails.itemId == null)
                {
                    // line comment: because we don;t have a barcode for loyaty cards
                    loyaltyStatus = loyaltySCO(new LoyaltyRegisterPromptBasic(resultObject.Data.ItemInfo.itemCode));
                }
            }

            bool logicalAND = false;

            // logicalAND is true when there is message text and the lookup found an item. A null
            // ItemDetails throws inside the try and yields false.
            try
            {
                logicalAND = returnValue.Length > 0 && ItemDetails.itemId != null;
            }
            catch
            {
                logicalAND = false;
            }

            ResponceaddItemData outputJsonDataAddItem = new ResponceaddItemData();

            outputJsonDataAddItem.POSStatus = POSStatusAddItem;

            if (errorResult.Length == 0)
            {
                // An empty returnValue gives IFC_OK. Text with no item and an empty loyalty status
                // gives IFC_ERROR_IS_CUSTOMERCARD. Text with a found item, or any non-empty
                // loyalty status, gives IFC_ERROR_ITEM_UNKNOWN.
                outputJsonDataAddItem.Result = returnValue.Length == 0 ? "IFC_OK" : ((loyaltyStatus.Length == 0) && !logicalAND) ? "IFC_ERROR_IS_CUSTOMERCARD" : "IFC_ERROR_ITEM_UNKNOWN";
            } else
            {
                outputJsonDataAddItem.Result = errorResult;
            }

            ResponceAddItem jsonStringResponse = new ResponceAddItem();
            jsonStringResponse.Data = outputJsonDataAddItem;
            jsonStringResponse.Request = "addItem";



            // The item-only barcode is cleared and refilled only on IFC_OK, so the GetItemsSCO
            // call in JSON_preparePayment receives the code of the last add that succeeded in a
            // call ending here, or an empty string.
            transactionCollectionSCO.setbarcodeItemDetailsItemOnly(string.Empty);
            if (outputJsonDataAddItem.Result == "IFC_OK")
            {
                transactionCollectionSCO.setbarcodeItemDetailsItemOnly(transactionCollectionSCO.BarCodeItemDetails);

            }

            string responseJson = JsonConvert.SerializeObject(jsonStringResponse);

            // The reply is framed as in the other handlers: the character count, a newline, then
            // the JSON.
            return (responseJson.Length).ToString() + "\n" + responseJson;

        }

        /// <summary>
        /// Builds an addItem reply from the shared state without inserting or refreshing. It
        /// records the code, appends the pending message, loyalty and coupon entries as
        /// JSON_addItem does, stores them in the collection and always reports IFC_ERROR_OTHER.
        /// Unlike JSON_addItem, it leaves the item-only barcode unchanged.
        /// </summary>
        private string JSON_addItemError(string jsonString)
        {

            dynamic resultObject = JsonConvert.DeserializeObject<addItem>(jsonString);

            transactionCollectionSCO.setbarcodeItemDetails(resultObject.Data.ItemInfo.itemCode);

            // The seqNr base is computed as in JSON_addItem but from the entries left by the last
            // refresh, because GetItemsSCO is not called here.
            int i = 1;

            if (itemEntryAddItems != null) { i = i + itemEntryAddItems.Length; }
            if (textEntryAddItems != null) { i = i + textEntryAddItems.Length; }

            TextEntry textEntryitemDetails = new TextEntry();
            MessageJSON messageitemDetails = new MessageJSON();

            messageitemDetails.translatableTextParams = emptystringJSON;
            messageitemDetails.untranslatableText = returnValue;
            messageitemDetails.translatableTextKey = string.Empty;

            textEntryitemDetails.message = messageitemDetails;
            textEntryitemDetails.position = "2";

            textEntryitemDetails.seqNr = returnValue.Length > 0 ? (i) : 0;

            int entryIndex = i;

            // The grown array is written back to the shared textEntryAddItems field, so each call
            // extends that field further.
            if (returnValue.Length > 0)
            {


                entryIndex = entryIndex + 1;

                TextEntry[] textEntryAddItemsloc = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];

                entryIndex = -1;

                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAdd in textEntryAddItems)
                    {
                        entryIndex = entryIndex + 1;
                        textEntryAddItemsloc[entryIndex] = textEntryAdd;
                    }
                }

                entryIndex = entryIndex + 1;
                textEntryAddItemsloc[entryIndex] = textEntryitemDetails;

                textEntryAddItems = textEntryAddItemsloc;

            }


            if ((messageLoyalty != null) && (messageLoyalty.untranslatableText != null) && (messageLoyalty.untranslatableText.Length > 0))
            {
                entryIndex = entryIndex + 1;

                TextEntry[] textEntryAddItemsloc = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];

                entryIndex = -1;

                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAdd in textEntryAddItems)
                    {
                        entryIndex = entryIndex + 1;
                        textEntryAddItemsloc[entryIndex] = textEntryAdd;
                    }
                }

                entryIndex = entryIndex + 1;

                try
                {
                    _TextEntryLoyalty.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) +
                                   (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1;

                }
                catch
                {

                }

                textEntryAddItemsloc[entryIndex] = _TextEntryLoyalty;
                textEntryAddItems = textEntryAddItemsloc;

            }



            if ((messageCoupon != null) && (messageCoupon.untranslatableText != null) && (messageCoupon.untranslatableText.Length > 0))

            {
                entryIndex = entryIndex + 1;

                TextEntry[] textEntryAddItemsloc = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];

                entryIndex = -1;

                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAdd in textEntryAddItems)
                    {
                        entryIndex = entryIndex + 1;
                        textEntryAddItemsloc[entryIndex] = textEntryAdd;
                    }
                }

                entryIndex = entryIndex + 1;

                try
                {
                    _TextEntryCoupon.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) +
                                   (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1;

                }
                catch
                {

                }

                textEntryAddItemsloc[entryIndex] = _TextEntryCoupon;
                textEntryAddItems = textEntryAddItemsloc;

            }

            transactionCollectionSCO.setitemEntryAddItems(itemEntryAddItems);
            transactionCollectionSCO.settextEntryAddItems(textEntryAddItems);
            transactionCollectionSCO.setamountAddItems(amountAddItems);
            // returnValueAddItems is stored as it is, without the fallback to returnValue used in
            // JSON_addItem.
            transactionCollectionSCO.setreturnValueAddItems(returnValueAddItems);

            decimal amountAddItemsTr = amountAddItems;

            #region new empty transaction

            Transaction emptyTransactionAddItems = new Transaction();

            emptyTransactionAddItems.cancelled = false;
            emptyTransactionAddItems.change = 0;
            emptyTransactionAddItems.itemEntries = itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON;
            emptyTransactionAddItems.textEntries = textEntryAddItems != null ? textEntryAddItems : emptyTextEntryJSON;
            emptyTransactionAddItems.tenderEntries = emptyTenderEntryJSON;

            emptyTransactionAddItems.remainingAmount = 0;

            // The amount is multiplied by 100 and truncated to int, so 7.50 gives 750.
            amountAddItemsTr = amountAddItemsTr * (decimal)(10.0 * 10.0);

            emptyTransactionAddItems.totalWithTax = (int)amountAddItemsTr;
            #endregion
            try
            {
                emptyTransactionAddItems.transactionId = posConfiguration.PosNumber.ToString() + "-" + host.User.Point.Receipt.ToString();
            }
            catch
            {
                emptyTransactionAddItems.transactionId = "0";
            }

            POSStatus POSStatusAddItem = new POSStatus();

            POSStatusAddItem.addCouponAllowed = false;
            POSStatusAddItem.addEtopupAllowed = true;

            POSStatusAddItem.addItemAllowed = true;
            POSStatusAddItem.addVoucherAllowed = true;

            POSStatusAddItem.customerCardAllowed = true;
            POSStatusAddItem.finishedTransaction = null;

            POSStatusAddItem.openTransaction = emptyTransactionAddItems;
            POSStatusAddItem.preparePaymentAllowed = true;

            POSStatusAddItem.status = transactionCollectionSCO.PosStatusStatus;
            POSStatusAddItem.tenderDescriptors = null;

            POSStatusAddItem.unpreparePaymentAllowed = true;
            POSStatusAddItem.voidTransactionAllowed = true;

            ResponceaddItemData outputJsonDataAddItem = new ResponceaddItemData();

            outputJsonDataAddItem.POSStatus = POSStatusAddItem;
            // The result is fixed; no coupon or loyalty check runs in this variant.
            outputJsonDataAddItem.Result = "IFC_ERROR_OTHER";

            string jsonStringResponse = JsonConvert.SerializeObject(new ResponceAddItem { Data = outputJsonDataAddItem, Request = "addItem" });

            return (jsonStringResponse.Length).ToString() + "\n" + jsonStringResponse;

        }

        // preparePayment interface (replacement for getICSinfo) - SCO
        private string JSON_preparePayment(string jsonString)
        {

            // A malformed body throws here, before any payment state is reset.
            JsonConvert.DeserializeObject<voidTransaction>(jsonString);

            // Tender state starts from zero: the voucher amount, paid list, per-type amounts,
            // tender message and amount paid are all reset. PaymentTypeAmount is cleared only when
            // it is not null.
            AmountVoucher = 0;
            paidsSCO = null;
            if (PaymentTypeAmount != null)
            {
                PaymentTypeAmount.Clear();
            }
            returnValueAddTender = string.Empty;
            amountPayedSoFar = 0;
            transactionCollectionSCO.setPaymentTypeSCO(null);
            // The collection's amountAddItems is set to 0 here and overwritten with the refreshed
            // total further down.
            transactionCollectionSCO.setamountAddItems(amountPayedSoFar);
            transactionCollectionSCO.setreturnValueAddTender(string.Empty);

            AsyncMethodCallerViseArtikala caller = new AsyncMethodCallerViseArtikala(GetItemsSCO);

            // GetItemsSCO runs through the delegate, but EndInvoke follows at once, so this thread
            // waits for it. The results come from the out arguments of EndInvoke. The barcode
            // passed is the item-only one that JSON_addItem set on its last IFC_OK.
            IAsyncResult result = caller.BeginInvoke(0, transactionCollectionSCO.BarCodeItemDetailsItemOnly, out itemEntryAddItems, out amountAddItems, out textEntryAddItems, null, null);
            returnValueAddItems = caller.EndInvoke(out itemEntryAddItems, out amountAddItems, out textEntryAddItems, result);

            int i = 0;
            if (itemEntryAddItems != null) { i = i + itemEntryAddItems.Length; }
            if (textEntryAddItems != null) { i = i + textEntryAddItems.Length; }


            // Loyalty and coupon messages are appended as in JSON_addItem, each with seqNr equal
            // to the item count plus the text count plus one; no returnValue message entry is
            // added here.
            if ((messageLoyalty != null) && (messageLoyalty.untranslatableText != null) && (messageLoyalty.untranslatableText.Length > 0))
            {
                i = i + 1;

                TextEntry[] textEntryAddItemsloc = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];

                i = -1;

                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAdd in textEntryAddItems)
                    {
                        i = i + 1;
                        textEntryAddItemsloc[i] = textEntryAdd;
                    }
                }

                i = i + 1;

                try
                {
                    _TextEntryLoyalty.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) +
                                   (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1;

                }
                catch
                {

                }

                textEntryAddItemsloc[i] = _TextEntryLoyalty;
                textEntryAddItems = textEntryAddItemsloc;
            }

            if ((messageCoupon != null) && (messageCoupon.untranslatableText != null) && (messageCoupon.untranslatableText.Length > 0))
            {
                i = i + 1;

                TextEntry[] textEntryAddItemsloc = new TextEntry[textEntryAddItems == null ? 1 : textEntryAddItems.Length + 1];

                i = -1;

                if (textEntryAddItems != null)
                {
                    foreach (TextEntry textEntryAdd in textEntryAddItems)
                    {
                        i = i + 1;
                        textEntryAddItemsloc[i] = textEntryAdd;
                    }
                }

                i = i + 1;

                try
                {
                    _TextEntryCoupon.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) +
                                   (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1;

                }
                catch
                {

                }

                textEntryAddItemsloc[i] = _TextEntryCoupon;
                textEntryAddItems = textEntryAddItemsloc;
            }

            transactionCollectionSCO.setitemEntryAddItems(itemEntryAddItems);
            transactionCollectionSCO.settextEntryAddItems(textEntryAddItems);
            transactionCollectionSCO.setamountAddItems(amountAddItems);
            transactionCollectionSCO.setreturnValueAddItems(returnValueAddItems);


            decimal amountAddItemsTr = amountAddItems;
            #region new empty transaction

            Transaction emptyTransaction = new Transaction();

            emptyTransaction.cancelled = false;

            emptyTransaction.change = 0;

            emptyTransaction.itemEntries = itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON;
            emptyTransaction.textEntries = textEntryAddItems != null ? textEntryAddItems : emptyTextEntryJSON;

            emptyTransaction.tenderEntries = emptyTenderEntryJSON;

            // Both the total and the remaining amount are the item total times 100, truncated to
            // int, so 7.50 gives 750.
            amountAddItemsTr = amountAddItemsTr * (decimal)(10.0 * 10.0);

            emptyTransaction.remainingAmount = (int)amountAddItemsTr;

            emptyTransaction.totalWithTax = (int)amountAddItemsTr;


            #endregion
            try
            {
                emptyTransaction.transactionId = posConfiguration.PosNumber.ToString() + "-" + host.User.Point.Receipt.ToString();
            }
            catch
            {
                emptyTransaction.transactionId = "0";
            }


            POSStatus POSStatusAddItem = new POSStatus();

            POSStatusAddItem.addCouponAllowed = false;
            POSStatusAddItem.addEtopupAllowed = true;

            POSStatusAddItem.addItemAllowed = true;
            POSStatusAddItem.addVoucherAllowed = true;

            POSStatusAddItem.customerCardAllowed = true;
            POSStatusAddItem.finishedTransaction = null;

            POSStatusAddItem.openTransaction = emptyTransaction;
            // Payment can be prepared only when at least one item entry exists; null or empty item
            // entries give false.
            POSStatusAddItem.preparePaymentAllowed = itemEntryAddItems != null ? (itemEntryAddItems.Length > 0 ? true : false) : false; ;

            POSStatusAddItem.status = transactionCollectionSCO.PosStatusStatus;
            POSStatusAddItem.tenderDescriptors = null;

            POSStatusAddItem.unpreparePaymentAllowed = true;
            POSStatusAddItem.voidTransactionAllowed = true;


            ResponceaddItemData outputJsonDataAddItem = new ResponceaddItemData();

            outputJsonDataAddItem.POSStatus = POSStatusAddItem;
            // An empty GetItemsSCO text gives IFC_OK and sets isPreparePaymentSCO; any other text
            // gives IFC_ERROR_OTHER and leaves the flag as it was.
            outputJsonDataAddItem.Result = returnValueAddItems.Length == 0 ? "IFC_OK" : "IFC_ERROR_OTHER";
            if (returnValueAddItems.Length == 0) { isPreparePaymentSCO = true; }

            // The reply reuses the addItem response types, with Request set to preparePayment.
            string jsonStringResponse = JsonConvert.SerializeObject(new ResponceAddItem { Data = outputJsonDataAddItem, Request = "preparePayment" });

            return (jsonStringResponse.Length).ToString() + "\n" + jsonStringResponse;

        }



    }
}
