using System.Text;
using Albeno.Commons.Messaging;
using Xunit;

namespace Albeno.Tests.Messaging
{
    public class SerializerTests
    {
        class TextElement : IMessageStructureElement
        {
            public MessageElementType Type { get { return MessageElementType.DynamicSize; } }
            public int FixedLength { get { return 0; } }
            public bool HasData { get { return true; } }
            public string DataMemberName { get { return "Text"; } }
        }

        class TextSerializer : IMessageElementSerializer
        {
            public byte[] Serialize(IMessageStructureElement element, object data)
            {
                return Encoding.ASCII.GetBytes((string)data);
            }
        }

        [Fact]
        public void WritesAFixedAndAVariableElement()
        {
            var structures = MessageStructureFactory.GetInstance("SerializerTests");
            var structure = new MessageStructure(null);
            structure.Elements.Add(new FixedStructureElement(new byte[] { 0x1F, 0x24 }));
            structure.Elements.Add(new TextElement());
            structures.RegisterRequestStructure("TextRequest", structure);
            var serializers = MessageElementSerializerFactory.GetInstance("SerializerTests");
            serializers.Register(typeof(TextElement), new TextSerializer());

            var message = new Message("TextRequest");
            message["Text"] = "Hi";

            Assert.Equal(new byte[] { 0x1F, 0x24, (byte)'H', (byte)'i' }, new Serializer(structures, serializers).Serialize(message));
        }
    }
}
