namespace Albeno.Pos.Devices
{
    /// <summary>
    /// helper class
    /// set the properties and methods for fp600 fiscal printer
    /// </summary>
    internal class FiscalWriterHelper
    {
        /// <summary>
        /// IdFirst is a copy of ids[0] taken when the object is built. Later changes to the array
        /// do not change it.
        /// </summary>
        private byte id;
        private byte[] ids;
        private string content;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="content"></param>
        internal FiscalWriterHelper(byte[] ids, string content)
        {
            // ids must hold at least one byte. A null or empty array throws here.
            this.id = ids[0];
            this.ids = ids;
            this.content = content;
        }

        /// <summary>
        /// return the first FiscalWriterHelper id
        /// </summary>
        internal byte IdFirst
        {
            get
            {
                return this.id;
            }
        }
        /// <summary>
        /// return the FiscalWriterHelper id
        /// </summary>
        internal byte[] Ids
        {
            get
            {
                return this.ids;
            }
        }

        /// <summary>
        /// return the FiscalWriterHelper command line content
        /// </summary>
        internal string Content
        {
            get
            {
                return this.content;
            }
        }
    }
}
