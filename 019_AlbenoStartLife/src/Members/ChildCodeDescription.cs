/*
 * Reply status: the code the response managers branch on, plus its text.
 */
using System.Runtime.Serialization;

namespace Albeno.StartLife.Members
{
    [DataContract]
    public class ChildCodeDescription
    {
        [DataMember]
        public int code { get; set; }
        [DataMember]
        public string description { get; set; }
    }
}
