/*
 * Data contract pairing a Request string with a performPaymentData payload.
 */
using System.Runtime.Serialization;

namespace Albeno.Pos.SCO
{
    [DataContract]
    class performPayment
    {
        [DataMember]
        internal performPaymentData Data { get; set; }
        [DataMember]
        internal string Request { get; set; }
    }
}
