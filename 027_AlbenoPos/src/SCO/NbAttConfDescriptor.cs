/*
 * Data contract carrying a group id, an expiry condition as text, a block-on-expiry flag, and a
 * message and a label that each use MessageCallBackJSON.
 */
using System.Runtime.Serialization;

namespace Albeno.Pos.SCO
{
    [DataContract]
    public  class NbAttConfDescriptor
    {
        [DataMember]
        public string groupId { get; set; }
        [DataMember]
        public string expiresWhen { get; set; }
        [DataMember]
        public bool blockOnExpiry { get; set; }
        [DataMember]
        public MessageCallBackJSON message { get; set; }
        [DataMember]
        public MessageCallBackJSON label { get; set; }
    }
}
