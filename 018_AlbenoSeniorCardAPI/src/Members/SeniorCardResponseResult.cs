/*
 * Shapes of the card-status service's JSON reply and of the wrapper the client returns.
 * Newtonsoft.Json fills SeniorCardResponse, Status and Payload, and under DataContract it maps
 * only members marked DataMember; SeniorCardResponseResult pairs that reply with an outcome and
 * error text.
 */
using System.Runtime.Serialization;

namespace Albeno.SeniorCardAPI.Members
{
    [DataContract]
    public class SeniorCardResponse
    {
        [DataMember]
        public Status status { get; set; }

        [DataMember]
        public Payload payload { get; set; }

        [DataMember]
        public string additionalInformation { get; set; }
    }

    [DataContract]
    public class Status
    {
        [DataMember]
        public string message { get; set; }

        [DataMember]
        public string code { get; set; }
    }

    [DataContract]
    public class Payload
    {
        [DataMember]
        public string cardNumber { get; set; }

        [DataMember]
        public int status { get; set; }
    }

    public enum SeniorCardResponseStatus
    {
        Null,
        Ok,
        Reject,
        Error,
    }

    public class SeniorCardResponseResult
    {
        /// <summary>
        /// Starts as Status Null with an empty Error and an empty reply. The client overwrites
        /// these and sets Response to null on authorization and request failures, so check Status
        /// before reading Response.
        /// </summary>
        public SeniorCardResponseResult()
        {
            Response = new SeniorCardResponse();
            Status = SeniorCardResponseStatus.Null;
            Error = string.Empty;
        }

        public SeniorCardResponse Response { get; set; }

        public SeniorCardResponseStatus Status { get; set; }

        public string Error { get; set; }
    }
}
