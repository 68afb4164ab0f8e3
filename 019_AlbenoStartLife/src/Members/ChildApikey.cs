/*
 * JSON part of the API-key reply that carries the key.
 */
using Albeno.StartLife.Members;
using System.Runtime.Serialization;

namespace Albeno.StartLife.Members
{
    [DataContract]
    public class ChildApikey
    {
        [DataMember]
        public string apikey { get; set; }
    }
}
