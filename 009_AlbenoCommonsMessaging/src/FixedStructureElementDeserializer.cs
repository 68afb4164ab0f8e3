/*
 * Checks that a fixed element's bytes appear exactly as expected; such elements carry no value, so
 * nothing is returned.
 */
using Albeno.Commons.Binary;

namespace Albeno.Commons.Messaging
{
    public class FixedStructureElementDeserializer : IMessageElementDeserializer
    {
        public object Deserialize(IMessageStructureElement element, byte[] bytes)
        {
            var fixedElement = element as FixedStructureElement;

            if (fixedElement == null)
            {
                throw new SerializationException("Invalid structure element type. Deserializer operates with FixedStructureElement only.");
            }

            // Together the two tests demand an exact match: equal lengths, and the expected
            // sequence found at index 0. For example, an expected {0x10,0x20} accepts only
            // {0x10,0x20}.
            if (bytes.Length != fixedElement.Bytes.Length || new ByteArrayFinder().IndexOf(bytes, fixedElement.Bytes) != 0)
            {
                throw new SerializationException("Expected bytes sequence has not been found.");
            }

            return null;
        }

        /// <summary>
        /// Fixed elements are never read by delimiter scanning, so this overload always throws.
        /// </summary>
        public object Deserialize(IMessageStructureElement element, byte[] bytes, int startPosition, byte[] delimiter, out int delimiterPosition)
        {
            throw new SerializationException("Message element iz FixedSize type. Invalid use of Deserialize method.");
        }
    }
}
