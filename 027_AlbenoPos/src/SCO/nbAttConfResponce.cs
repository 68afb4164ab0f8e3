/*
 * Data contract for a response holding message data, message text and message type, plus an
 * nbAttConfRequest.
 */
using System.Runtime.Serialization;

namespace Albeno.Pos.SCO
{
    [DataContract]
    public  class nbAttConfResponce
    {
        [DataMember]
        public MsgData MsgData { get; set; }

        [DataMember]
        public string MsgText { get; set; }

        [DataMember]
        public string MsgType { get; set; }

        [DataMember]
        public nbAttConfRequest nbAttConfRequest { get; set; }
    }
}
