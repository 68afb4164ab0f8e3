/*
 * Data contract for payment data: authentication data, tender type, a manual-entry flag and the
 * amount as a 32-bit integer.
 */
using System;
using System.Runtime.Serialization;

namespace Albeno.Pos.SCO
{
    [DataContract]
    class performPaymentData
    {
        [DataMember]
        internal AuthenticationData AuthenticationData { get; set; }
        [DataMember]
        internal string TenderType { get; set; }
        [DataMember]
        internal bool isManualEntry { get; set; }
        [DataMember]
        internal Int32 amount { get; set; }
    }
}
