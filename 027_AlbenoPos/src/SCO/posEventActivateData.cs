/*
 * Data contract whose only member is an action string.
 */
using System.Runtime.Serialization;

namespace Albeno.Pos.SCO
{
    [DataContract]
    public  class posEventActivateData
    {
        [DataMember]
        public string action { get; set; }
    }
}
