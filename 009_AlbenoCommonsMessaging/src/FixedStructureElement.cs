namespace Albeno.Commons.Messaging
{
    /// <summary>
    /// A constant byte pattern of its own length that carries no data.
    /// </summary>
    public class FixedStructureElement : IFixedMessageStructureElement
    {
        private readonly byte[] bytes;

        public FixedStructureElement(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] Bytes
        {
            get { return this.bytes; }
        }

        public MessageElementType Type
        {
            get { return MessageElementType.FixedSize; }
        }

        public int FixedLength
        {
            get { return this.bytes.Length; }
        }

        public bool HasData
        {
            get { return false; }
        }

        public string DataMemberName
        {
            get { return null; }
        }
    }
}
