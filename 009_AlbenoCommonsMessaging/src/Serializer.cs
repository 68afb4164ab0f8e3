/*
 * Writes a message by looking up the request structure registered under the message's name and
 * concatenating each element's serialized bytes in structure order.
 */
namespace Albeno.Commons.Messaging
{
    using System.Collections.Generic;

    public class Serializer : ISerializer
    {
        private readonly IMessageStructureFactory structureFactory;

        private readonly IMessageElementSerializerFactory serializerFactory;

        public Serializer(IMessageStructureFactory structureFactory, IMessageElementSerializerFactory serializerFactory)
        {
            this.structureFactory = structureFactory;
            this.serializerFactory = serializerFactory;
        }

        public byte[] Serialize(IMessage message)
        {
            // Only request structures are searched, so a message that Deserializer named
            // "Response" needs a request structure of that name before it can be written.
            IMessageStructure structure = structureFactory.GetRequestStructure(message.Name);

            List<byte> result = new List<byte>();

            foreach (var element in structure.Elements)
            {
                object elementData = null;

                // Elements without data get null, and the fixed element serializer ignores data
                // entirely.
                if (element.HasData)
                {
                    elementData = message[element.DataMemberName];
                }

                // The serializer is chosen by the element's exact runtime type; an unregistered
                // type throws SerializationException.
                byte[] serialized = serializerFactory.GetSerializer(element.GetType()).Serialize(element, elementData);

                result.AddRange(serialized);
            }

            return result.ToArray();
        }
    }
}
