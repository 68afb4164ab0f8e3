namespace Albeno.Commons.Communication
{
    using Albeno.Commons.Binary;

    /// <summary>
    /// Bytes event arguments.
    /// </summary>
    public class BytesEventArguments
    {
        private readonly byte[] bytes;

        /// <summary>
        /// Initializes a new instance of the <see cref="BytesEventArguments"/> class.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        public BytesEventArguments(byte[] bytes)
        {
            // The array is held by reference, so changes made by the sender are visible to
            // handlers.
            this.bytes = bytes;
        }

        /// <summary>
        /// Gets the bytes.
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                return this.bytes;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The bytes are shown in hex so that binary frames can be read in the log.
            return string.Format("BytesEventArguments, Bytes = {0}", ByteArrayHexFormatter.Format(this.bytes));
        }
    }
}
