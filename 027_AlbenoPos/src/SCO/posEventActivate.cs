/*
 * Data contract carrying a POSEvent string, a Request string and a posEventActivateData payload.
 */
using System.Runtime.Serialization;

namespace Albeno.Pos.SCO
{
    [DataContract]
    public  class posEventActivate
    {
        [DataMember]
        public posEventActivateData Data { get; set; }
        [DataMember]
        public string POSEvent { get; set; }
        [DataMember]
        public string Request { get; set; }
    }
}
