/*
 * Defines the data contracts for JSON messages exchanged with a point-of-sale service: request
 * envelopes, their payloads, and the response shapes read back. Each request envelope pairs a
 * Request string with a Data payload. Most payloads embed an AuthenticationData block, so
 * credentials travel inside every call rather than being kept in shared state. Responses mostly
 * expose a Result string plus a status snapshot whose transactions reuse ItemEntry, TenderEntry
 * and TextEntry. No DataMember sets a Name, so every wire key is the property name exactly as
 * spelled, and renaming a property changes the message format.
 */
using System;

namespace Albeno.Pos.SCO {

    using System.Runtime.Serialization;
    /// <summary>
    /// Payload of the activate reply, reduced to one result string. No DataMember here sets
    /// IsRequired, so a reply that lacks the key still deserializes and leaves result null; callers
    /// must treat null as a possible value.
    /// </summary>
    [DataContract()]
    public class posEventActivateResultData {
        [DataMember()]
        public string result {
            get;
            set;
        }
    }
    /// <summary>
    /// Reply shape carrying a result payload and an int RequestID. RequestID has the same int type
    /// as posEvent.RequestID, so the two numbers can be compared directly without parsing.
    /// </summary>
    [DataContract()]
    public class posEventActivateResponce {
        
        /// <summary>
        /// Null when the reply has no Data key or sends null, so check it before reading
        /// Data.result.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public posEventActivateResultData Data {
            get;
            set;
        }
        
