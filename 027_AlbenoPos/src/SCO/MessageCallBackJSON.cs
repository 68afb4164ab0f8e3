/*
 * Data contract for a message carrying untranslatable text and an array of translatable-text
 * parameters.
 */
using System.Runtime.Serialization;

namespace Albeno.Pos.SCO
{
    [DataContract]
    public  class MessageCallBackJSON
    {
        [DataMember]
        public string untranslatableText { get; set; }
        [DataMember]
        public string[] translatableTextParams { get; set; }
    }
}
