/*
 * Answers self-checkout requests that arrive as JSON. Each handler deserializes the request
 * string, builds a reply object and returns it framed as the serialized JSON's length, a newline,
 * then the JSON. The handlers read the current sale from shared form fields: itemEntryAddItems,
 * textEntryAddItems, amountAddItems and amountTender. They keep session state in
 * transactionCollectionSCO, such as operator status, printer credentials and command, and the
 * error-after-Z-report flag. sendFiskalCommand reads the credentials that sendFiskalAuth stored
 * there, so the auth call must come first. Each request has an Error twin that skips most side
 * effects and replies IFC_ERROR_OTHER, except JSON_signOffError, which replies IFC_OK;
 * processJSONPosEventPort sends one message over TCP and reads one reply.
 */
using System;
using System.Net.Sockets;
using Newtonsoft.Json;
using Albeno.Pos.SCO;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master
    {
        /// <summary>
        /// Always replies IFC_ERROR_OTHER for an addSimpleCoupon request, but still echoes the open
        /// sale. Its text entries are the current ones plus a loyalty line when one exists, plus a
        /// blanked coupon line at position "2".
        /// </summary>
        private string JSON_addSimpleCouponError(string jsonString)
        {
            var deserializedTransaction = JsonConvert.DeserializeObject<Albeno.Pos.SCO.addSimpleCoupon>(jsonString);
            var couponBarcode = deserializedTransaction.Data.couponId;

            var IsOkErrorMessage = string.Empty;

            // Zero-length defaults let the Length reads and copy loops below work when no items or
            // text entries have been added yet.
            var itemEntries = new ItemEntry[0];
            var itemTextEntries = new TextEntry[0];
            var amount = 0M;

            if (itemEntryAddItems != null)
            {
                // The sale total is sent as an int scaled by 100, so an amountAddItems of 12.34
                // becomes 1234; any finer fraction is dropped by the later (int) cast.
                amount = amountAddItems * 100;
                itemEntries = itemEntryAddItems;
            }
            if (textEntryAddItems != null)
            {
                itemTextEntries = textEntryAddItems;
            }

            // seqNr starts as the count of item and text entries, but it is overwritten below,
            // both as an array index and before each entry's seqNr is assigned.
            int seqNr = 0;

            if (itemEntries != null)
            {
                seqNr += itemEntries.Length;
            }
            if (itemTextEntries != null)
            {
                seqNr += itemTextEntries.Length;
            }

            // The loyalty text entry is appended only when messageLoyalty carries a non-empty
            // untranslatableText.
            if (messageLoyalty != null && messageLoyalty.untranslatableText != null && messageLoyalty.untranslatableText.Length > 0)
            {
                seqNr = seqNr + 1;

                var itemTextEntriesUpdate1 = new TextEntry[itemTextEntries.Length + 1];

                // seqNr is reused as the copy index; starting at -1 it ends at Length - 1, so the
                // increment after the loop points at the one free last slot, including 0 for an
                // empty array.
                seqNr = -1;
                foreach (var itemTextEntryItem in itemTextEntries)
                {
                    seqNr = seqNr + 1;
                    itemTextEntriesUpdate1[seqNr] = itemTextEntryItem;
                }

                seqNr = seqNr + 1;
                try
                {
                    // The loyalty line is numbered after all items and text entries: with 3 items
                    // and 2 text entries it gets 3 + 2 + 1 = 6. An exception here is swallowed, so
                    // the entry is still stored.
                    _TextEntryLoyalty.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) + (textEntryAddItems == null ? 0 : textEntryAddItems.Length) + 1;
                }
                catch { }
                itemTextEntriesUpdate1[seqNr] = _TextEntryLoyalty;

                itemTextEntries = itemTextEntriesUpdate1;
            }

            seqNr = seqNr + 1;

            // messageCoupon and _TextEntryCoupon are shared fields and are overwritten on every
            // call, so their contents do not persist from one reply to the next.
            messageCoupon.translatableTextParams = emptystringJSON;
            messageCoupon.untranslatableText = string.Empty;
            messageCoupon.translatableTextKey = string.Empty;

            _TextEntryCoupon.message = messageCoupon;
            _TextEntryCoupon.position = "2";
            _TextEntryCoupon.seqNr = seqNr;


            // The same copy-then-append pattern as the loyalty step, now adding the coupon line
            // after whatever itemTextEntries holds, which may already include the loyalty line.
            var itemTextEntriesUpdate = new TextEntry[itemTextEntries.Length + 1];

            seqNr = -1;
            foreach (var itemTextEntryItem in itemTextEntries)
            {
                seqNr = seqNr + 1;
                itemTextEntriesUpdate[seqNr] = itemTextEntryItem;
            }
            seqNr = seqNr + 1;

            try
            {
                // Counts the possibly extended itemTextEntries: continuing the example, 3 items +
                // 3 text entries + 1 gives the coupon line seqNr 7.
                _TextEntryCoupon.seqNr = (itemEntryAddItems == null ? 0 : itemEntryAddItems.Length) + (itemTextEntries == null ? 0 : itemTextEntries.Length) + 1;
            }
            catch { }
            itemTextEntriesUpdate[seqNr] = _TextEntryCoupon;


            // No transaction id or tenders are reported, and remainingAmount and change are zero
            // whatever the tender state.
            var transactionAddItem = new Transaction
            {
                cancelled = false,
                change = 0,
                itemEntries = itemEntries,
                textEntries = itemTextEntriesUpdate,
                tenderEntries = emptyTenderEntryJSON,
                remainingAmount = 0,
                totalWithTax = (int)amount,
                transactionId = "0"
            };

            var posStatusAddItems = new POSStatus
            {
                addCouponAllowed = true,
                addEtopupAllowed = true,
                addItemAllowed = true,
                addVoucherAllowed = true,
                customerCardAllowed = true,
                finishedTransaction = null,
                openTransaction = transactionAddItem,
                preparePaymentAllowed = true,
                status = transactionCollectionSCO.PosStatusStatus,
                tenderDescriptors = null,
                unpreparePaymentAllowed = true,
                voidTransactionAllowed = true
            };


            var messageAddItem = new MessageJSON
            {
                untranslatableText = IsOkErrorMessage,
                translatableTextParams = emptystringJSON,
                translatableTextKey = string.Empty
            };


            // The result is fixed, and the message text stays empty because IsOkErrorMessage is
            // never changed.
            var responceAddItemdata = new ResponceaaddSimpleCouponData
            {
                POSStatus = posStatusAddItems,
                Result = "IFC_ERROR_OTHER",
                Message = messageAddItem
            };

            var jsonAddItem = new ResponceaddSimpleCoupon()
            {
                Data = responceAddItemdata,
                Request = "addSimpleCoupon"
            };

            var json = JsonConvert.SerializeObject(jsonAddItem);
            // Framing used by every handler: the prefix is the length of the serialized string in
            // characters, so a 120-character JSON is sent as "120\n" followed by the JSON.
            return json.Length + "\n" + json;
        }

        /// <summary>
        /// Signs the operator off only when no item entries are held; an open sale makes the reply
        /// IFC_ERROR_OTHER and leaves state as it was.
        /// </summary>
        private string JSON_signOff(string jsonString)
        {

            var deserializedTransaction = JsonConvert.DeserializeObject<Albeno.Pos.SCO.getStatus>(jsonString);

            // The three customerInfo objects carry the same fixed text; they fill the error
            // details and message whether the result is OK or not.
            var responceSignOffMessageTexts = new Albeno.Pos.SCO.customerInfo
            {
                translatableTextParams = emptystringJSON,
                untranslatableText = "Greska prilikom otvaranja smene"
            };
            var responceSignOffMessage = new Albeno.Pos.SCO.customerInfo
            {
                translatableTextParams = emptystringJSON,
                untranslatableText = "Greska prilikom otvaranja smene"
            };

            var responceSignOffErrorDetails = new Albeno.Pos.SCO.ErrorDetails
            {
                attendantInfo = responceSignOffMessageTexts,
                custometInfo = responceSignOffMessage,
                urgent = true
            };
            var responceSignOffMessageDetails = new Albeno.Pos.SCO.customerInfo
            {
                translatableTextParams = emptystringJSON,
                untranslatableText = "Greska prilikom otvaranja smene"
            };

            // The reply always reports status "OperatorSignedOn"; the sign-off below changes only
            // the stored status in transactionCollectionSCO, not this object.
            var responceSignOffPOSStatus = new Albeno.Pos.SCO.ResponceAuthenticationData
            {
                customerCardAllowed = true,
                finishedTransaction = null,
                openTransaction = null,
                status = "OperatorSignedOn",
                tenderDescriptors = null
            };

            // itemEntryAddItems being null is the only test: any non-null array, even an empty
            // one, blocks the sign-off.
            var responceSignOff = new Albeno.Pos.SCO.ErrorDetailsData
            {
                ErrorDetails = responceSignOffErrorDetails,
                Message = responceSignOffMessageDetails,
                POSStatus = responceSignOffPOSStatus,
                Result = itemEntryAddItems == null ? "IFC_OK" : "IFC_ERROR_OTHER" // IFC_OK / IFC_ERROR_OTHER
            };


            if (responceSignOff.Result == "IFC_OK")
            {
                // LogOff runs first, then the stored status and the Z-report error flag are reset
                // to their signed-off values.
                LogOff();
                transactionCollectionSCO.setposStatusStatus("OperatorSignedOff");
                transactionCollectionSCO.seterrorAfterZreport("IFC_OK");
            }


            // The reply is kept in the signOnResponce field before serializing, so the last
            // sign-on or sign-off reply stays reachable after this call.
            signOnResponce = new SignOnResponce();
            signOnResponce.Data = responceSignOff;
            signOnResponce.Request = "signOff";

            var json = JsonConvert.SerializeObject(signOnResponce);
            return json.Length + "\n" + json;

        }

        /// <summary>
        /// Despite its name, replies IFC_OK unconditionally and marks the stored status as signed
        /// off, but never calls LogOff and ignores any open items.
        /// </summary>
        private string JSON_signOffError(string jsonString)
        {

            var deserializedTransaction = JsonConvert.DeserializeObject<Albeno.Pos.SCO.getStatus>(jsonString);

            var responceSignOffMessageTexts = new Albeno.Pos.SCO.customerInfo
            {
                translatableTextParams = emptystringJSON,
                untranslatableText = "Greska prilikom otvaranja smene"
            };
            var responceSignOffMessage = new Albeno.Pos.SCO.customerInfo
            {
                translatableTextParams = emptystringJSON,
                untranslatableText = "Greska prilikom otvaranja smene"
            };

            var responceSignOffErrorDetails = new Albeno.Pos.SCO.ErrorDetails
            {
                attendantInfo = responceSignOffMessageTexts,
                custometInfo = responceSignOffMessage,
                urgent = true
            };
            var responceSignOffMessageDetails = new Albeno.Pos.SCO.customerInfo
            {
                translatableTextParams = emptystringJSON,
                untranslatableText = "Greska prilikom otvaranja smene"
            };

            var responceSignOffPOSStatus = new Albeno.Pos.SCO.ResponceAuthenticationData
            {
                customerCardAllowed = true,
                finishedTransaction = null,
                openTransaction = null,
                status = "OperatorSignedOn",
                tenderDescriptors = null
            };

            var responceSignOff = new Albeno.Pos.SCO.ErrorDetailsData
            {
                ErrorDetails = responceSignOffErrorDetails,
                Message = responceSignOffMessageDetails,
                POSStatus = responceSignOffPOSStatus,
                Result = "IFC_OK" // IFC_OK / IFC_ERROR_OTHER
            };


            // Result was fixed to IFC_OK above, so this block always runs.
            if (responceSignOff.Result == "IFC_OK")
            {

                transactionCollectionSCO.setposStatusStatus("OperatorSignedOff");
                transactionCollectionSCO.seterrorAfterZreport("IFC_OK");
            }
            signOnResponce = new SignOnResponce();
            signOnResponce.Data = responceSignOff;
            signOnResponce.Request = "signOff";

            var json = JsonConvert.SerializeObject(signOnResponce);
            return json.Length + "\n" + json;

        }

        /// <summary>
        /// Voids the whole open sale and replies IFC_OK with the totals as they stood before the
        /// void.
        /// </summary>
        private string JSON_voidTransaction(string jsonString)
        {
            var deserializedTransaction = JsonConvert.DeserializeObject<Albeno.Pos.SCO.voidTransaction>(jsonString);

            var amount = 0M;

            amount = amountAddItems * 100;


            // Difference between tendered and sale amounts, both truncated to int; positive means
            // change is due, negative means money is still owed.
            var itemTotalWithTaxAmunt = (int)amountTender - (int)amount;
            var itemTotalWithTax = 0;
            // Any positive difference up to 100 is raised to exactly 100; for example, 60 becomes
            // 100.
            if (itemTotalWithTaxAmunt <= 100 && itemTotalWithTaxAmunt > 0)
            {
                itemTotalWithTax = 100;
            }
            else
            {
                // Otherwise the difference is rounded to a multiple of 100, half up on the
                // remainder: 270 gives k=70, l=2 and then l=3, so 300. For -270, C# gives k=-70
                // and l=-2, so it stays -200.
                var k = itemTotalWithTaxAmunt % 100;
                var l = (int)itemTotalWithTaxAmunt / 100;
                if (k >= 50) l = l + 1;

                itemTotalWithTax = l * 100;
            }


            // A positive rounded value becomes change, and a negative one becomes remainingAmount:
            // -200 yields change 0 and remainingAmount 200.
            var transactionAddItem = new Albeno.Pos.SCO.Transaction
            {
                cancelled = false,
                change = itemTotalWithTax > 0 ? itemTotalWithTax : 0,
                itemEntries = itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON,
                textEntries = textEntryAddItems != null ? textEntryAddItems : emptyTextEntryJSON,
                remainingAmount = itemTotalWithTax < 0 ? Math.Abs(itemTotalWithTax) : 0,
                tenderEntries = emptyTenderEntryJSON,
                totalWithTax = (int)amount,
                transactionId = string.Empty
            };
            // The id joins the POS number and the current receipt; any exception, such as a
            // missing user or point, falls back to "0".
            try
            {
                transactionAddItem.transactionId = posConfiguration.PosNumber + "-" + host.User.Point.Receipt;
            }
            catch
            {
                transactionAddItem.transactionId = "0";
            }


            // Coupons are reported as not allowed in this state, unlike the coupon-error reply,
            // which allows them.
            var posStatusAddItems = new Albeno.Pos.SCO.POSStatus
            {
                addCouponAllowed = false,
                addEtopupAllowed = true,
                addItemAllowed = true,
                addVoucherAllowed = true,
                customerCardAllowed = true,
                finishedTransaction = null,
                openTransaction = transactionAddItem,
                preparePaymentAllowed = true,
                status = transactionCollectionSCO.PosStatusStatus,
                tenderDescriptors = null,
                unpreparePaymentAllowed = true,
                voidTransactionAllowed = true
            };


            var responceAddItemdata = new Albeno.Pos.SCO.ResponceaddItemData
            {
                POSStatus = posStatusAddItems,
                Result = "IFC_OK"
            };

            var jsonAddItem = new Albeno.Pos.SCO.ResponceAddItem()
            {
                Data = responceAddItemdata,
                Request = "voidTransaction"
            };

            // The result is fixed to IFC_OK, so the void always runs. The reply object was built
            // first, so its amounts, change and remainingAmount come from before the void.
            if (responceAddItemdata.Result == "IFC_OK")
            {
                // The order is void the bill, run CashPaySCO_AAA with an empty tender string, then
                // raise IS_VOID_TRANSACTION for whatever reads that flag later.
                VoidBillSCO_AAA();
                var tender = string.Empty;
                CashPaySCO_AAA(tender);
                IS_VOID_TRANSACTION = true;

            }

            var json = JsonConvert.SerializeObject(jsonAddItem);
            return json.Length + "\n" + json;
        }

        /// <summary>
        /// Builds the same pre-void totals as JSON_voidTransaction but replies IFC_ERROR_OTHER and
        /// leaves the sale untouched.
        /// </summary>
        private string JSON_voidTransactionError(string jsonString)
        {
            var deserializedTransaction = JsonConvert.DeserializeObject<Albeno.Pos.SCO.voidTransaction>(jsonString);

            var amount = 0M;

            amount = amountAddItems * 100;


            var itemTotalWithTaxAmunt = (int)amountTender - (int)amount;
            var itemTotalWithTax = 0;
            if (itemTotalWithTaxAmunt <= 100 && itemTotalWithTaxAmunt > 0)
            {
                itemTotalWithTax = 100;
            }
            else
            {
                var k = itemTotalWithTaxAmunt % 100;
                var l = (int)itemTotalWithTaxAmunt / 100;
                if (k >= 50) l = l + 1;

                itemTotalWithTax = l * 100;
            }

            var transactionAddItem = new Albeno.Pos.SCO.Transaction
            {
                cancelled = false,
                change = itemTotalWithTax > 0 ? itemTotalWithTax : 0,
                itemEntries = itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON,
                textEntries = textEntryAddItems != null ? textEntryAddItems : emptyTextEntryJSON,
                remainingAmount = itemTotalWithTax < 0 ? Math.Abs(itemTotalWithTax) : 0,
                tenderEntries = emptyTenderEntryJSON,
                totalWithTax = (int)amount,
                transactionId = string.Empty
            };

            try
            {
                transactionAddItem.transactionId = posConfiguration.PosNumber + "-" + host.User.Point.Receipt;
            }
            catch
            {
                transactionAddItem.transactionId = "0";
            }


            var posStatusAddItems = new Albeno.Pos.SCO.POSStatus
            {
                addCouponAllowed = false,
                addEtopupAllowed = true,
                addItemAllowed = true,
                addVoucherAllowed = true,
                customerCardAllowed = true,
                finishedTransaction = null,
                openTransaction = transactionAddItem,
                preparePaymentAllowed = true,
                status = transactionCollectionSCO.PosStatusStatus,
                tenderDescriptors = null,
                unpreparePaymentAllowed = true,
                voidTransactionAllowed = true
            };


            var responceAddItemdata = new Albeno.Pos.SCO.ResponceaddItemData
            {
                POSStatus = posStatusAddItems,
                Result = "IFC_ERROR_OTHER"
            };


            var jsonAddItem = new Albeno.Pos.SCO.ResponceAddItem()
            {
                Data = responceAddItemdata,
                Request = "voidTransaction"
            };

            var json = JsonConvert.SerializeObject(jsonAddItem);
            return json.Length + "\n" + json;
        }

        /// <summary>
        /// Voids one entry by barcode and amount, refreshes the shared item state, and replies with
        /// the refreshed totals.
        /// </summary>
        private string JSON_voidEntry(string jsonString)
        {
            var deserializedTransaction = JsonConvert.DeserializeObject<Albeno.Pos.SCO.voidEntry>(jsonString);

            // An empty string from VoidItemSCO means success; any text makes the reply
            // IFC_ERROR_OTHER.
            var sVoidEntryResult = VoidItemSCO(deserializedTransaction.Data.barcode, deserializedTransaction.Data.amount);

            // Runs after the void so the totals below use the refreshed out-fields. decimal.Parse
            // uses the current culture and throws if the amount string is null or not a number.
            returnValueAddItems = GetItemsSCO(decimal.Parse(deserializedTransaction.Data.amount), deserializedTransaction.Data.barcode, out itemEntryAddItems, out amountAddItems, out textEntryAddItems);

            // Mirrors the refreshed fields into transactionCollectionSCO so its copy matches this
            // form's state.
            transactionCollectionSCO.setitemEntryAddItems(itemEntryAddItems);
            transactionCollectionSCO.setamountAddItems(amountAddItems);
            transactionCollectionSCO.setreturnValueAddItems(returnValueAddItems);


            var amount = 0M;

            amount = amountAddItems * 100;


            var itemTotalWithTaxAmunt = (int)amountTender - (int)amount;
            var itemTotalWithTax = 0;
            if (itemTotalWithTaxAmunt <= 100 && itemTotalWithTaxAmunt > 0)
            {
                itemTotalWithTax = 100;
            }
            else
            {
                var k = itemTotalWithTaxAmunt % 100;
                var l = (int)itemTotalWithTaxAmunt / 100;
                if (k >= 50) l = l + 1;

                itemTotalWithTax = l * 100;
            }

            var transactionAddItem = new Albeno.Pos.SCO.Transaction
            {
                cancelled = false,
                change = itemTotalWithTax > 0 ? itemTotalWithTax : 0,
                itemEntries = itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON,
                textEntries = textEntryAddItems != null ? textEntryAddItems : emptyTextEntryJSON,
                tenderEntries = emptyTenderEntryJSON,
                remainingAmount = itemTotalWithTax < 0 ? Math.Abs(itemTotalWithTax) : 0,
                totalWithTax = (int)amount,
                transactionId = string.Empty
            };

            try
            {
                transactionAddItem.transactionId = posConfiguration.PosNumber + "-" + host.User.Point.Receipt;
            }
            catch
            {
                transactionAddItem.transactionId = "0";
            }


            var posStatusAddItems = new Albeno.Pos.SCO.POSStatus
            {
                addCouponAllowed = false,
                addEtopupAllowed = true,
                addItemAllowed = true,
                addVoucherAllowed = true,
                customerCardAllowed = true,
                finishedTransaction = null,
                openTransaction = transactionAddItem,
                preparePaymentAllowed = true,
                status = transactionCollectionSCO.PosStatusStatus,
                tenderDescriptors = null,
                unpreparePaymentAllowed = true,
                voidTransactionAllowed = true
            };


            // The result follows only the void outcome; the refresh above runs and is reported
            // either way.
            var responceAddItemdata = new Albeno.Pos.SCO.ResponceaddItemData
            {
                POSStatus = posStatusAddItems,
                Result = sVoidEntryResult.Length == 0 ? "IFC_OK" : "IFC_ERROR_OTHER" // IFC_OK / IFC_ERROR_OTHER
            };

            var jsonAddItem = new Albeno.Pos.SCO.ResponceAddItem()
            {
                Data = responceAddItemdata,
                Request = "voidEntry"
            };

            var json = JsonConvert.SerializeObject(jsonAddItem);
            return json.Length + "\n" + json;
        }

        /// <summary>
        /// Replies IFC_ERROR_OTHER without voiding; it re-stores the current item fields in
        /// transactionCollectionSCO and reports the same rounded totals.
        /// </summary>
        private string JSON_voidEntryError(string jsonString)
        {
            var deserializedTransaction = JsonConvert.DeserializeObject<Albeno.Pos.SCO.voidEntry>(jsonString);

            transactionCollectionSCO.setitemEntryAddItems(itemEntryAddItems);
            transactionCollectionSCO.setamountAddItems(amountAddItems);
            transactionCollectionSCO.setreturnValueAddItems(returnValueAddItems);


            var amount = 0M;

            amount = amountAddItems * 100;


            var itemTotalWithTaxAmunt = (int)amountTender - (int)amount;
            var itemTotalWithTax = 0;
            if (itemTotalWithTaxAmunt <= 100 && itemTotalWithTaxAmunt > 0)
            {
                itemTotalWithTax = 100;
            }
            else
            {
                var k = itemTotalWithTaxAmunt % 100;
                var l = (int)itemTotalWithTaxAmunt / 100;
                if (k >= 50) l = l + 1;

                itemTotalWithTax = l * 100;
            }


            var transactionAddItem = new Albeno.Pos.SCO.Transaction
            {
                cancelled = false,
                change = itemTotalWithTax > 0 ? itemTotalWithTax : 0,
                itemEntries = itemEntryAddItems != null ? itemEntryAddItems : emptyItemEntryJSON,
                textEntries = textEntryAddItems != null ? textEntryAddItems : emptyTextEntryJSON,
                remainingAmount = itemTotalWithTax < 0 ? Math.Abs(itemTotalWithTax) : 0,
                tenderEntries = emptyTenderEntryJSON,
                totalWithTax = (int)amount,
                transactionId = string.Empty
            };

            try
            {
                transactionAddItem.transactionId = posConfiguration.PosNumber + "-" + host.User.Point.Receipt;
            }
            catch
            {
                transactionAddItem.transactionId = "0";
            }


            var posStatusAddItems = new Albeno.Pos.SCO.POSStatus
            {
                addCouponAllowed = false,
                addEtopupAllowed = true,
                addItemAllowed = true,
                addVoucherAllowed = true,
                customerCardAllowed = true,
                finishedTransaction = null,
                openTransaction = transactionAddItem,
                preparePaymentAllowed = true,
                status = transactionCollectionSCO.PosStatusStatus,
                tenderDescriptors = null,
                unpreparePaymentAllowed = true,
                voidTransactionAllowed = true
            };


            var responceAddItemdata = new Albeno.Pos.SCO.ResponceaddItemData
            {
                POSStatus = posStatusAddItems,
                Result = "IFC_ERROR_OTHER"
            };

            var jsonAddItem = new Albeno.Pos.SCO.ResponceAddItem()
            {
                Data = responceAddItemdata,
                Request = "voidEntry"
            };

            var json = JsonConvert.SerializeObject(jsonAddItem);
            return json.Length + "\n" + json;
        }

        /// <summary>
        /// Checks a fiscal-printer credential string and stores both it and the user code derived
        /// from it in transactionCollectionSCO for later fiscal commands.
        /// </summary>
        private string JSON_sendFiskalAuth(string jsonString)
        {
            var deserializedTransaction = JsonConvert.DeserializeObject<sendFiskalAuth>(jsonString);

            var DetailMeg1 = string.Empty;
            // Password and MSRString are written as "***" so the log carries only the user and
            // request names.
            DetailMeg1 += "    GETTING Deserialized back" + "\n";
            DetailMeg1 += "\n";
            DetailMeg1 += "           password >> ***" + "\n";
            DetailMeg1 += "           user >> " + deserializedTransaction.Data.AuthenticationData.user + "\n";
            DetailMeg1 += "           MSRString >> ***" + "\n";
            DetailMeg1 += "           request >> " + deserializedTransaction.Request;
            // Logging goes through BeginInvoke, so this handler queues the log call and returns
            // without waiting for LogMeJSON.
            this.BeginInvoke(new Action<string>(LogMeJSON), DetailMeg1);


            // Credentials are stored before validation, so they are kept even when the check
            // fails.
            if (transactionCollectionSCO != null) transactionCollectionSCO.setprinterCredentials(deserializedTransaction.Data.MSRString); // MSRString

            var UserFiscalCode = 0;
            // A code is accepted only when the result starts with "#": "#12" gives 12. "#abc"
            // fails to parse and gives 0, and "" or "12" without "#" leave it at 0.
            var sValidateResult = ValidateFiscalCommandsSCO(deserializedTransaction.Data.MSRString);

            if (sValidateResult.Length > 0)
            {
                if (sValidateResult.StartsWith("#"))
                {
                    try
                    {
                        UserFiscalCode = int.Parse(sValidateResult.Remove(0, 1));
                    }
                    catch
                    {
                        UserFiscalCode = 0;
                    }
                }
            }

            if (transactionCollectionSCO != null) transactionCollectionSCO.setprinterRightsUser(UserFiscalCode);

            // Only a code above zero counts as success, so "#0" or "#-5" reply IFC_ERROR_OTHER.
            var responceAddItemdata = new Albeno.Pos.SCO.ResponceSendFiskalAuthdata
            {
                Result = UserFiscalCode > 0 ? "IFC_OK" : "IFC_ERROR_OTHER"
            };

            var jsonAddItem = new Albeno.Pos.SCO.ResponceSendFiskalAuth()
            {
                Data = responceAddItemdata,
                Request = "sendFiskalAuth"
            };

            var json = JsonConvert.SerializeObject(jsonAddItem);
            return json.Length + "\n" + json;
        }

        /// <summary>
        /// Logs the request like JSON_sendFiskalAuth, then replies IFC_ERROR_OTHER without storing
        /// credentials or rights.
        /// </summary>
        private string JSON_sendFiskalAuthError(string jsonString)
        {
            var deserializedTransaction = JsonConvert.DeserializeObject<sendFiskalAuth>(jsonString);

            var DetailMeg1 = string.Empty;
            DetailMeg1 += "    GETTING Deserialized back" + "\n";
            DetailMeg1 += "\n";
            DetailMeg1 += "           password >> ***" + "\n";
            DetailMeg1 += "           user >> " + deserializedTransaction.Data.AuthenticationData.user + "\n";
            DetailMeg1 += "           MSRString >> ***" + "\n";
            DetailMeg1 += "           request >> " + deserializedTransaction.Request;
            this.BeginInvoke(new Action<string>(LogMeJSON), DetailMeg1);


            var responceAddItemdata = new Albeno.Pos.SCO.ResponceSendFiskalAuthdata
            {
                Result = "IFC_ERROR_OTHER"
            };

            var jsonAddItem = new Albeno.Pos.SCO.ResponceSendFiskalAuth()
            {
                Data = responceAddItemdata,
                Request = "sendFiskalAuth"
            };

            var json = JsonConvert.SerializeObject(jsonAddItem);
            return json.Length + "\n" + json;
        }

        /// <summary>
        /// Runs a fiscal-printer command with the credentials stored by the auth request and
        /// returns the validator's text as the reply message.
        /// </summary>
        private string JSON_sendFiskalCommand(string jsonString)
        {

            var deserializedTransaction = JsonConvert.DeserializeObject<sendFiskalAuthRequest>(jsonString);

            var DetailMeg1 = string.Empty;
            DetailMeg1 += "Deserialized back" + "\n";
            DetailMeg1 += "\n";
            DetailMeg1 += "password >> ***" + "\n";
            DetailMeg1 += "user >> " + deserializedTransaction.Data.AuthenticationData.user + "\n";
            DetailMeg1 += "command >> " + deserializedTransaction.Data.command + "\n";
            DetailMeg1 += "dateFrom >> " + deserializedTransaction.Data.dateFrom + "\n";
            DetailMeg1 += "dateTo >> " + deserializedTransaction.Data.dateTo + "\n";
            DetailMeg1 += "Request >> " + deserializedTransaction.Request;
            this.BeginInvoke(new Action<string>(LogMeJSON), DetailMeg1);


            // Re-stores the credentials already held, then records the requested command before it
            // is validated.
            transactionCollectionSCO.setprinterCredentials(transactionCollectionSCO.PrinterCredentials);
            transactionCollectionSCO.setprinterCommand(deserializedTransaction.Data.command);


            // An empty result means success; any text is both the failure reason in the message
            // and the reason for IFC_ERROR_OTHER.
            var sValidateResult = ValidateFiscalSCO(transactionCollectionSCO.PrinterCredentials, deserializedTransaction.Data.command, deserializedTransaction.Data.dateFrom, deserializedTransaction.Data.dateTo);

            var messageAddItem = new Albeno.Pos.SCO.MessageJSON
            {
                translatableTextParams = emptystringJSON,
                untranslatableText = sValidateResult,
                translatableTextKey = string.Empty
            };


            // The reply is kept in the ResponceaddItemData field, not a local, so it stays
            // reachable after this call.
            ResponceaddItemData = new Albeno.Pos.SCO.ResponceSendFiskalAuthdata
            {
                Result = sValidateResult.Length == 0 ? "IFC_OK" : "IFC_ERROR_OTHER",
                Message = messageAddItem
            };

            // Only for a "z" command, in either case: an empty result or a result of exactly 47
            // characters sets the Z-report error flag. A null command throws at ToLower.
            if (deserializedTransaction.Data.command.ToLower() == "z")
            {
                if (sValidateResult.Length == 0 || sValidateResult.Length == 47)
                {
                    transactionCollectionSCO.seterrorAfterZreport("IFC_ERROR_OTHER");
                }
            }

            // The stored command is cleared on failure, except for a 47-character result, which
            // keeps it; that result still replies IFC_ERROR_OTHER because its length is not zero.
            if (sValidateResult.Length > 0 && sValidateResult.Length != 47)
            {
                transactionCollectionSCO.setprinterCommand(string.Empty);
            }


            var jsonAddItem = new Albeno.Pos.SCO.ResponceSendFiskalAuth()
            {
                Data = ResponceaddItemData,
                Request = "sendFiskalCommand"
            };

            var json = JsonConvert.SerializeObject(jsonAddItem);
            return json.Length + "\n" + json;
        }

        /// <summary>
        /// Records the command like JSON_sendFiskalCommand but skips validation, replies
        /// IFC_ERROR_OTHER with an empty message, and always sets the Z-report error flag.
        /// </summary>
        private string JSON_sendFiskalCommandError(string jsonString)
        {
            var deserializedTransaction = JsonConvert.DeserializeObject<sendFiskalAuthRequest>(jsonString);

            var DetailMeg1 = string.Empty;
            DetailMeg1 += "Deserialized back" + "\n";
            DetailMeg1 += "\n";
            DetailMeg1 += "password >> ***" + "\n";
            DetailMeg1 += "user >> " + deserializedTransaction.Data.AuthenticationData.user + "\n";
            DetailMeg1 += "command >> " + deserializedTransaction.Data.command + "\n";
            DetailMeg1 += "dateFrom >> " + deserializedTransaction.Data.dateFrom + "\n";
            DetailMeg1 += "dateTo >> " + deserializedTransaction.Data.dateTo + "\n";
            DetailMeg1 += "Request >> " + deserializedTransaction.Request;
            this.BeginInvoke(new Action<string>(LogMeJSON), DetailMeg1);


            transactionCollectionSCO.setprinterCredentials(transactionCollectionSCO.PrinterCredentials);
            transactionCollectionSCO.setprinterCommand(deserializedTransaction.Data.command);



            var sValidateResult = string.Empty;

            var messageAddItem = new Albeno.Pos.SCO.MessageJSON
            {
                translatableTextParams = emptystringJSON,
                untranslatableText = sValidateResult,
                translatableTextKey = string.Empty
            };


            ResponceaddItemData = new Albeno.Pos.SCO.ResponceSendFiskalAuthdata
            {
                Result = "IFC_ERROR_OTHER",
                Message = messageAddItem
            };

            transactionCollectionSCO.seterrorAfterZreport("IFC_ERROR_OTHER");

            var jsonAddItem = new Albeno.Pos.SCO.ResponceSendFiskalAuth()
            {
                Data = ResponceaddItemData,
                Request = "sendFiskalCommand"
            };

            var json = JsonConvert.SerializeObject(jsonAddItem);
            return json.Length + "\n" + json;
        }

        /// <summary>
        /// Sends message to the connected client and returns the single reply read back, or an
        /// empty string if the stream cannot be read or an exception occurs.
        /// </summary>
        public string processJSONPosEventPort(NetworkStream stream, string message, TcpClient tcpClient)
        {
            var response = string.Empty;

            var WorkPOSEVENTS = true;

            byte[] bytesPOSEVENTS = null;

            bytesPOSEVENTS = new byte[tcpClient.ReceiveBufferSize];


            // The trimmed message is sent as UTF-8 bytes, so leading and trailing whitespace never
            // reaches the client.
            bytesPOSEVENTS = System.Text.Encoding.UTF8.GetBytes(message.Trim());

            // nwStream[2] is replaced by this client's stream, so later users of that slot see
            // this connection.
            nwStream[2] = tcpClient.GetStream();
            nwStream[2].Write(bytesPOSEVENTS, 0, bytesPOSEVENTS.Length);


            // Every branch clears WorkPOSEVENTS, so the loop body runs once: one read attempt,
            // with no retry.
            while (WorkPOSEVENTS)
            {
                try
                {
                    if (nwStream[2].CanRead)
                    {

                        if (bytesPOSEVENTS != null)
                        {
                            Array.Clear(bytesPOSEVENTS, 0, bytesPOSEVENTS.Length);
                        }
                        bytesPOSEVENTS = new byte[tcpClient.ReceiveBufferSize];


                        // A reply split across several TCP segments is read on to the length its
                        // prefix gives, and returned whole.
                        var bytesRead = ReadRestOfMessage(nwStream[2], ref bytesPOSEVENTS, nwStream[2].Read(bytesPOSEVENTS, 0, bytesPOSEVENTS.Length));
                        // Only the bytesRead bytes are decoded, so unused buffer space does not
                        // enter the reply.
                        response = System.Text.Encoding.UTF8.GetString(bytesPOSEVENTS, 0, bytesRead);
                        WorkPOSEVENTS = false;
                    }
                    else
                    {
                        // A stream that cannot be read closes the client and its stream, and
                        // response stays empty.
                        tcpClient.Close();
                        nwStream[2].Close();
                        WorkPOSEVENTS = false;
                    }
                }
                catch (Exception exc)
                {
                    // The exception message is logged and the method returns an empty reply
                    // instead of throwing.
                    this.BeginInvoke(new Action<string>(LogMeJSON), exc.Message);
                    WorkPOSEVENTS = false;
                }

            }
            // The listener stops after this one exchange, whether it succeeded or failed.
            TcpServerListenerPOSEVENTS.Stop();

            return response;
        }
    }
}
