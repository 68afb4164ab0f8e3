/*
 * Data contract that holds only a card number, serialized under the member name cardno.
 */
using System.Runtime.Serialization;

namespace Albeno.StartLife.Members
{
    [DataContract()]
    public class ChildParameters
    {
        [DataMember()]
        public string cardno { get; set; }
    }
}
