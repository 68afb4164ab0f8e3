/*
 * Data contract wrapping a single NbAttConfDescriptor.
 */
using System.Runtime.Serialization;

namespace Albeno.Pos.SCO
{
    [DataContract]
    public  class nbAttConfRequest
    {
        [DataMember]
        public NbAttConfDescriptor nbAttConfDescriptor { get; set; }
    }
}
