/*
 * Writes a fixed element as its predefined byte sequence.
 */
namespace Albeno.Commons.Messaging
{
    public class FixedStructureElementSerializer : IMessageElementSerializer
    {
        /// <summary>
        /// data is not used, so a fixed element whose HasData is true still writes only its byte
        /// pattern.
        /// </summary>
        public byte[] Serialize(IMessageStructureElement element, object data)
        {
            var fixedElement = element as FixedStructureElement;

            if (fixedElement == null)
            {
                throw new SerializationException("Invalid structure element type. Serializer operates with FixedStructureElement only.");
            }

            return fixedElement.Bytes;
        }
    }
}
