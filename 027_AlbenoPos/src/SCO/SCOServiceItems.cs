/*
 * Declares the data objects used on the self-checkout side. These are a payment entry with a kind,
 * whole-number amount and voucher, a scanned item entry with entry id, item id, quantity and EAN,
 * and TransactionCollectionSCO, which keeps the state of one exchange. TransactionCollectionSCO
 * stores values through set methods and exposes them through read-only properties, so a value
 * written by one part of the code is read later by another through the same instance. Three of its
 * properties are counters that advance on every read, which makes the number and order of reads
 * matter.
 */
using Albeno.Pos;
using System.Collections.Generic;




namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Amount is an int, so a fractional amount cannot be held here.
    /// </summary>
    public class PaymentTypeSCO
    {
        public PaymentTypeSCO(PaymentsSCO name, int amount, string voucher)
        {
            Name = name; Amount = amount; Voucher = voucher;
        }
        public PaymentsSCO Name { get; set; }
        public int Amount { get; set; }
        public string Voucher { get; set; }
       
    }

    /// <summary>
    /// Ean is kept as a string here, unlike the int Ean of ReceiptRecord, so leading zeros survive.
    /// </summary>
    public class ItemCollectionSCO
    {
        public ItemCollectionSCO(int entryID, int itemID, decimal quantity, string ean)
        {
            EntryID = entryID;
            ItemID = itemID;
            Quantity = quantity;
            Ean = ean;
        }
        public int EntryID { get; set; }
        public int ItemID { get; set; }
        public decimal Quantity { get; set; }
        public string Ean { get; set; }
    }

    /// <summary>
    /// Mutable state for one transaction. Setters store values as given, except that item details,
    /// response data and the payment list have their own null handling.
    /// </summary>
    public class TransactionCollectionSCO
    {
        private ErrorDetailsData errorDetailsData;
        private int requestID;
        private List<PaymentTypeSCO> paymentTypeSCO;
        private int seqID;
        private int itemID;

        private string returnValueGetItemDetails;
        private ItemDetails itemDetails;
        private getItemsDetailsResponceData getItemsDetailsResponceData;
        private transactionFinishedData transactionFinishedDataEnd;

        private ItemEntry[] itemEntryAddItems;
        private TextEntry[] textEntryAddItems;
        private decimal amountAddItems;
        private decimal amountTender;
        private decimal amountPayedSoFar;
        /// <summary>
        /// The constructor assigns these same values again after the initializers run, so a default
        /// changed only here is overwritten.
        /// </summary>
        private string returnValueAddItems = string.Empty;
        private string returnValueAddTender = string.Empty;
        private string barcodecoupon = string.Empty;
        private string barcodeItemDetails = string.Empty;
        private string printerCredentials = string.Empty;
        private int printerRightsUser;
        private string printerCommand = string.Empty;
        private bool callBacksAllowed;
        private string posStatusStatus = "OperatorSignedOff";
        private string errorAfterZreport = "IFC_OK";
        private string barcodevoucherCallBackCheck = string.Empty;
        private string barcodeItemDetailsItemOnly = string.Empty;

        /// <summary>
        /// Its values are the ones that take effect. seqID and itemID are not set here and start at
        /// 0.
        /// </summary>
        public TransactionCollectionSCO()
        {
            errorDetailsData = null;
            requestID = 0;
            paymentTypeSCO = new List<PaymentTypeSCO>();

            returnValueGetItemDetails = string.Empty;
            itemDetails = new ItemDetails();
            getItemsDetailsResponceData = new getItemsDetailsResponceData();
            transactionFinishedDataEnd = null;

            itemEntryAddItems = null;
            textEntryAddItems = null;
            amountAddItems = 0;
            amountTender = 0;
            amountPayedSoFar = 0;
            returnValueAddItems = string.Empty;
            returnValueAddTender = string.Empty;

            barcodecoupon = string.Empty;
            barcodeItemDetails = string.Empty;

            printerCredentials = string.Empty;
            printerRightsUser = 0;
            printerCommand = string.Empty;

            callBacksAllowed = false;
            posStatusStatus = "OperatorSignedOff";
            errorAfterZreport = "IFC_OK";

            barcodevoucherCallBackCheck = string.Empty;

            barcodeItemDetailsItemOnly = string.Empty;
        }

        public void setbarcodeItemDetailsItemOnly(string _barcodeItemDetailsItemOnly) { barcodeItemDetailsItemOnly = _barcodeItemDetailsItemOnly; }
        public void setbarcodevoucherCallBackCheck(string _barcodevoucherCallBackCheck) { barcodevoucherCallBackCheck = _barcodevoucherCallBackCheck; }
        public void seterrorAfterZreport(string _errorAfterZreport) { errorAfterZreport = _errorAfterZreport; }
        public void setposStatusStatus(string _posStatusStatus) { posStatusStatus = _posStatusStatus; }
        public void setcallBacksAllowed(bool _callBacksAllowed) { callBacksAllowed = _callBacksAllowed; }
        public void setprinterCommand(string _printerCommand) { printerCommand = _printerCommand; }
        public void setprinterRightsUser(int _printerRightsUser) { printerRightsUser = _printerRightsUser; }
        public void setprinterCredentials(string _printerCredentials) { printerCredentials = _printerCredentials; }
        public void setbarcodeItemDetails(string _barcodeItemDetails) { barcodeItemDetails = _barcodeItemDetails; }
        public void setbarcodecoupon(string _barcodecoupon) { barcodecoupon = _barcodecoupon; }
        public void setreturnValueAddTender(string _returnValueAddTender) { returnValueAddTender = _returnValueAddTender; }
        public void setreturnValueAddItems(string _returnValueAddItems) { returnValueAddItems = _returnValueAddItems; }
        public void setamountPayedSoFar(decimal _amountPayedSoFar) { amountPayedSoFar = _amountPayedSoFar; }
        public void setamountTender(decimal _amountTender) { amountTender = _amountTender; }
        public void setamountAddItems(decimal _amountAddItems) { amountAddItems = _amountAddItems; }
        public void setitemEntryAddItems(ItemEntry[] _itemEntryAddItems) { itemEntryAddItems = _itemEntryAddItems; }
        public void settextEntryAddItems(TextEntry[] _textEntryAddItems) { textEntryAddItems = _textEntryAddItems; }

        public void settransactionFinishedDataEnd(transactionFinishedData _transactionFinishedDataEnd) { transactionFinishedDataEnd = _transactionFinishedDataEnd; }

        /// <summary>
        /// A null argument is swapped for a new empty object, so GetItemsDetailsResponceData never
        /// returns null.
        /// </summary>
        public void setItemsDetailsResponceData(getItemsDetailsResponceData _getItemsDetailsResponceData)
        {
            if (_getItemsDetailsResponceData == null)
            { getItemsDetailsResponceData = new getItemsDetailsResponceData(); }
            else
            {
                getItemsDetailsResponceData = _getItemsDetailsResponceData;
            }
        }
        /// <summary>
        /// Same null rule as setItemsDetailsResponceData: ItemDetails never returns null.
        /// </summary>
        public void setItemDetails(ItemDetails _itemdetails) {
            if (_itemdetails == null)
            { itemDetails = new ItemDetails(); }
            else
            {
                itemDetails = _itemdetails;
            }
        }
        /// <summary>
        /// Unlike the item detail setters, null is stored as given, so SignoOnErrorDetailsData can
        /// return null.
        /// </summary>
        public void setErrorDetailsData(ErrorDetailsData _errorDetailsData)
        {
            errorDetailsData = _errorDetailsData;
        }

        /// <summary>
        /// A null argument empties the current list in place and keeps the same instance. Any other
        /// list is stored by reference, so later changes the caller makes to it show here. If the
        /// stored list is already null and null is passed, it stays null.
        /// </summary>
        public void setPaymentTypeSCO(List<PaymentTypeSCO> _paymentTypeSCO)
        {
            if ((_paymentTypeSCO == null) && (paymentTypeSCO != null))
            { paymentTypeSCO.Clear(); }
            else
            {
                paymentTypeSCO = _paymentTypeSCO;
            }
        }

        public void setReturnValueGetItemDetails(string returnvaluegetitemdetails) { returnValueGetItemDetails = returnvaluegetitemdetails; }
        public void setSeqId(int seqid) { seqID = seqid; }
        public void setItemID(int itemid) { itemID = itemid; }

        public ErrorDetailsData SignoOnErrorDetailsData { get { return errorDetailsData; } }


        /// <summary>
        /// Each read increments the counter first and returns the new value, so two reads give two
        /// different ids. Example: after setSeqId(5), GetSeqID returns 6, then 7. GetItemID works
        /// the same way from setItemID. GetRequestID starts at 0 with no setter, so its first read
        /// returns 1.
        /// </summary>
        public int GetSeqID { get { seqID++; return seqID; } }
        public int GetItemID { get { itemID++; return itemID; } }
        public int GetRequestID { get { requestID++; return requestID; } }

        public string ReturnValueGetItemDetails { get { return returnValueGetItemDetails; } }
        public ItemDetails ItemDetails { get { return itemDetails; } }
        public getItemsDetailsResponceData GetItemsDetailsResponceData { get { return getItemsDetailsResponceData; } }
        /// <summary>
        /// Null until settransactionFinishedDataEnd is called.
        /// </summary>
        public transactionFinishedData TransactionFinishedDataEnd { get { return transactionFinishedDataEnd; } }

        /// <summary>
        /// Both arrays are null until set and are returned as stored, so the caller and this object
        /// share the same array.
        /// </summary>
        public ItemEntry[] ItemEntryAddItems { get { return itemEntryAddItems; } }
        public TextEntry[] TextEntryAddItems { get { return textEntryAddItems; } }
        public decimal AmountAddItems { get { return amountAddItems; } }
        public decimal AmountTender { get { return amountTender; } }
        public decimal AmountPayedSoFar { get { return amountPayedSoFar; } }
        public string ReturnValueAddItems { get { return returnValueAddItems; } }
        public string ReturnValueAddTender { get { return returnValueAddTender; } }

        public string BarCodeCoupon { get { return barcodecoupon; } }
        public string BarCodeItemDetails { get { return barcodeItemDetails; } }


        public string PrinterCredentials { get { return printerCredentials; } }
        public int PrinterRightsUser { get { return printerRightsUser; } }
        public string PrinterCommand { get { return printerCommand; } }

        public bool CallBacksAllowed { get { return callBacksAllowed; } }
        public string PosStatusStatus { get { return posStatusStatus; } }
        public string ErrorAfterZreport { get { return errorAfterZreport; } }
        public string BarCodeVoucherCallBackCheck { get { return barcodevoucherCallBackCheck; } }
        public string BarCodeItemDetailsItemOnly { get { return barcodeItemDetailsItemOnly; } }

    }
}