        /// <summary>
        /// An int, so a missing key and an explicit 0 both read back as 0 and cannot be told apart.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RequestID {
            get;
            set;
        }
    }
    /// <summary>
    /// Event message that carries two strings, Request and POSEvent, next to a numeric RequestID
    /// and a device-tagged payload. Unlike most envelopes here it has no AuthenticationData
    /// anywhere in its tree.
    /// </summary>
    [DataContract()]
    public class posEvent {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
        
        /// <summary>
        /// The wire key is the exact string POSEvent, capitalised as written, because no Name
        /// overrides it.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string POSEvent {
            get;
            set;
        }
        
        /// <summary>
        /// Holds a posEventData, whose requestData is a full TenderEntry, so a tender line can be
        /// carried inside the event.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public posEventData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RequestID {
            get;
            set;
        }
    }
    /// <summary>
    /// Event payload pairing a device identifier string with a tender record.
    /// </summary>
    [DataContract()]
    public class posEventData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string deviceID {
            get;
            set;
        }
        
        /// <summary>
        /// Typed as TenderEntry, so every TenderEntry member (seqNr, entryId, isVoidable,
        /// tenderDescription, amount, cashOutUponVoid) appears under this key, with zeros and false
        /// written for unset value-type members.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TenderEntry requestData {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Internal envelope for a fiscal authorisation call. Both the class and its properties are
    /// internal, so only this assembly can build one. The data contract serializers still write and
    /// read non-public members marked DataMember, so the restricted visibility does not drop them
    /// from the JSON.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal class sendFiskalAuth {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal sendFiskalAuthData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Fiscal authorisation payload: credentials plus a raw MSRString. The string is passed through
    /// unchanged, with no parsing or checks here.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal class sendFiskalAuthData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal AuthenticationData AuthenticationData {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string MSRString {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Reply envelope for the fiscal authorisation call, with the same Data and Request layout as
    /// the request envelopes.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal class ResponceSendFiskalAuth {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal ResponceSendFiskalAuthdata Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Result and message of the fiscal authorisation reply. Message is declared public, but the
    /// class is internal, so it is still reachable only inside this assembly.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal class ResponceSendFiskalAuthdata {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Result {
            get;
            set;
        }

        
        /// <summary>
        /// Uses MessageJSON, which keeps translatableTextKey. That key would be dropped if the
        /// shape were bound to customerInfo instead.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MessageJSON Message
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Payload for a fiscal command. command, dateFrom and dateTo are plain strings. No date type,
    /// format or range check exists here, so whatever the caller sets is sent as written and
    /// ordering of the two dates is left to the receiver.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal class sendFiskalRequestData {
        
        /// <summary>
        /// Same credential block as the other payloads; if it is left null, the key is written as
        /// null rather than omitted.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal AuthenticationData AuthenticationData {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string command {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string dateFrom {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string dateTo {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Envelope that wraps sendFiskalRequestData in the usual Data plus Request layout.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal class sendFiskalAuthRequest {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal sendFiskalRequestData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Envelope for adding an item to the open transaction; the Request string is set by the
    /// caller.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class addItem {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public addItemData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Payload combining the credential block with the item description to add.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class addItemData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AuthenticationData AuthenticationData {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ItemInfo ItemInfo {
            get;
            set;
        }
    }
    
    /// <summary>
    /// User and password pair embedded in almost every payload. Because it is a reference type,
    /// several payloads can point at one instance, and a change to that instance then shows in each
    /// payload that holds it.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class AuthenticationData {

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string password {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string user {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Item to add, identified by itemId or by itemCode with codeType. Prices are whole-number
    /// ints, while quantity and weight are strings that the caller formats. Every member is always
    /// written, even when unset.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ItemInfo {

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string itemId {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string itemCode {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string codeType {
            get;
            set;
        }
        
        /// <summary>
        /// With EmitDefaultValue at its default, an unset finalPrice is still sent as 0 and the
        /// flag below as false. The receiver therefore sees explicit values, not missing keys.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int finalPrice {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool forceUseOfFinalPrice {
            get;
            set;
        }
        
        /// <summary>
        /// Nested card data. A null reference is written as a null value rather than left out.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MsrData msrData {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string itemEntryMethod {
            get;
            set;
        }
        
        /// <summary>
        /// A string, not a number, so no numeric conversion or rounding happens here; the caller
        /// fixes its textual form.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string quantity {
            get;
            set;
        }
        
        /// <summary>
        /// An int like finalPrice; it defaults to 0 when the caller sets nothing.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int referencePricePerUnit {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string weight {
            get;
            set;
        }
        
        /// <summary>
        /// Defaults to false, so a return has to be flagged explicitly on each item.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool salesReturn {
            get;
            set;
        }
        
        /// <summary>
        /// Free-form string passed through untouched.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string responses {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Magnetic-stripe data: account number, expiry and three track strings. expiryDate is a
    /// DateTime value type, so it can never be null, and an unset instance carries
    /// DateTime.MinValue.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class MsrData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string accountNr {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime expiryDate {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string track1 {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string track2 {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string track3 {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Envelope for voiding a single entry.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class voidEntry {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public voidEntryData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Identifies the entry to void by barcode and amount, both strings, so no numeric parsing
    /// happens before sending.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class voidEntryData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AuthenticationData AuthenticationData {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string barcode {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string amount {
            get;
            set;
        }
    }
    
    /// <summary>
    /// One item line inside a transaction snapshot, used by both Transaction.itemEntries and
    /// openTransaction.itemEntries. itemPrice and itemQuantity are ints, while itemAmount is a
    /// string; nothing here relates the three.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ItemEntry {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string entryId {
            get;
            set;
        }
        
        /// <summary>
        /// Read from the reply as is; false also results when the key is absent.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool isVoidable {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string itemDescription {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string itemId {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int itemPrice {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int itemQuantity {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string itemAmount {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int referencePricePerUnit {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string referenceUnit {
            get;
            set;
        }
        
        /// <summary>
        /// Sequence number of the line. TextEntry and TenderEntry each carry their own seqNr, and
        /// no ordering or uniqueness is enforced by these types.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int seqNr {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Envelope for voiding the whole transaction. Its payload type is the class named Data, so the
    /// property declaration reads Data Data; C# resolves the property and the type by context.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class voidTransaction {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Data Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Minimal payload holding only credentials. Its type name equals the Data property name used
    /// by every envelope, which C# accepts.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class Data {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AuthenticationData AuthenticationData {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Envelope for a status query.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class getStatus {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public getStatusData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute()]
    public class getStatusData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AuthenticationData AuthenticationData {
            get;
            set;
        }

        /// <summary>
        /// Sent as false unless the caller sets it, because a bool member is always written.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool callbacksAllowed {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Reduced status snapshot without the per-action allowed flags that POSStatus carries. It is
    /// used by ResponceGetStatusdata and ResponcetransactionFinisheddata.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class POSStatusShort {
        
        /// <summary>
        /// Holds one TenderDescriptor object, not an array, so the JSON under this key must be a
        /// single object to bind.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TenderDescriptor tenderDescriptors {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool customerCardAllowed {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string status {
            get;
            set;
        }
        
        /// <summary>
        /// Each Transaction member is null when its key is missing or null, so both the finished
        /// and open transactions need null checks.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Transaction finishedTransaction {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Transaction openTransaction {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Limits for one tender type. minAmount and maxAmount are ints, with over- and underpay flags
    /// beside them; these types apply no validation.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class TenderDescriptor {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tenderType {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool overpayAllowed {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool underpayAllowed {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int minAmount {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int maxAmount {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Full transaction snapshot. An array key that is missing leaves the matching property null
    /// rather than an empty array, so loops over itemEntries, tenderEntries or textEntries need a
    /// null check first.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class Transaction {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool cancelled {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int change {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public ItemEntry[] itemEntries {
            get;
            set;
        }

        /// <summary>
        /// remainingAmount, change and totalWithTax are independent ints taken from the reply;
        /// nothing here computes one from another.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int remainingAmount {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public TenderEntry[] tenderEntries {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public TextEntry[] textEntries {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int totalWithTax {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string transactionId {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Text line of a transaction, with a position string and a MessageJSON message.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class TextEntry {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int seqNr {
            get;
            set;
        }
        
        /// <summary>
        /// MessageJSON keeps untranslatableText, translatableTextKey and the parameter array
        /// together.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MessageJSON message {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string position {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Tender line of a transaction, also reused as the payload inside posEventData. It is marked
    /// Serializable as well; for the data contract serializers the DataContract attribute governs
    /// which members are written.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class TenderEntry {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int seqNr {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string entryId {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool isVoidable {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tenderDescription {
            get;
            set;
        }

        /// <summary>
        /// Whole-number amount; 0 is both the default and a legal value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int amount {
            get;
            set;
        }

        /// <summary>
        /// An int that is written as 0 when unset.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int cashOutUponVoid {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Status reply. Unlike posEvent, RequestID is a string here, so the two bind different JSON
    /// value kinds under the same key name. Response and Request are separate strings.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ResponceGetStatus {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ResponceGetStatusdata Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RequestID {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Response {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Result string plus the reduced POSStatusShort snapshot.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ResponceGetStatusdata {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Result {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public POSStatusShort POSStatus {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Envelope for signing on.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class SignOn {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SignOnData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Carries an AuthenticationData block and, separately, top-level name and password strings.
    /// These are independent members, and nothing copies one pair into the other, so the caller
    /// must fill whichever the receiver reads.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class SignOnData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AuthenticationData AuthenticationData {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string name {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string password {
            get;
            set;
        }

        /// <summary>
        /// Always written, so an unset value goes out as false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool trainingMode {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Sign-on reply; its Data is ErrorDetailsData, which holds both error details and a status.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class SignOnResponce {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ErrorDetailsData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Reply payload with error details, a message, a status block and a Result string. It has the
    /// same member names as openTransactionData and differs only in the POSStatus type.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ErrorDetailsData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ErrorDetails ErrorDetails {
            get;
            set;
        }
        
        /// <summary>
        /// Typed customerInfo, which has no translatableTextKey member. A key sent under that name
        /// is not kept when deserializing.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public customerInfo Message {
            get;
            set;
        }
        
        /// <summary>
        /// ResponceAuthenticationData types the transaction and tender members as object, so their
        /// contents are not bound to a concrete class.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ResponceAuthenticationData POSStatus {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Result {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Error block with an urgent flag and two messages, one for the attendant and one for the
    /// customer.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ErrorDetails {

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool urgent {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public customerInfo attendantInfo {
            get;
            set;
        }
        
        /// <summary>
        /// The wire key is exactly custometInfo as spelled, so correcting the spelling would stop
        /// it matching the existing JSON.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public customerInfo custometInfo {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Message text with parameters, but without the translatableTextKey member that MessageJSON
    /// has.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class customerInfo {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string untranslatableText {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] translatableTextParams {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Status block in which finishedTransaction, openTransaction and tenderDescriptors are typed
    /// object. No concrete shape is bound, so callers must inspect whatever runtime value the
    /// serializer produces before using it.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ResponceAuthenticationData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool customerCardAllowed {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public object finishedTransaction {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public object openTransaction {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string status {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public object tenderDescriptors {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Result string plus a status block: the same pair that ErrorDetailsData holds, without the
    /// error details and message.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class DataResponce {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ResponceAuthenticationData POSStatus {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Result {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Envelope for starting a transaction.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class startTransaction {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public startTransactionData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Start-transaction payload: credentials, a languageId string passed unchanged, and a
    /// salesReturn flag written as false unless set.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class startTransactionData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AuthenticationData AuthenticationData {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string languageId {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool salesReturn {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Start-transaction reply whose Data binds to openTransactionData.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class startTransactionResponce {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public openTransactionData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Same four members as ErrorDetailsData, but POSStatus is openTransactionPOSStatus, which adds
    /// the allowed flags and a typed open transaction.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class openTransactionData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ErrorDetails ErrorDetails {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public customerInfo Message {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public openTransactionPOSStatus POSStatus {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Result {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Has the same member names as POSStatus, so the same JSON binds to either class. It differs
    /// only in typing finishedTransaction and tenderDescriptors as object and openTransaction as
    /// the openTransaction class.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class openTransactionPOSStatus {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool addCouponAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool addEtopupAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool addItemAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool addVoucherAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool customerCardAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public object finishedTransaction {
            get;
            set;
        }

        /// <summary>
        /// Property and type share the name openTransaction, which C# resolves from context.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public openTransaction openTransaction {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool preparePaymentAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string status {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public object tenderDescriptors {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool unpreparePaymentAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool voidTransactionAllowed {
            get;
            set;
        }
    }

    /// <summary>
    /// Same members as Transaction, but a separate type. Converting between the two means copying
    /// member by member; one cannot be cast to the other.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class openTransaction {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool cancelled {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int change {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public ItemEntry[] itemEntries {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int remainingAmount {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public TenderEntry[] tenderEntries {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public TextEntry[] textEntries {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int totalWithTax {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string transactionId {
            get;
            set;
        }
    }

    /// <summary>
    /// Reply envelope for an item-details lookup.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class getItemsDetailsResponce {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public getItemsDetailsResponceData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Item details, a full POSStatus snapshot and a Result string.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class getItemsDetailsResponceData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ItemDetails ItemDetails {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public POSStatus POSStatus {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Result {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Details of a looked-up item: description, price, quantity, reference unit data and
    /// security-weight settings. The int members default to 0 when their keys are missing, and the
    /// string members default to null.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ItemDetails {

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string itemId {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string itemDescription {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int itemQuantity {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int itemPrice {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string optionalAmountInfo {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string itemAmount {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int referencePricePerUnit {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string referenceUnit {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string securityWeightClass {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int securityWeight {
            get;
            set;
        }
        
        /// <summary>
        /// An int read as sent; it is not scaled or combined with securityWeight here.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int securityWeightTolerancePermille {
            get;
            set;
        }
        
        /// <summary>
        /// 0 when the key is absent, the same as an explicit 0.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int minimumCustomerAge {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Full status snapshot with the allowed flags plus typed finished and open transactions, used
    /// by the add-item and item-details replies.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class POSStatus {

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool addCouponAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool addEtopupAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool addItemAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool addVoucherAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool customerCardAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Transaction finishedTransaction {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public Transaction openTransaction {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool preparePaymentAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string status {
            get;
            set;
        }
        
        /// <summary>
        /// A single TenderDescriptor, as in POSStatusShort; an array under this key would not bind.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TenderDescriptor tenderDescriptors {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool unpreparePaymentAllowed {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool voidTransactionAllowed {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Message with untranslatable text, a translation key and its parameters, used by text entries
    /// and the fiscal reply.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class MessageJSON {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string untranslatableText {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string translatableTextKey {
            get;
            set;
        }
        
        /// <summary>
        /// Null when absent, so check it before indexing into the parameters.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] translatableTextParams {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Reply envelope for adding an item.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ResponceAddItem {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ResponceaddItemData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Result string plus a full POSStatus reflecting the transaction after the add.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ResponceaddItemData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public POSStatus POSStatus {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Result {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Envelope for an item-details lookup request.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class getItemDetails {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public getItemDetailsData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Lookup criteria: itemCode with codeType, optional card data and a salesReturn flag. These
    /// are a subset of the ItemInfo members, with the same key names.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ItemDetailsInfo {

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string itemCode {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string codeType {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MsrData msrData {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool salesReturn {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Pairs the credential block with the lookup criteria.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class getItemDetailsData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AuthenticationData AuthenticationData {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ItemDetailsInfo ItemDetailsInfo {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Envelope for adding a tender (a payment line).
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class addTender {

        [System.Runtime.Serialization.DataMemberAttribute()]
        public addTenderData Data {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Request {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Credentials plus the tender to add.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class addTenderData {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AuthenticationData AuthenticationData {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TenderInfo TenderInfo {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Tender to add: a type string and an int amount. denominations is an untyped object array, so
    /// its elements carry no fixed shape here.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class TenderInfo {

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tenderType {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int amount {
            get;
            set;
        }

        /// <summary>
        /// Null, rather than an empty array, when left unset; it is then written as null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public object[] denominations {
            get;
            set;
        }
    }

    /// <summary>
    /// Result string plus POSStatusShort: the same members as ResponceGetStatusdata, so the same
    /// JSON binds to either class.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ResponcetransactionFinisheddata {

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Result {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public POSStatusShort POSStatus {
            get;
            set;
        }
    }

}
