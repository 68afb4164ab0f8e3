/*
 * Immutable record that pairs an input reader type with its declared data type and a raw string
 * value, all set once in the constructor and exposed read-only.
 */
namespace Albeno.Pos.UI.Forms
{
    internal class InputReaderItem
    {
        private readonly InputReaderDataType dataType;
        private readonly InputReaderType itemType;
        /// <summary>
        /// Kept as text; the collection converts it when it is read.
        /// </summary>
        private readonly string value;

        public InputReaderItem(InputReaderType itemType, InputReaderDataType dataType, string value)
	    {
            this.dataType = dataType;
            this.itemType = itemType;
            this.value = value;
        }

        public InputReaderDataType DataType { get { return this.dataType; } }
        public InputReaderType ItemType { get { return this.itemType; } }
        public string Value { get { return this.value; } }
    }
}
