/*
 * Defines the JSON message shapes used on the self-checkout side, plus a small table of string
 * codes. The [DataMember] attributes set no Name, so each property name, with its exact casing, is
 * the key on the wire, and renaming a property changes the message format. Request-style classes
 * pair a Request string with a Data object that carries AuthenticationData. Result classes carry
 * Result, POSStatus and a MessageJSON text. GetPredefinedValues turns small integer indexes into
 * code strings and returns an empty string for any index it does not list.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Payload of transactionFinished: result text, POS status, a display message, a receipt count
    /// and error details. Reference-typed members left out of the incoming JSON stay null after
    /// deserialization.
    /// </summary>
    [DataContract]
    public class transactionFinishedData
    {
        [DataMember]
        public string Result { get; set; }
        [DataMember]
        public POSStatus POSStatus { get; set; }
        [DataMember]
        public MessageJSON Message { get; set; }
        [DataMember]
        public int numberOfReceipts { get; set; }
        [DataMember]
        public ErrorDetails ErrorDetails { get; set; }
    }
    /// <summary>
    /// Envelope holding transactionFinishedData together with the RequestID, Request and Response
    /// strings.
    /// </summary>
    [DataContract]
    public class transactionFinished
    {
        [DataMember]
        public transactionFinishedData Data { get; set; }
        [DataMember]
        public string RequestID { get; set; }
        [DataMember]
        public string Response { get; set; }
        [DataMember]
        public string Request { get; set; }
    }

    /// <summary>
    /// Internal types still serialize, because DataContractSerializer includes non-public members
    /// marked [DataMember]; the internal properties here appear in the JSON as Data and Request.
    /// </summary>
    [DataContract]
    class processCustomerCard
    {
        [DataMember]
        internal processCustomerCardData Data { get; set; }
        [DataMember]
        internal string Request { get; set; }
    }
    [DataContract]
    class processCustomerCardData
    {
        [DataMember]
        internal AuthenticationData AuthenticationData { get; set; }
        [DataMember]
        internal CardInfo CardInfo { get; set; }
    }
    /// <summary>
    /// Card details nested in processCustomerCardData. scanCode, msrData and entryMethod serialize
    /// under those lower-case keys.
    /// </summary>
    [DataContract]
    class CardInfo
    {
        [DataMember]
        internal string scanCode { get; set; }
        [DataMember]
        internal MsrData msrData { get; set; }
        [DataMember]
        internal string entryMethod { get; set; }
    }

    /// <summary>
    /// Dialog settings shared by the three PosEvent classes. Every member is an int, so a missing
    /// key deserializes as 0.
    /// </summary>
    [DataContract]
    public class MsgData
    {
        [DataMember]
        public int MsgButtons { get; set; }
        [DataMember]
        public int MsgDefButton { get; set; }
        [DataMember]
        public int MsgDialogType { get; set; }
        [DataMember]
        public int MsgMode { get; set; }
    }
    [DataContract]
    public class customerStatusTextPosEvent
    {
        [DataMember]
        public MsgData MsgData { get; set; }
        [DataMember]
        public string MsgText { get; set; }
        [DataMember]
        public string MsgType { get; set; }
        [DataMember]
        public MessageJSON CustomerStatusText { get; set; }
    }

    /// <summary>
    /// The customer and attendant confirmation events have the same shape. They differ only in the
    /// name of the request member, customerConfirmationRequest or attendantConfirmationRequest, and
    /// that name sets the JSON key.
    /// </summary>
    [DataContract]
    public class customerConfirmationRequestPosEvent
    {
        [DataMember]
        public MsgData MsgData { get; set; }
        [DataMember]
        public string MsgText { get; set; }
        [DataMember]
        public string MsgType { get; set; }
        [DataMember]
        public CustomerConfirmationRequest customerConfirmationRequest { get; set; }
    }
    [DataContract]
    public class attendantConfirmationRequestPosEvent
    {
        [DataMember]
        public MsgData MsgData { get; set; }
        [DataMember]
        public string MsgText { get; set; }
        [DataMember]
        public string MsgType { get; set; }
        [DataMember]
        public AttendantConfirmationRequest attendantConfirmationRequest { get; set; }
    }
    [DataContract]
    public class CustomerConfirmationRequest
    {
        [DataMember]
        public ConfirmationDescriptor confirmationDescriptor { get; set; }
    }
    [DataContract]
    public class AttendantConfirmationRequest
    {
        [DataMember]
        public ConfirmationDescriptor confirmationDescriptor { get; set; }
    }
    [DataContract]
    public class ConfirmationOption
    {
        [DataMember]
        public string option { get; set; }
        [DataMember]
        public MessageJSON label { get; set; }
    }
    /// <summary>
    /// Describes one confirmation prompt: a TimeOut, the selectable options with their labels, an
    /// id and the message text. confirmationOptions is an array and stays null if its key is
    /// missing.
    /// </summary>
    [DataContract]
    public class ConfirmationDescriptor
    {
        [DataMember]
        public int TimeOut { get; set; }
        [DataMember]
        public ConfirmationOption[] confirmationOptions { get; set; }
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public MessageJSON message { get; set; }
    }
    /// <summary>
    /// Coupon request whose Data holds AuthenticationData, couponId and entryMethod.
    /// </summary>
    [DataContract]
    class addSimpleCoupon
    {
        [DataMember]
        internal addSimpleCouponData Data { get; set; }
        [DataMember]
        internal string Request { get; set; }
    }
    [DataContract]
    class addSimpleCouponData
    {
        [DataMember]
        internal AuthenticationData AuthenticationData { get; set; }
        [DataMember]
        internal string couponId { get; set; }
        [DataMember]
        internal string entryMethod { get; set; }
    }
    [DataContract]
    public class ResponceaddSimpleCoupon
    {
        [DataMember]
        public ResponceaaddSimpleCouponData Data { get; set; }
        [DataMember]
        public string Request { get; set; }
    }
    [DataContract]
    public class ResponceaaddSimpleCouponData
    {
        [DataMember]
        public POSStatus POSStatus { get; set; }
        [DataMember]
        public string Result { get; set; }
        [DataMember]
        public MessageJSON Message { get; set; }
    }
    /// <summary>
    /// Maps 1-based indexes to protocol code strings. An index outside a method's cases, including
    /// 0 and negatives, returns an empty string rather than throwing.
    /// </summary>
    public class GetPredefinedValues
    {
        public static string codeType(int _index)
        {

            switch (_index)
            {
                case 1:
                    return "ean or upc";
                case 2:
                    return "itemNumber";
                case 3:
                    return "unspecified ";                  
            }
            return "";
        }
        /// <summary>
        /// For example, tenderType(2) returns "debitcard" and tenderType(6) returns an empty
        /// string.
        /// </summary>
        public static string tenderType(int _index)
        {

            switch (_index)
            {
                case 1:
                    return "cash";
                case 2:
                    return "debitcard";
                case 3:
                    return "coupon";
                case 4:
                    return "foodstamps";
                case 5:
                    return "chipandpin (multicard)";
            }
            return "";
        }
        public static string tenderTypeCard(int _index)
        {

            switch (_index)
            {
                case 1:
                    return "electronicpurse";
                case 2:
                    return "giftcard";
            }
            return "";
        }
        /// <summary>
        /// Indexes 1 to 4 give customer entry methods and 5 to 8 the matching attendant ones, both
        /// in the order keyed, scanned, selected, swiped; 9 and 10 cover the remaining two codes.
        /// </summary>
        public static string entryMethod(int _index)
        {

            switch (_index)
            {
                case 1:
                    return "customer keyed";
                case 2:
                    return "customer scanned";
                case 3:
                    return "customer selected";
                case 4:
                    return "customer swiped";
                case 5:
                    return "attendant keyed";
                case 6:
                    return "attendant scanned";
                case 7:
                    return "attendant selected";
                case 8:
                    return "attendant swiped";
                case 9:
                    return "non user";
                case 10:
                    return "unknown";
            }
            return "";
        }
    }
}
