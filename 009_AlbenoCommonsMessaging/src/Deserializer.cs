/*
 * Turns a byte array into a message by picking a response structure and walking its elements in
 * order. The structure is detected from a designator in the bytes, looked up by name, or passed in
 * directly. Each element's runtime type selects an element deserializer from the factory.
 * Fixed-size elements consume exactly FixedLength bytes, while a dynamic-size element is read up
 * to the fixed element that follows it, which acts as its delimiter. A running byte position is
 * the only state carried between elements, and values of elements that have data are stored in the
 * result under their data member names.
 */
using Albeno.Commons.Binary;

namespace Albeno.Commons.Messaging
{
    public class Deserializer : IDeserializer
    {
        private readonly IMessageStructureFactory structureFactory;

        private readonly IMessageElementDeserializerFactory deserializerFactory;

        public Deserializer(IMessageStructureFactory structureFactory, IMessageElementDeserializerFactory deserializerFactory)
        {
            this.structureFactory = structureFactory;
            this.deserializerFactory = deserializerFactory;
        }

        /// <summary>
        /// Detects the structure from the bytes themselves, so the structure factory's response
        /// structures must all have designators; otherwise the factory throws before any element is
        /// read.
        /// </summary>
        public IMessage Deserialize(byte[] bytes)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Deserializing message: {0}", ByteArrayHexFormatter.Format(bytes));
            }

            var structure = structureFactory.GetResponseStructure(bytes);

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Message structure {0} has been obtained from factory.", structure);
            }

            return Deserialize(bytes, structure);
        }

        /// <summary>
        /// Uses the response structure registered under name and skips designator detection; an
        /// unknown name throws SerializationException from the factory.
        /// </summary>
        public IMessage Deserialize(byte[] bytes, string name)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Deserializing message: {0} using name: {1}", ByteArrayHexFormatter.Format(bytes), name);
            }

            var structure = structureFactory.GetResponseStructure(name);

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Message structure {0} has been obtained from factory.", structure);
            }

            return Deserialize(bytes, structure);
        }

        public IMessage Deserialize(byte[] bytes, IMessageStructure structure)
        {
            // The result is always named "Response" whatever structure is used, and position is
            // the offset of the next unread byte.
            var result = new Message("Response");
            var position = 0;

            for (int i = 0; i < structure.Elements.Count; i++)
            {
                IMessageStructureElement element = structure.Elements[i];

                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Deserializing message element {0}.", element);
                }

                // Lookup is by the element's exact runtime type, so a subclass of a registered
                // element type needs its own registration.
                var elementDeserializer = deserializerFactory.GetDeserializer(element.GetType());

                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("Message element deserializer {0} has been obtained from factory.", elementDeserializer);
                }

                object elementData = null;

                if (element.Type == MessageElementType.FixedSize)
                {
                    Logger.Log.Debug("Fixed size element has been found.");

                    // Copies exactly FixedLength bytes starting at position; e.g. with position 3
                    // and FixedLength 2, bytes 3 and 4 are handed over and position becomes 5.
                    elementData = elementDeserializer.Deserialize(element, Extract(bytes, position, element.FixedLength));

                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Element value {0} has been deserialized.", elementData);
                    }

                    position = position + element.FixedLength;
                }
                else
                {
                    // A dynamic element has no length of its own, so it needs a following element
                    // to mark its end; a dynamic element in last place makes the structure
                    // invalid.
                    if (structure.Elements.Count == i + 1)
                    {
                        if (Logger.Log.IsWarnEnabled)
                        {
                            Logger.Log.WarnFormat("Invalid message structure. Dynamic size element at position {0} must be followed by a delimiter.", i);
                        }

                        throw new SerializationException("Invalid message structure.");
                    }

                    // The next element is used here only for its byte pattern and is not skipped,
                    // so the following pass of the loop reads it again as an ordinary element.
                    var delimiter = structure.Elements[i + 1] as IFixedMessageStructureElement;

                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Delimiter {0} has been found at position {1}.", delimiter, i + 1);
                    }

                    if (delimiter == null)
                    {
                        if (Logger.Log.IsWarnEnabled)
                        {
                            Logger.Log.WarnFormat("Invalid message structure. Element at position {0} must be FixedTypeElement.", i + 1);
                        }

                        throw new SerializationException("Invalid message structure.");
                    }

                    int delimiterPosition;
                    // The element deserializer scans from position for the delimiter bytes and
                    // reports through delimiterPosition where it found them.
                    elementData = elementDeserializer.Deserialize(element, bytes, position, delimiter.Bytes, out delimiterPosition);

                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Element value {0} has been deserialized.", elementData);
                    }

                    // Position moves to the reported delimiter position rather than past it, so
                    // the next pass, which handles element i + 1, reads the delimiter bytes from
                    // that point.
                    position = delimiterPosition;
                }

                // Elements without data, such as fixed markers, are read and checked but leave no
                // entry in the message.
                if (element.HasData)
                {
                    result[element.DataMemberName] = elementData;
                }
            }

            // Bytes after the last element are not examined, so trailing data raises no error.
            return result;
        }

        /// <summary>
        /// Copies length bytes starting at position into a new array. A length of zero yields an
        /// empty array, and if position + length runs past the end of bytes, the array indexer
        /// throws IndexOutOfRangeException.
        /// </summary>
        private byte[] Extract(byte[] bytes, int position, int length)
        {
            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Extracting bytes at position {0}, length {1} from array {2}.", position, length, ByteArrayHexFormatter.Format(bytes));
            }

            var result = new byte[length];

            for (int i = 0; i < length; i++)
            {
                result[i] = bytes[position + i];
            }

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Returning extracted array {0}.", ByteArrayHexFormatter.Format(result));
            }

            return result;
        }
    }
}
